/*
 * Reports facts about whoever made the request: the role claims tied to their user id, and whether
 * their token is still valid.
 */
using Application.Interfaces.Services;
using Application.Interfaces.Services.Identity;
using Microsoft.AspNetCore.Mvc;
using Shared.Wrapper;
using System.Threading.Tasks;

namespace WebAPI.Controllers.v1.CurrentUser
{
    [ApiController]
    public class CurrentUserController : BaseApiController<CurrentUserController>
    {
        private readonly IRoleClaimService _roleClaimService;
        private readonly ICurrentUserService _currentUserService;

        public CurrentUserController(IRoleClaimService roleClaimService, ICurrentUserService currentUserService)
        {
            _roleClaimService = roleClaimService;
            _currentUserService = currentUserService;
        }

        [HttpGet("GetPermissions")]
        public async Task<IActionResult> GetCurrentUserPermissions()
        {
            // The user id is read from the current-user service, so callers cannot ask for another
            // user's permissions here.
            var result = await _roleClaimService.GetAllByUserIdAsync(_currentUserService.UserId);
            return Ok(result);
        }

        [HttpGet("ValidateToken")]
        public async Task<IActionResult> ValidateToken()
        {
            bool valid = await _currentUserService.ValidateToken();

            // Both outcomes return status 200, so the client has to read the wrapped result to
            // tell an invalid token from a valid one.
            if(!valid) return Ok(await Result.FailAsync("Token Invalid"));

            return Ok(await Result.SuccessAsync("Token Valid"));
        }

    }
}
