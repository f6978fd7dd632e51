/*
 * Sends Web Push notifications signed with VAPID keys from configuration, and keeps per-user push
 * subscriptions in a repository. SubscribeToNotifications stores a browser subscription for the
 * current user and replaces any earlier row with the same user and Auth value. SendNotification
 * later looks up a subscription by user id. Both send paths push a small JSON payload holding the
 * message and url, and they print failures to standard error instead of throwing.
 */
using Application.Interfaces.Common;
using Application.Interfaces.Repositories;
using Application.Interfaces.Services;
using Application.Interfaces.Services.Notifications;
using Application.Requests.Notification;
using Infrastructure.Models.Notification;
using Microsoft.Extensions.Configuration;
using System;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using WebPush;

namespace Infrastructure.Shared.Services
{
    public class WebPushService : IWebPushService, IService
    {
        private readonly IConfiguration _configuration;
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly ICurrentUserService _userService;
        public WebPushService(IConfiguration configuration, IUnitOfWork<int> unitOfWork, ICurrentUserService userService)
        {
            _configuration = configuration;
            _unitOfWork = unitOfWork;
            _userService = userService;
        }
        public async Task SendNotificationAsync(NotificationSubscriptionRequest subscription, string url, string message)
        {
            string publicKey = _configuration.GetSection("PushNotifications:PublicKey").Value;
            string privateKey = _configuration.GetSection("PushNotifications:PrivateKey").Value;
            // If either VAPID key is missing from configuration, the method returns without
            // sending or logging anything.
            if (publicKey == null || privateKey == null)
            {
                return;
            }
            var pushSubscription = new PushSubscription(subscription.Url, subscription.P256dh, subscription.Auth);
            var vapidDetails = new VapidDetails("mailto:<admin@push.example>", publicKey, privateKey);
            var webPushClient = new WebPushClient();
            try
            {
                // System.Text.Json writes the anonymous members under their own names, for example
                // {"message":"Order shipped","url":"/orders/5"}.
                string payload = JsonSerializer.Serialize(new
                {
                    message,
                    url,
                });
                // Errors from the push attempt are caught below and written to standard error, so
                // callers never see an exception.
                webPushClient.SendNotification(pushSubscription, payload, vapidDetails);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error sending push notification: " + ex.Message);
            }
        }

        public void SendNotification(string userId, string url, string message)
        {
            // Only the first subscription found for the user is used, even when the user has
            // several rows with different Auth values.
            var subscription = _unitOfWork.Repository<NotificationSubscription>().Entities.Where(x => x.UserId == userId).FirstOrDefault();
            // A user with no stored subscription silently gets no notification.
            if (subscription == null)
            {
                return;
            }

            string publicKey = _configuration.GetSection("PushNotifications:PublicKey").Value;
            string privateKey = _configuration.GetSection("PushNotifications:PrivateKey").Value;

            var pushSubscription = new PushSubscription(subscription.Url, subscription.P256dh, subscription.Auth);
            var vapidDetails = new VapidDetails("mailto:<admin@push.example>", publicKey, privateKey);
            var webPushClient = new WebPushClient();
            try
            {
                string payload = JsonSerializer.Serialize(new
                {
                    message,
                    url,
                });
                webPushClient.SendNotification(pushSubscription, payload, vapidDetails);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error sending push notification: " + ex.Message);
            }
        }

        public async Task SubscribeToNotifications(NotificationSubscriptionRequest request)
        {
            var subscription = new NotificationSubscription
            {
                P256dh = request.P256dh,
                Url = request.Url,
                Auth = request.Auth,
            };

            // The owner is the signed-in user from ICurrentUserService, not a value taken from the
            // request.
            string user_id = _userService.UserId;
            var repo = _unitOfWork.Repository<NotificationSubscription>();

            // Rows for this user with the same Auth value are deleted first, so subscribing the
            // same browser again leaves one row while rows for other Auth values stay.
            var records_to_delete = repo.Entities.Where(e => e.UserId == user_id && e.Auth == request.Auth).ToList();

            await repo.DeleteRangeAsync(records_to_delete);

            subscription.UserId = user_id;
            await repo.AddAsync(subscription);
            // One commit persists both the deletion and the new row.
            await _unitOfWork.Commit(CancellationToken.None);
        }
    }
}
