/*
 * Describes one message by channel, content, recipient and client message id, plus an Error type
 * holding a numeric code and a description.
 */
namespace Application.Interfaces.SMS
{
    public class Messages_Request
    {

        public string channel { get; set; }
        public string content { get; set; }
        public string to { get; set; }
        public string clientMessageId { get; set; }

    }

    public class Error
    {
        public int code { get; set; }
        public string description { get; set; }
    }

}
