/*
 * Declares two auditable entities: a user id registered for notifications, and a notification with
 * a title, tag, body, type and target user id.
 */
using Domain.Contracts;
using Domain.Enums;

namespace Domain.Entities.Notification
{
    public class NotificationUsers : AuditableEntity<int>
    {
        public string UserId { get; set; }
    }

    public class Notification : AuditableEntity<int>
    {
        public string Title { get; set; }
        public string Tag { get; set; }
        public string Body { get; set; }
        public NotificationType NotificationType { get; set; }
        public string UserId { get; set; }
    }
}
