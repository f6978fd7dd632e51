/*
 * Carries one email address, marked [Required] so validation rejects a missing value.
 */
using System.ComponentModel.DataAnnotations;

namespace Application.Requests.Identity
{
    public class ForgotPasswordRequest
    {
        [Required]
        public string Email { get; set; }
    }
}
