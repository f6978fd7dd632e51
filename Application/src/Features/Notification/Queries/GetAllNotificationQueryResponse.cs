/*
 * Shapes one notification for listing. It holds the entity's audit and content fields, plus
 * usernames for the creator, the last modifier and the recipient next to their user ids; nothing
 * in this type fills those usernames.
 */
using Domain.Enums;
using System;

namespace Application.Features.Notification.Queries
{
    public class GetAllNotificationQueryResponse
    {
        public int Id { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedByUsername { get; set; }
        public DateTime CreatedOn { get; set; }
        public string LastModifiedBy { get; set; }
        public string ModifiedByUsername { get; set; }
        public DateTime? LastModifiedOn { get; set; }
        public string Title { get; set; }
        public string Tag { get; set; }
        public string Body { get; set; }
        public NotificationType NotificationType { get; set; }
        public string UserId { get; set; }
        public string SentToUsername { get; set; }
    }
}
