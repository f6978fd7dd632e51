namespace Application.Requests.Notification
{
    public class NotificationSubscriptionRequest
    {
        public string Url { get; set; }
        public string P256dh { get; set; }
        public string Auth { get; set; }
    }
}
