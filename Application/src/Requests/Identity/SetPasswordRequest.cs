/*
 * Holds a new password and its confirmation for a user. Both must be present and at least 6
 * characters long, and Compare makes validation fail unless ConfirmPassword equals Password.
 * UserId and CurrentPassword carry no rules.
 */
using System.ComponentModel.DataAnnotations;

namespace Application.Requests.Identity
{
    public class SetPasswordRequest
    {
        public string UserId { get; set; }

        [Required(ErrorMessage = "Password is required"), MinLength(6, ErrorMessage = "Please Enter at least 6 characters")]
        public string Password { get; set; }

        [Required(ErrorMessage = "Please re type your password"), MinLength(6, ErrorMessage = "Please Enter at least 6 characters")]
        [Compare("Password")]
        public string ConfirmPassword { get; set; }
        public string CurrentPassword { get; set; }
    }
}
