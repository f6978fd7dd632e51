namespace Application.Requests.Mail
{
    public class MailRequest
    {
        public string From { get; set; }
        public string FromQualifiedName { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public MailReplaceParameters Parameters { get; set; }
        public string templateId { get; set; }
    }
}
