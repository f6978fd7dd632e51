/*
 * Starts with an empty UserRoles list, so a new instance never has it null.
 */
using System.Collections.Generic;

namespace Application.Responses.Identity
{
    public class UserRolesResponse
    {
        public List<UserRoleModel> UserRoles { get; set; } = new();
    }
}
