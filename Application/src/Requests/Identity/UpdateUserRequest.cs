/*
 * Carries a user's profile fields, contact flags for email, SMS and WhatsApp, account type flags
 * and role names; nothing here is marked required.
 */
using System.Collections.Generic;

namespace Application.Requests.Identity
{
    public class UpdateUserRequest
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }
        public bool HasPassword { get; set; }
        public string Password { get; set; }
        public string PhoneNumber { get; set; }
        public string ProfilePictureDataUrl { get; set; }
        public int ProviderIdentifierId { get; set; }
        public bool IsEmailConfirmed { get; set; }
        public bool IsMasterAdmin { get; set; }
        public bool IsVisitor { get; set; }
        public bool IsContractor { get; set; }
        public bool CanEmail { get; set; }
        public bool CanSMS { get; set; }
        public bool CanWhatsApp { get; set; }
        /// <summary>
        /// IsActive defaults to true when a request leaves it unset; the other flags default to
        /// false.
        /// </summary>
        public bool IsActive { get; set; } = true;
        public List<string> Roles { get; set; }
    }
}
