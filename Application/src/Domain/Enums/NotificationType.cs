/*
 * Lists the notification kinds; General has value 0, so it is the default.
 */
namespace Domain.Enums
{
    public enum NotificationType
    {
        General,
        SMS,
        Email,
        Push
    }
}
