/*
 * Carries a user Id, a field name, a string value and an integer Type.
 */
namespace Application.Requests.Identity
{
    public class UpdateUserFieldRequest
    {
        public string Id { get; set; }
        public string Field { get; set; }
        public string Value { get; set; }
        public int Type { get; set; }
    }
}
