/*
 * Holds one message result: channel, content, recipient and client id, plus an api message id, an
 * accepted flag and an optional Error.
 */
namespace Application.Interfaces.SMS
{
    public class Messages_Response
    {
        public string channel { get; set; }
        public string content { get; set; }
        public string apiMessageId { get; set; }
        public bool accepted { get; set; }
        public string to { get; set; }
        public string clientMessageId { get; set; }
        public Error error { get; set; }


    }
}
