/*
 * Routes role management and role-permission requests to the role service and returns its result
 * with status 200. There is no class-level authorization, so each action carries its own policy.
 * Roles are guarded by View, Create and Delete policies, and the claims attached to a role by
 * separate View and Edit policies.
 */
using Application.Interfaces.Services.Identity;
using Application.Requests.Identity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using WebAPI.Controllers;

namespace WebAPI.Controllers
{
    [ApiController]
    [Route("api/identity/role")]
    public class RoleController : ControllerBase
    {
        private readonly IRoleService _roleService;

        public RoleController(IRoleService roleService)
        {
            _roleService = roleService;
        }

        [HttpGet]
        [Authorize(Policy = "Permissions.Roles.View")]
        public async Task<IActionResult> GetAll()
        {
            var result = await _roleService.GetAllAsync();
            return Ok(result);
        }

        [HttpGet("{id}")]
        [Authorize(Policy = "Permissions.Roles.View")]
        public async Task<IActionResult> GetById(string id)
        {
            var result = await _roleService.GetByIdAsync(id);
            return Ok(result);
        }

        [HttpPost]
        [Authorize(Policy = "Permissions.Roles.Create")]
        public async Task<IActionResult> Post(RoleRequest request)
        {
            var result = await _roleService.SaveAsync(request);
            return Ok(result);
        }

        [HttpDelete("{id}")]
        [Authorize(Policy = "Permissions.Roles.Delete")]
        public async Task<IActionResult> Delete(string id)
        {
            var result = await _roleService.DeleteAsync(id);
            return Ok(result);
        }

        /// <summary>
        /// The role id comes from the route, and this listing is guarded by the RoleClaims view
        /// policy rather than the Roles one.
        /// </summary>
        [HttpGet]
        [Route("permissions/{roleId}")]
        [Authorize(Policy = "Permissions.RoleClaims.View")]
        public async Task<IActionResult> GetPermissionsByRoleId([FromRoute] string roleId)
        {
            var result = await _roleService.GetAllPermissionsAsync(roleId);
            return Ok(result);
        }

        /// <summary>
        /// No id appears in the route; everything the service needs comes from the
        /// PermissionRequest body.
        /// </summary>
        [HttpPut]
        [Route("permissions/update")]
        [Authorize(Policy = "Permissions.RoleClaims.Edit")]
        public async Task<IActionResult> Update(PermissionRequest model)
        {
            var result = await _roleService.UpdatePermissionsAsync(model);
            return Ok(result);
        }
    }
}
