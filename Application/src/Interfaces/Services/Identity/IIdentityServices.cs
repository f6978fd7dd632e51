using Application.Requests.Identity;
using Application.Responses.Identity;
using Shared.Wrapper;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Application.Interfaces.Services.Identity
{
    public interface IUserService
    {
        Task<Result<List<UserResponse>>> GetAllAsync();
        Task<Result<string>> ConfirmEmailAsync(string userId, string code);
    }

    public interface IRoleService
    {
        Task<Result<List<RoleResponse>>> GetAllAsync();
        Task<Result<RoleResponse>> GetByIdAsync(string id);
        Task<Result<string>> SaveAsync(RoleRequest request);
        Task<Result<string>> DeleteAsync(string id);
        Task<Result<PermissionResponse>> GetAllPermissionsAsync(string roleId);
        Task<Result<string>> UpdatePermissionsAsync(PermissionRequest request);
    }

    public interface IRoleClaimService
    {
        Task<Result<List<RoleClaimResponse>>> GetAllByUserIdAsync(string userId);
    }

    public interface ITokenService
    {
        Task<Result<TokenResponse>> LoginAsync(TokenRequest request);
    }
}
