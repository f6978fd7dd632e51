/*
 * Wraps a sequence of user responses.
 */
using System.Collections.Generic;

namespace Application.Responses.Identity
{
    public class GetAllUsersResponse
    {
        public IEnumerable<UserResponse> Users { get; set; }
    }
}
