/*
 * Holds the current password and the new one twice; each field is [Required], so a missing or
 * empty value fails validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Application.Requests.Identity
{
    public class ChangePasswordRequest
    {
        [Required]
        public string Password { get; set; }

        [Required]
        public string NewPassword { get; set; }

        [Required]
        public string ConfirmNewPassword { get; set; }
    }
}
