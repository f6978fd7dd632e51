/*
 * Holds the fields for registering a visitor. First name, last name and email are required, and
 * the email must also pass the EmailAddress format check; the other fields are optional.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Application.Requests.Identity
{
    public class RegisterVisitorRequest
    {
        [Required(ErrorMessage = "First Name field is required.")]
        public string FirstName { get; set; }

        [Required(ErrorMessage = "Last Name field is required.")]
        public string LastName { get; set; }

        [Required(ErrorMessage = "Email field is required."), EmailAddress]
        public string Email { get; set; }

        public string PhoneNumber { get; set; }
        /// <summary>
        /// Both flags default to true when a request leaves them unset.
        /// </summary>
        public bool ActivateUser { get; set; } = true;
        public bool AutoConfirmEmail { get; set; } = true;
        public int ProviderIdentifierId { get; set; }
        public string UserName { get; set; }
        public bool IsContractor { get; set; }
        public List<int> DimensionValueIds { get; set; }
    }
}
