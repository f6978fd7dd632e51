using Microsoft.AspNetCore.Identity;

namespace Infrastructure.Models.Identity
{
    public class ApplicationUser : IdentityUser
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsActive { get; set; }
        public string ProfilePictureDataUrl { get; set; }
    }
}
