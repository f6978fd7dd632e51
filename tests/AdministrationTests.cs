using System.Net.Http.Json;
using System.Text;
using Xunit;
using static Tests.ProgramFixture;

namespace Tests
{
    [Collection("Program")]
    public class AdministrationTests
    {
        private readonly ProgramFixture _program;

        public AdministrationTests(ProgramFixture program)
        {
            _program = program;
        }

        [Fact]
        public async Task AccessPoints_are_added_edited_read_paged_exported_and_deleted()
        {
            var admin = await _program.SignIn();
            var north = (await Data(admin.PostAsJsonAsync("api/v1/AccessPoint", new { name = "Admin North", code = "ADM-N", notifyHosts = true, cardTierAccess = new[] { new { cardTierId = 7 } }, groupAccess = new[] { new { hostGroupId = 3 } } }))).GetInt32();
            var south = (await Data(admin.PostAsJsonAsync("api/v1/AccessPoint", new { name = "Admin South", code = "ADM-S" }))).GetInt32();

            var read = await Data(admin.GetAsync($"api/v1/AccessPoint/{north}"));
            Assert.Equal(("ADM-N", 7, 3), (read.GetProperty("code").GetString(), read.GetProperty("cardTierAccess")[0].GetProperty("cardTierId").GetInt32(), read.GetProperty("groupAccess")[0].GetProperty("hostGroupId").GetInt32()));
            await Data(admin.PostAsJsonAsync("api/v1/AccessPoint", new { id = south, name = "Admin South Gate", code = "ADM-S", cardTierAccess = new[] { new { cardTierId = 8 } } }));
            read = await Data(admin.GetAsync($"api/v1/AccessPoint/{south}"));
            Assert.Equal(("Admin South Gate", 8), (read.GetProperty("name").GetString(), read.GetProperty("cardTierAccess")[0].GetProperty("cardTierId").GetInt32()));
            Assert.True((await Data(admin.GetAsync("api/v1/AccessPoint"))).GetArrayLength() >= 2);

            var paged = await ProgramFixture.Json(await admin.GetAsync("api/v1/AccessPoint/paged?pageNumber=2&pageSize=1&searchString=Admin&orderBy=Name desc"));
            Assert.Equal((2, 2, 2), (paged.GetProperty("totalCount").GetInt32(), paged.GetProperty("totalPages").GetInt32(), paged.GetProperty("currentPage").GetInt32()));
            Assert.Equal("Admin North", Assert.Single(paged.GetProperty("data").EnumerateArray()).GetProperty("name").GetString());

            var export = (await Data(admin.GetAsync("api/v1/AccessPoint/export?searchString=South"))).GetString().Split('\n');
            Assert.Equal(2, export.Length);
            Assert.StartsWith($"{south},\"Admin South Gate\",\"ADM-S\",False,", export[1]);

            await Data(admin.DeleteAsync($"api/v1/AccessPoint/{north}"));
            await Data(admin.DeleteAsync($"api/v1/AccessPoint/{south}"));
            Assert.Equal("Access Point Not Found!", await Failure(admin.GetAsync($"api/v1/AccessPoint/{north}")));
            Assert.Equal("Access Point Not Found!", await Failure(admin.DeleteAsync($"api/v1/AccessPoint/{north}")));
        }

        [Fact]
        public async Task CardTiers_are_saved_read_and_deleted()
        {
            var admin = await _program.SignIn();
            var gold = (await Data(admin.PostAsJsonAsync("api/v1/CardTier", new { name = "Tier Gold" }))).GetInt32();
            var onyx = (await Data(admin.PostAsJsonAsync("api/v1/CardTier", new { name = "Tier Onyx" }))).GetInt32();
            await Data(admin.PostAsJsonAsync("api/v1/CardTier", new { id = onyx, name = "Tier Black" }));

            Assert.Equal("Tier Black", (await Data(admin.GetAsync($"api/v1/CardTier?id={onyx}"))).GetProperty("name").GetString());
            Assert.Contains((await Data(admin.GetAsync("api/v1/CardTier/GetAll"))).EnumerateArray(), x => x.GetProperty("id").GetInt32() == gold);
            await Data(admin.DeleteAsync($"api/v1/CardTier?id={gold}"));
            Assert.Equal("Card Tier Not Found!", await Failure(admin.GetAsync($"api/v1/CardTier?id={gold}")));
        }

        [Fact]
        public async Task HostGroups_are_saved_with_owners_given_customers_from_a_file_and_deleted()
        {
            var admin = await _program.SignIn();
            var id = (await Data(admin.PostAsJsonAsync("api/v1/HostGroup", new { name = "Hosts A", owners = new[] { new { userId = "owner-1" } } }))).GetInt32();

            var file = new MultipartFormDataContent { { new ByteArrayContent(Encoding.UTF8.GetBytes("A100\r\n\r\n A200 ,Smith\nA100\nA300")), "file", "customers.csv" } };
            Assert.Equal(3, (await Data(admin.PutAsync($"api/v1/HostGroup/UploadCustomers?hostGroupId={id}", file))).GetInt32());

            var group = await Data(admin.GetAsync($"api/v1/HostGroup/GetById?id={id}"));
            Assert.Equal("owner-1", Assert.Single(group.GetProperty("owners").EnumerateArray()).GetProperty("userId").GetString());
            Assert.Equal(new[] { "A100", "A200", "A300" }, group.GetProperty("customers").EnumerateArray().Select(x => x.GetProperty("accountNumber").GetString()));

            await Data(admin.PostAsJsonAsync("api/v1/HostGroup", new { id, name = "Hosts B", owners = new[] { new { userId = "owner-2" } } }));
            var all = await Data(admin.GetAsync("api/v1/HostGroup"));
            var edited = all.EnumerateArray().Single(x => x.GetProperty("id").GetInt32() == id);
            Assert.Equal(("Hosts B", "owner-2", 3), (edited.GetProperty("name").GetString(), Assert.Single(edited.GetProperty("owners").EnumerateArray()).GetProperty("userId").GetString(), edited.GetProperty("customers").GetArrayLength()));

            await Data(admin.DeleteAsync($"api/v1/HostGroup?id={id}"));
            Assert.Equal("Host Group Not Found!", await Failure(admin.GetAsync($"api/v1/HostGroup/GetById?id={id}")));
            Assert.Equal("Host Group Not Found!", await Failure(admin.PutAsync($"api/v1/HostGroup/UploadCustomers?hostGroupId={id}", file)));
        }

        [Fact]
        public async Task NotificationUsers_are_added_listed_and_deleted()
        {
            var admin = await _program.SignIn();
            var first = (await Data(admin.PostAsJsonAsync("api/v1/NotificationUsers", new { userId = "notify-1" }))).GetInt32();
            var second = (await Data(admin.PostAsJsonAsync("api/v1/NotificationUsers", new { userId = "notify-2" }))).GetInt32();
            var users = (await Data(admin.GetAsync("api/v1/NotificationUsers/GetAll"))).EnumerateArray().ToList();
            Assert.Contains(users, x => x.GetProperty("id").GetInt32() == second && x.GetProperty("userId").GetString() == "notify-2");

            await Data(admin.DeleteAsync($"api/v1/NotificationUsers/{first}"));
            await Data(admin.DeleteAsync($"api/v1/NotificationUsers/{second}"));
            Assert.DoesNotContain((await Data(admin.GetAsync("api/v1/NotificationUsers/GetAll"))).EnumerateArray(), x => x.GetProperty("id").GetInt32() == first);
            Assert.Equal("Notification User Not Found!", await Failure(admin.DeleteAsync($"api/v1/NotificationUsers/{first}")));
        }
    }
}
