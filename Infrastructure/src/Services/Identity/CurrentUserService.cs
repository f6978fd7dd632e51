using Application.Interfaces.Services;
using Microsoft.AspNetCore.Http;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Infrastructure.Services.Identity
{
    public class CurrentUserService : ICurrentUserService
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public CurrentUserService(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public string UserId => _httpContextAccessor.HttpContext?.User?.FindFirstValue(ClaimTypes.NameIdentifier);

        /// <summary>
        /// True when the request carried a bearer token that the JWT handler accepted.
        /// </summary>
        public Task<bool> ValidateToken() => Task.FromResult(_httpContextAccessor.HttpContext?.User?.Identity?.IsAuthenticated == true);
    }
}
