using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;
using static Tests.ProgramFixture;

namespace Tests
{
    [Collection("Program")]
    public class IdentityTests
    {
        private readonly ProgramFixture _program;

        public IdentityTests(ProgramFixture program)
        {
            _program = program;
        }

        [Fact]
        public async Task SignIn_refuses_a_wrong_password_and_gives_the_administrator_a_token()
        {
            Assert.Equal("Invalid Credentials.", await Failure(_program.CreateClient().PostAsJsonAsync("api/identity/token", new { email = "admin@backend.example", password = "Wrong123!" })));

            var admin = await _program.SignIn();
            Assert.NotNull(admin.DefaultRequestHeaders.Authorization.Parameter);
        }

        [Fact]
        public async Task Roles_are_saved_listed_given_permissions_and_deleted()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, (await _program.CreateClient().GetAsync("api/identity/role")).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await _program.CreateClient().PostAsJsonAsync("api/identity/role", new { name = "Intruders" })).StatusCode);
            var admin = await _program.SignIn();

            var id = (await Data(admin.PostAsJsonAsync("api/identity/role", new { name = "Gatekeepers" }))).GetString();
            Assert.Contains((await Data(admin.GetAsync("api/identity/role"))).EnumerateArray(), x => x.GetProperty("id").GetString() == id);
            Assert.Equal("Gatekeepers", (await Data(admin.GetAsync("api/identity/role/" + id))).GetProperty("name").GetString());

            var chosen = new[] { "Permissions.AccessPoints.View", "Permissions.AccessPoints.Export" };
            await Data(admin.PutAsJsonAsync("api/identity/role/permissions/update", new { roleId = id, roleClaims = chosen.Select(x => new { type = "Permission", value = x, selected = true }) }));
            var claims = (await Data(admin.GetAsync("api/identity/role/permissions/" + id))).GetProperty("roleClaims").EnumerateArray();
            Assert.Equal(chosen.OrderBy(x => x), claims.Where(x => x.GetProperty("selected").GetBoolean()).Select(x => x.GetProperty("value").GetString()).OrderBy(x => x));

            await Data(admin.DeleteAsync("api/identity/role/" + id));
            Assert.Equal("Role Not Found!", await Failure(admin.GetAsync("api/identity/role/" + id)));
        }

        [Fact]
        public async Task Account_updates_the_profile_and_changes_the_password()
        {
            var user = await _program.NewUser("account-user@backend.example");
            var client = await _program.SignIn("account-user@backend.example", "Start123!");

            await Data(client.PutAsJsonAsync("api/identity/account/UpdateProfile", new { firstName = "Ann", lastName = "Other", phoneNumber = "0821110000", profilePictureDataUrl = "data:image/png;base64,AA==" }));
            Assert.Equal("data:image/png;base64,AA==", (await Data(client.GetAsync("api/identity/account/profile-picture/" + user))).GetString());

            Assert.Contains("Incorrect password", await Failure(client.PutAsJsonAsync("api/identity/account/ChangePassword", new { password = "Nope123!", newPassword = "Next123!", confirmNewPassword = "Next123!" })));

            await Data(client.PutAsJsonAsync("api/identity/account/ChangePassword", new { password = "Start123!", newPassword = "Next123!", confirmNewPassword = "Next123!" }));
            Assert.Equal("Invalid Credentials.", await Failure(_program.CreateClient().PostAsJsonAsync("api/identity/token", new { email = "account-user@backend.example", password = "Start123!" })));
            await _program.SignIn("account-user@backend.example", "Next123!");
        }

        [Fact]
        public async Task CurrentUser_lists_permissions_and_validates_the_token()
        {
            var admin = await _program.SignIn();
            var permissions = (await Data(admin.GetAsync("api/v1/CurrentUser/GetPermissions"))).EnumerateArray().Select(x => x.GetProperty("value").GetString()).ToList();
            Assert.Contains("Permissions.RoleClaims.Edit", permissions);

            await Data(admin.GetAsync("api/v1/CurrentUser/ValidateToken"));
            Assert.Equal("Token Invalid", await Failure(_program.CreateClient().GetAsync("api/v1/CurrentUser/ValidateToken")));
            var forged = _program.CreateClient();
            forged.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", admin.DefaultRequestHeaders.Authorization.Parameter + "x");
            Assert.Equal("Token Invalid", await Failure(forged.GetAsync("api/v1/CurrentUser/ValidateToken")));
        }

        [Fact]
        public async Task Permission_lists_every_permission_and_a_missing_one_is_forbidden()
        {
            var all = (await Data(_program.CreateClient().GetAsync("api/v1/Permission"))).EnumerateArray().Select(x => x.GetProperty("value").GetString()).ToList();
            Assert.Equal(9, all.Count);
            Assert.Contains("Permissions.AccessPoints.Delete", all);

            await _program.NewUser("no-permissions@backend.example");
            var client = await _program.SignIn("no-permissions@backend.example", "Start123!");
            Assert.Equal(HttpStatusCode.Forbidden, (await client.GetAsync("api/identity/role")).StatusCode);
        }
    }
}
