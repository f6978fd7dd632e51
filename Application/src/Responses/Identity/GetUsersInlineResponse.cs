/*
 * Carries users as untyped objects alongside a separate array of header strings.
 */
using System.Collections.Generic;

namespace Application.Responses.Identity
{
    public class GetUsersInlineResponse
    {
        public List<object> Users { get; set; }
        public string[] Headers { get; set; }
    }
}
