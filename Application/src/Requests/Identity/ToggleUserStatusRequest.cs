/*
 * Pairs a user id with an ActivateUser flag.
 */
namespace Application.Requests.Identity
{
    public class ToggleUserStatusRequest
    {
        public bool ActivateUser { get; set; }
        public string UserId { get; set; }
    }
}
