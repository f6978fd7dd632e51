/*
 * Returns every permission the helper knows about, wrapped in a successful result.
 */
using Application.Responses.Identity;
using Infrastructure.Helpers;
using Microsoft.AspNetCore.Mvc;
using Shared.Wrapper;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WebAPI.Controllers.v1.Permission
{
    public class PermissionController : BaseApiController<PermissionController>
    {
        [HttpGet]
        public async Task<IResult<List<RoleClaimResponse>>> GetPermissions()
        {
            var response = new List<RoleClaimResponse>();
            // The helper fills the list passed in rather than returning one, so the empty list
            // must be created first.
            ClaimsHelper.GetAllPermissions(response);
            return await Result<List<RoleClaimResponse>>.SuccessAsync(response);
        }
    }
}
