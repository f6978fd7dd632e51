using System.ComponentModel.DataAnnotations;

namespace Application.Requests.Identity
{
    public class RegisterRequest
    {
        [Required]
        public string FirstName { get; set; }
        [Required]
        public string LastName { get; set; }
        [Required, EmailAddress]
        public string Email { get; set; }
        [Required]
        public string UserName { get; set; }
        [Required]
        public string Password { get; set; }
        public string PhoneNumber { get; set; }
        public bool ActivateUser { get; set; }
        public bool AutoConfirmEmail { get; set; }
    }

    public class UpdateProfileRequest
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public string ProfilePictureDataUrl { get; set; }
    }

    public class RoleRequest
    {
        public string Id { get; set; }
        [Required]
        public string Name { get; set; }
    }

    public class RoleClaimRequest
    {
        public string Value { get; set; }
        public bool Selected { get; set; }
    }

    public class CreateUserRequest
    {
    }

    public class TokenRequest
    {
        [Required]
        public string Email { get; set; }
        [Required]
        public string Password { get; set; }
    }
}
