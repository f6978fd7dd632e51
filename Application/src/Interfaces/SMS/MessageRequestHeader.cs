/*
 * Groups a list of message requests under a single messages property.
 */
using System.Collections.Generic;

namespace Application.Interfaces.SMS
{
    public class MessageRequestHeader
    {
        public List<Messages_Request> messages { get; set; }
    }
}
