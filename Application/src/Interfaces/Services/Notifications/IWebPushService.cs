using Application.Requests.Notification;
using System.Threading.Tasks;

namespace Application.Interfaces.Services.Notifications
{
    public interface IWebPushService
    {
        Task SendNotificationAsync(NotificationSubscriptionRequest subscription, string url, string message);
        void SendNotification(string userId, string url, string message);
        Task SubscribeToNotifications(NotificationSubscriptionRequest request);
    }
}
