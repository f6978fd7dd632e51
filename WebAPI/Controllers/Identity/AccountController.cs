/*
 * Exposes the signed-in user's own account actions over HTTP and hands each one to the account
 * service. Profile and password changes take the user id from the current-user service, not from
 * the request body. The profile picture lookup instead takes any user id from the route.
 */
using Application.Interfaces.Services;
using Application.Interfaces.Services.Account;
using Application.Requests.Identity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Shared.Wrapper;
using System.Threading.Tasks;

namespace WebAPI.Controllers.Identity
{
    /// <summary>
    /// Applies to every action here, so each call needs an authenticated user, including the
    /// profile picture fetch.
    /// </summary>
    [Authorize]
    [ApiController]
    [Route("api/identity/account")]
    public class AccountController : ControllerBase
    {
        private readonly IAccountService _accountService;
        private readonly ICurrentUserService _currentUser;
        public AccountController(IAccountService accountService, ICurrentUserService currentUser)
        {
            _accountService = accountService;
            _currentUser = currentUser;
        }

        [HttpPut]
        [Route("UpdateProfile")]
        public async Task<ActionResult> UpdateProfile(UpdateProfileRequest model)
        {
            var response = await _accountService.UpdateProfileAsync(model, _currentUser.UserId);
            return Ok(response);
        }

        [HttpPut]
        [Route("ChangePassword")]
        public async Task<ActionResult> ChangePassword(ChangePasswordRequest model)
        {
            var response = await _accountService.ChangePasswordAsync(model, _currentUser.UserId);
            return Ok(response);
        }

        [HttpGet]
        [Route("profile-picture/{userId}")]
        [ResponseCache(Location = ResponseCacheLocation.Client, Duration = 60, NoStore = false)]
        public async Task<IActionResult> GetProfilePictureAsync(string userId)
        {
            var response = await _accountService.GetProfilePictureAsync(userId);
            return Ok(response);
        }
    }
}
