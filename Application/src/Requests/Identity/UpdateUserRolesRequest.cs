/*
 * Pairs a user id with the list of role entries for that user.
 */
using Application.Responses.Identity;
using System.Collections.Generic;

namespace Application.Requests.Identity
{
    public class UpdateUserRolesRequest
    {
        public string UserId { get; set; }
        public IList<UserRoleModel> UserRoles { get; set; }
    }
}
