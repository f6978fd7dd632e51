/*
 * Wraps a sequence of role responses.
 */
using System.Collections.Generic;

namespace Application.Responses.Identity
{
    public class GetAllRolesResponse
    {
        public IEnumerable<RoleResponse> Roles { get; set; }
    }
}
