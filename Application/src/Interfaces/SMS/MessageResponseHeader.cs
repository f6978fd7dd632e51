/*
 * Groups a list of per-message results under a single messages property.
 */
using System.Collections.Generic;

namespace Application.Interfaces.SMS
{
    public class MessageResponseHeader
    {
        public List<Messages_Response> messages { get; set; }

    }
}
