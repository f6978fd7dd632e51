namespace Application.Responses.Identity
{
    public class RoleResponse
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class RoleClaimResponse
    {
        public string Type { get; set; }
        public string Value { get; set; }
        public string Group { get; set; }
        public bool Selected { get; set; }
    }

    public class UserResponse
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
    }

    public class UserRoleModel
    {
        public string RoleName { get; set; }
        public bool Selected { get; set; }
    }

    public class TokenResponse
    {
        public string Token { get; set; }
    }
}
