using Application.Interfaces.Common;
using Application.Interfaces.Services.Account;
using Application.Interfaces.Services.Identity;
using Application.Requests.Identity;
using Application.Responses.Identity;
using Infrastructure.Helpers;
using Infrastructure.Models.Identity;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;

namespace Infrastructure.Services.Identity
{
    public class UserService : IUserService, IService
    {
        private readonly UserManager<ApplicationUser> _userManager;

        public UserService(UserManager<ApplicationUser> userManager)
        {
            _userManager = userManager;
        }

        public async Task<Result<List<UserResponse>>> GetAllAsync()
        {
            var users = await _userManager.Users.Select(x => new UserResponse
            {
                Id = x.Id,
                FirstName = x.FirstName,
                LastName = x.LastName,
                PhoneNumber = x.PhoneNumber
            }).ToListAsync();
            return await Result<List<UserResponse>>.SuccessAsync(users);
        }

        /// <summary>
        /// Confirms the address with the Base64Url-encoded token of the confirmation mail's link.
        /// </summary>
        public async Task<Result<string>> ConfirmEmailAsync(string userId, string code)
        {
            var user = userId == null ? null : await _userManager.FindByIdAsync(userId);
            if (user == null || string.IsNullOrEmpty(code)) return await Result<string>.FailAsync("An error occurred while confirming the E-Mail.");
            var result = await _userManager.ConfirmEmailAsync(user, Encoding.UTF8.GetString(WebEncoders.Base64UrlDecode(code)));
            if (!result.Succeeded) return await Result<string>.FailAsync("An error occurred while confirming the E-Mail.");
            return await Result<string>.SuccessAsync(user.Id, $"Account Confirmed for {user.Email}.");
        }
    }

    public class RoleService : IRoleService, IService
    {
        private readonly RoleManager<IdentityRole> _roleManager;

        public RoleService(RoleManager<IdentityRole> roleManager)
        {
            _roleManager = roleManager;
        }

        public async Task<Result<List<RoleResponse>>> GetAllAsync()
        {
            var roles = await _roleManager.Roles.Select(x => new RoleResponse { Id = x.Id, Name = x.Name }).ToListAsync();
            return await Result<List<RoleResponse>>.SuccessAsync(roles);
        }

        public async Task<Result<RoleResponse>> GetByIdAsync(string id)
        {
            var role = await _roleManager.FindByIdAsync(id);
            if (role == null) return await Result<RoleResponse>.FailAsync("Role Not Found!");
            return await Result<RoleResponse>.SuccessAsync(new RoleResponse { Id = role.Id, Name = role.Name });
        }

        public async Task<Result<string>> SaveAsync(RoleRequest request)
        {
            var role = string.IsNullOrEmpty(request.Id) ? new IdentityRole() : await _roleManager.FindByIdAsync(request.Id);
            if (role == null) return await Result<string>.FailAsync("Role Not Found!");
            if (await _roleManager.Roles.AnyAsync(x => x.Name == request.Name && x.Id != role.Id)) return await Result<string>.FailAsync($"Role {request.Name} already exists.");

            role.Name = request.Name;
            var result = string.IsNullOrEmpty(request.Id) ? await _roleManager.CreateAsync(role) : await _roleManager.UpdateAsync(role);
            if (!result.Succeeded) return await Result<string>.FailAsync(string.Join(" ", result.Errors.Select(x => x.Description)));
            return await Result<string>.SuccessAsync(role.Id, $"Role {role.Name} Saved");
        }

        public async Task<Result<string>> DeleteAsync(string id)
        {
            var role = await _roleManager.FindByIdAsync(id);
            if (role == null) return await Result<string>.FailAsync("Role Not Found!");
            await _roleManager.DeleteAsync(role);
            return await Result<string>.SuccessAsync(role.Id, $"Role {role.Name} Deleted");
        }

        /// <summary>
        /// Every permission, with Selected set on those the role holds.
        /// </summary>
        public async Task<Result<PermissionResponse>> GetAllPermissionsAsync(string roleId)
        {
            var role = await _roleManager.FindByIdAsync(roleId);
            if (role == null) return await Result<PermissionResponse>.FailAsync("Role Not Found!");

            var held = (await _roleManager.GetClaimsAsync(role)).Where(x => x.Type == ClaimsHelper.PermissionClaimType).Select(x => x.Value).ToList();
            var permissions = new List<RoleClaimResponse>();
            permissions.GetAllPermissions();
            permissions.ForEach(x => x.Selected = held.Contains(x.Value));
            return await Result<PermissionResponse>.SuccessAsync(new PermissionResponse { RoleId = role.Id, RoleName = role.Name, RoleClaims = permissions });
        }

        /// <summary>
        /// Replaces the role's permission claims with the selected claims of the request.
        /// </summary>
        public async Task<Result<string>> UpdatePermissionsAsync(PermissionRequest request)
        {
            var role = await _roleManager.FindByIdAsync(request.RoleId);
            if (role == null) return await Result<string>.FailAsync("Role Not Found!");

            foreach (var claim in (await _roleManager.GetClaimsAsync(role)).Where(x => x.Type == ClaimsHelper.PermissionClaimType))
            {
                await _roleManager.RemoveClaimAsync(role, claim);
            }
            foreach (var claim in (request.RoleClaims ?? new List<RoleClaimRequest>()).Where(x => x.Selected))
            {
                await _roleManager.AddClaimAsync(role, new Claim(ClaimsHelper.PermissionClaimType, claim.Value));
            }
            return await Result<string>.SuccessAsync(role.Id, "Permissions Updated");
        }
    }

    public class RoleClaimService : IRoleClaimService, IService
    {
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly RoleManager<IdentityRole> _roleManager;

        public RoleClaimService(UserManager<ApplicationUser> userManager, RoleManager<IdentityRole> roleManager)
        {
            _userManager = userManager;
            _roleManager = roleManager;
        }

        public async Task<Result<List<RoleClaimResponse>>> GetAllByUserIdAsync(string userId)
        {
            var user = userId == null ? null : await _userManager.FindByIdAsync(userId);
            if (user == null) return await Result<List<RoleClaimResponse>>.FailAsync("User Not Found!");

            var claims = new List<RoleClaimResponse>();
            foreach (var roleName in await _userManager.GetRolesAsync(user))
            {
                var role = await _roleManager.FindByNameAsync(roleName);
                claims.AddRange((await _roleManager.GetClaimsAsync(role)).Select(x => new RoleClaimResponse { Type = x.Type, Value = x.Value, Group = role.Name, Selected = true }));
            }
            return await Result<List<RoleClaimResponse>>.SuccessAsync(claims);
        }
    }

    public class AccountService : IAccountService, IService
    {
        private readonly UserManager<ApplicationUser> _userManager;

        public AccountService(UserManager<ApplicationUser> userManager)
        {
            _userManager = userManager;
        }

        public async Task<IResult> UpdateProfileAsync(UpdateProfileRequest model, string userId)
        {
            var user = await _userManager.FindByIdAsync(userId);
            if (user == null) return await Result.FailAsync("User Not Found.");

            user.FirstName = model.FirstName;
            user.LastName = model.LastName;
            user.PhoneNumber = model.PhoneNumber;
            user.ProfilePictureDataUrl = model.ProfilePictureDataUrl ?? user.ProfilePictureDataUrl;
            var result = await _userManager.UpdateAsync(user);
            return result.Succeeded ? await Result.SuccessAsync("Profile Updated") : await Result.FailAsync(string.Join(" ", result.Errors.Select(x => x.Description)));
        }

        public async Task<IResult> ChangePasswordAsync(ChangePasswordRequest model, string userId)
        {
            var user = await _userManager.FindByIdAsync(userId);
            if (user == null) return await Result.FailAsync("User Not Found.");
            if (model.NewPassword != model.ConfirmNewPassword) return await Result.FailAsync("The new passwords do not match.");

            var result = await _userManager.ChangePasswordAsync(user, model.Password, model.NewPassword);
            return result.Succeeded ? await Result.SuccessAsync("Password Changed") : await Result.FailAsync(string.Join(" ", result.Errors.Select(x => x.Description)));
        }

        public async Task<IResult<string>> GetProfilePictureAsync(string userId)
        {
            var user = await _userManager.FindByIdAsync(userId);
            if (user == null) return await Result<string>.FailAsync("User Not Found");
            return await Result<string>.SuccessAsync(user.ProfilePictureDataUrl);
        }
    }

    public class TokenService : ITokenService, IService
    {
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly RoleManager<IdentityRole> _roleManager;
        private readonly IConfiguration _configuration;

        public TokenService(UserManager<ApplicationUser> userManager, RoleManager<IdentityRole> roleManager, IConfiguration configuration)
        {
            _userManager = userManager;
            _roleManager = roleManager;
            _configuration = configuration;
        }

        /// <summary>
        /// Signs an active user in by email and password: the token carries the user id and the
        /// permission claims of the user's roles.
        /// </summary>
        public async Task<Result<TokenResponse>> LoginAsync(TokenRequest request)
        {
            var user = await _userManager.FindByEmailAsync(request.Email);
            if (user == null || !await _userManager.CheckPasswordAsync(user, request.Password)) return await Result<TokenResponse>.FailAsync("Invalid Credentials.");
            if (!user.IsActive) return await Result<TokenResponse>.FailAsync("User Not Active. Please contact the administrator.");
            if (!user.EmailConfirmed) return await Result<TokenResponse>.FailAsync("E-Mail not confirmed.");

            var claims = new List<Claim> { new(ClaimTypes.NameIdentifier, user.Id), new(ClaimTypes.Email, user.Email), new(ClaimTypes.Name, user.UserName ?? user.Email) };
            foreach (var roleName in await _userManager.GetRolesAsync(user))
            {
                claims.Add(new Claim(ClaimTypes.Role, roleName));
                claims.AddRange(await _roleManager.GetClaimsAsync(await _roleManager.FindByNameAsync(roleName)));
            }

            var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_configuration["JWTSettings:Key"]));
            var token = new JwtSecurityToken(claims: claims, expires: DateTime.UtcNow.AddMinutes(_configuration.GetValue("JWTSettings:ExpiryMinutes", 60)),
                signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
            return await Result<TokenResponse>.SuccessAsync(new TokenResponse { Token = new JwtSecurityTokenHandler().WriteToken(token) });
        }
    }
}
