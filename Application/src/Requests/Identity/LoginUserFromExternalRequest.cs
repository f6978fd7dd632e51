/*
 * Pairs user details with a token and the type of external login provider.
 */
using Application.Enums;

namespace Application.Requests.Identity
{
    public class LoginUserFromExternalRequest
    {
        public CreateUserRequest User { get; set; }
        public string Token { get; set; }
        public ExternalLoginProviderType ProviderType { get; set; }
    }
}
