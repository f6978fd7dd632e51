/*
 * Serves one GET endpoint that passes the userId and code query values to the injected user
 * service and wraps its result in a 200 response, so a failure the service reports instead of
 * throwing still arrives as 200.
 */
using Application.Interfaces.Services.Identity;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace WebAPI.Controllers.Identity
{
    [ApiController]
    [Route("api/identity/user")]
    public class UserController : ControllerBase
    {
        private readonly IUserService _userService;

        public UserController(IUserService userService)
        {
            _userService = userService;
        }

        [HttpGet("confirm-email")]
        public async Task<IActionResult> ConfirmEmailAsync([FromQuery] string userId, [FromQuery] string code)
        {
            return Ok(await _userService.ConfirmEmailAsync(userId, code));
        }
    }
}
