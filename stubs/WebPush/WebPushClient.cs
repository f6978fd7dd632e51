// Stand-in for the WebPush package (not served here): the members the project calls, handing on to
// Lib.Net.Http.WebPush, which encrypts the payload and signs the request with VAPID.
using System.Net.Http;
using Lib.Net.Http.WebPush;
using Lib.Net.Http.WebPush.Authentication;

namespace WebPush
{
    public class PushSubscription
    {
        public PushSubscription(string endpoint, string p256dh, string auth)
        {
            Endpoint = endpoint;
            P256DH = p256dh;
            Auth = auth;
        }

        public string Endpoint { get; set; }
        public string P256DH { get; set; }
        public string Auth { get; set; }
    }

    public class VapidDetails
    {
        public VapidDetails(string subject, string publicKey, string privateKey)
        {
            Subject = subject;
            PublicKey = publicKey;
            PrivateKey = privateKey;
        }

        public string Subject { get; set; }
        public string PublicKey { get; set; }
        public string PrivateKey { get; set; }
    }

    public class WebPushClient
    {
        private static readonly HttpClient _httpClient = new HttpClient();

        public void SendNotification(PushSubscription subscription, string payload, VapidDetails vapidDetails)
        {
            var client = new PushServiceClient(_httpClient)
            {
                DefaultAuthentication = new VapidAuthentication(vapidDetails.PublicKey, vapidDetails.PrivateKey) { Subject = vapidDetails.Subject }
            };
            var target = new Lib.Net.Http.WebPush.PushSubscription { Endpoint = subscription.Endpoint };
            target.SetKey(PushEncryptionKeyName.P256DH, subscription.P256DH);
            target.SetKey(PushEncryptionKeyName.Auth, subscription.Auth);
            client.RequestPushMessageDeliveryAsync(target, new PushMessage(payload)).GetAwaiter().GetResult();
        }
    }
}
