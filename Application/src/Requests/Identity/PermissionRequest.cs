/*
 * Pairs a role id with a list of role claim requests.
 */
using System.Collections.Generic;

namespace Application.Requests.Identity
{
    public class PermissionRequest
    {
        public string RoleId { get; set; }   
        public IList<RoleClaimRequest> RoleClaims { get; set; }
    }
}
