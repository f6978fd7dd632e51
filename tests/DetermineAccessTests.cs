using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Access point GATE1 notifies hosts; its host group's owner has a phone number and the VIP
    /// player's account among its customers; one notification user has a phone number. A second
    /// owner and a second notification user name a user who is gone.
    /// </summary>
    [Collection("Program")]
    public class DetermineAccessTests : IAsyncLifetime
    {
        private static Task _site;
        private readonly ProgramFixture _program;

        public DetermineAccessTests(ProgramFixture program)
        {
            _program = program;
        }

        public Task InitializeAsync() => _site ??= SetUpSite();

        public Task DisposeAsync() => Task.CompletedTask;

        private async Task SetUpSite()
        {
            var admin = await _program.SignIn();
            var host = await _program.NewUser("gate-host@backend.example", "Harriet", "Host", "0820000100");
            var guard = await _program.NewUser("gate-guard@backend.example", "Gary", "Guard", "0820000200");
            var group = (await ProgramFixture.Json(await admin.PostAsJsonAsync("api/v1/HostGroup", new { name = "Gate hosts", owners = new[] { new { userId = "left-the-site" }, new { userId = host } } }))).GetProperty("data").GetInt32();
            await ProgramFixture.Json(await admin.PutAsync($"api/v1/HostGroup/UploadCustomers?hostGroupId={group}", new MultipartFormDataContent { { new StringContent("A3003"), "file", "vip.txt" } }));
            await ProgramFixture.Json(await admin.PostAsJsonAsync("api/v1/AccessPoint", new { name = "Gate One", code = "GATE1", notifyHosts = true, groupAccess = new[] { new { hostGroupId = group } } }));
            await ProgramFixture.Json(await admin.PostAsJsonAsync("api/v1/NotificationUsers", new { userId = "left-the-site" }));
            await ProgramFixture.Json(await admin.PostAsJsonAsync("api/v1/NotificationUsers", new { userId = guard }));
        }

        private async Task<bool> Swipe(string card, string accessPoint = "GATE1") =>
            (await ProgramFixture.Json(await _program.CreateClient().GetAsync($"api/v1/AccessPoint/DetermineAccess?cardNumber={card}&accessPointCode={accessPoint}"))).GetBoolean();

        private async Task<List<JsonElement>> Report(string account) =>
            (await ProgramFixture.Json(await _program.CreateClient().PostAsJsonAsync("api/v1/AccessLogReport", new { StartDateTime = DateTime.Now.AddMinutes(-5), EndDateTime = DateTime.Now.AddMinutes(5), AccountNumber = account })))
                .GetProperty("data").EnumerateArray().ToList();

        [Fact]
        public async Task A_valid_card_passes_once_within_the_swipe_delay_and_is_logged()
        {
            Assert.True(await Swipe("1001"));
            Assert.False(await Swipe("1001"));

            var row = Assert.Single(await Report("A1001"));
            Assert.Equal(("GATE1", true, "Gold", "Thandi Mokoena"), (row.GetProperty("accessPointCode").GetString(), row.GetProperty("accessGranted").GetBoolean(), row.GetProperty("cardTier").GetString(), row.GetProperty("customerFullName").GetString()));
        }

        [Fact]
        public async Task A_banned_card_is_refused_and_each_notification_user_gets_the_alert()
        {
            Assert.False(await Swipe("2002"));

            var sms = Assert.Single(await _program.Received("boomsms", x => x.GetProperty("body").GetString().Contains("A2002")));
            var body = JsonDocument.Parse(sms.GetProperty("body").GetString()).RootElement;
            Assert.Equal(("0820000200", "Gary Guard", "Banned player Brian Banner (A2002) swiped at Gate One"), (body.GetProperty("RecipientNumber").GetString(), body.GetProperty("RecipientName").GetString(), body.GetProperty("Content").GetString()));
            Assert.False(Assert.Single(await Report("A2002")).GetProperty("accessGranted").GetBoolean());
        }

        [Fact]
        public async Task A_self_banned_card_at_an_access_point_with_no_record_still_alerts()
        {
            Assert.False(await Swipe("4004", "NOGATE"));

            var sms = Assert.Single(await _program.Received("boomsms", x => x.GetProperty("body").GetString().Contains("A4004")));
            Assert.Equal("Banned player Sipho Selfe (A4004) swiped at ", JsonDocument.Parse(sms.GetProperty("body").GetString()).RootElement.GetProperty("Content").GetString());
        }

        [Fact]
        public async Task A_card_the_provider_does_not_know_and_an_empty_card_are_refused()
        {
            Assert.False(await Swipe("9999"));
            Assert.False(await Swipe(""));
        }

        [Fact]
        public async Task A_VIP_passes_and_the_host_gets_an_SMS_and_CIO_the_VIP_event()
        {
            Assert.True(await Swipe("3003"));

            var sms = Assert.Single(await _program.Received("boomsms", x => x.GetProperty("body").GetString().Contains("A3003")));
            var body = JsonDocument.Parse(sms.GetProperty("body").GetString()).RootElement;
            Assert.Equal(("0820000100", "Your VIP Victoria Ivory (A3003) has arrived at Gate One"), (body.GetProperty("RecipientNumber").GetString(), body.GetProperty("Content").GetString()));

            var vip = Assert.Single(await _program.Received("cio", x => x.GetProperty("body").GetString().Contains("A3003")));
            var data = JsonDocument.Parse(vip.GetProperty("body").GetString()).RootElement.GetProperty("data");
            Assert.Equal(("3003", "Gate One", "Diamond", "BoomTrigger"), (data.GetProperty("CardNo").GetString(), data.GetProperty("BoomName").GetString(), data.GetProperty("ClubLevel").GetString(), data.GetProperty("CampaignID").GetString()));
        }
    }
}
