/*
 * Holds a user id with a new password and its confirmation, all three required; the custom
 * messages only change the error text.
 */
using System.ComponentModel.DataAnnotations;

namespace Application.Requests.Identity
{
    public class SetVisitorPasswordRequest
    {
        [Required]
        public string UserID { get; set; }

        [Required(ErrorMessage = "The Password field is required.")]
        public string NewPassword { get; set; }

        [Required(ErrorMessage = "The Password Confirm field is required.")]
        public string ConfirmNewPassword { get; set; }
    }
}
