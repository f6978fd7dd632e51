/*
 * Pairs a role's id and name with the list of its role claims.
 */
using System.Collections.Generic;

namespace Application.Responses.Identity
{
    public class PermissionResponse
    {
        public string RoleId { get; set; }
        public string RoleName { get; set; }
        public List<RoleClaimResponse> RoleClaims { get; set; }
    }
}
