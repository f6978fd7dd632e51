using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Infrastructure.Models.Identity;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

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

        private static async Task<JsonElement> Data(HttpResponseMessage response)
        {
            var json = await ProgramFixture.Json(response);
            Assert.True(json.GetProperty("succeeded").GetBoolean(), json.ToString());
            return json.TryGetProperty("data", out var data) ? data : json;
        }

        [Fact]
        public async Task SignIn_refuses_a_wrong_password_and_gives_the_administrator_a_token()
        {
            var refused = await ProgramFixture.Json(await _program.CreateClient().PostAsJsonAsync("api/identity/token", new { email = "admin@backend.example", password = "Wrong123!" }));
            Assert.False(refused.GetProperty("succeeded").GetBoolean());

            var admin = await _program.SignIn();
            Assert.NotNull(admin.DefaultRequestHeaders.Authorization.Parameter);
        }

        [Fact]
        public async Task Roles_are_saved_listed_given_permissions_and_deleted()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, (await _program.CreateClient().GetAsync("api/identity/role")).StatusCode);
            var admin = await _program.SignIn();

            var id = (await Data(await admin.PostAsJsonAsync("api/identity/role", new { name = "Gatekeepers" }))).GetString();
            Assert.Contains((await Data(await admin.GetAsync("api/identity/role"))).EnumerateArray(), x => x.GetProperty("id").GetString() == id);
            Assert.Equal("Gatekeepers", (await Data(await admin.GetAsync("api/identity/role/" + id))).GetProperty("name").GetString());

            var chosen = new[] { "Permissions.AccessPoints.View", "Permissions.AccessPoints.Export" };
            await Data(await admin.PutAsJsonAsync("api/identity/role/permissions/update", new { roleId = id, roleClaims = chosen.Select(x => new { type = "Permission", value = x, selected = true }) }));
            var claims = (await Data(await admin.GetAsync("api/identity/role/permissions/" + id))).GetProperty("roleClaims").EnumerateArray();
            Assert.Equal(chosen.OrderBy(x => x), claims.Where(x => x.GetProperty("selected").GetBoolean()).Select(x => x.GetProperty("value").GetString()).OrderBy(x => x));

            await Data(await admin.DeleteAsync("api/identity/role/" + id));
            Assert.False((await ProgramFixture.Json(await admin.GetAsync("api/identity/role/" + id))).GetProperty("succeeded").GetBoolean());
        }

        [Fact]
        public async Task Account_updates_the_profile_and_changes_the_password()
        {
            var user = await NewUser("account-user@backend.example");
            var client = await _program.SignIn("account-user@backend.example", "Start123!");

            await Data(await client.PutAsJsonAsync("api/identity/account/UpdateProfile", new { firstName = "Ann", lastName = "Other", phoneNumber = "0821110000", profilePictureDataUrl = "data:image/png;base64,AA==" }));
            Assert.Equal("data:image/png;base64,AA==", (await Data(await client.GetAsync("api/identity/account/profile-picture/" + user))).GetString());

            var wrong = await ProgramFixture.Json(await client.PutAsJsonAsync("api/identity/account/ChangePassword", new { password = "Nope123!", newPassword = "Next123!", confirmNewPassword = "Next123!" }));
            Assert.False(wrong.GetProperty("succeeded").GetBoolean());
            Assert.Contains("Incorrect password", wrong.GetProperty("messages")[0].GetString());

            await Data(await client.PutAsJsonAsync("api/identity/account/ChangePassword", new { password = "Start123!", newPassword = "Next123!", confirmNewPassword = "Next123!" }));
            var old = await ProgramFixture.Json(await _program.CreateClient().PostAsJsonAsync("api/identity/token", new { email = "account-user@backend.example", password = "Start123!" }));
            Assert.False(old.GetProperty("succeeded").GetBoolean());
            await _program.SignIn("account-user@backend.example", "Next123!");
        }

        [Fact]
        public async Task CurrentUser_lists_permissions_and_validates_the_token()
        {
            var admin = await _program.SignIn();
            var permissions = (await Data(await admin.GetAsync("api/v1/CurrentUser/GetPermissions"))).EnumerateArray().Select(x => x.GetProperty("value").GetString()).ToList();
            Assert.Contains("Permissions.RoleClaims.Edit", permissions);

            Assert.True((await ProgramFixture.Json(await admin.GetAsync("api/v1/CurrentUser/ValidateToken"))).GetProperty("succeeded").GetBoolean());
            Assert.False((await ProgramFixture.Json(await _program.CreateClient().GetAsync("api/v1/CurrentUser/ValidateToken"))).GetProperty("succeeded").GetBoolean());
            var forged = _program.CreateClient();
            forged.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", admin.DefaultRequestHeaders.Authorization.Parameter + "x");
            Assert.False((await ProgramFixture.Json(await forged.GetAsync("api/v1/CurrentUser/ValidateToken"))).GetProperty("succeeded").GetBoolean());
        }

        [Fact]
        public async Task Permission_lists_every_permission_and_a_missing_one_is_forbidden()
        {
            var all = (await Data(await _program.CreateClient().GetAsync("api/v1/Permission"))).EnumerateArray().Select(x => x.GetProperty("value").GetString()).ToList();
            Assert.Equal(8, all.Count);
            Assert.Contains("Permissions.AccessPoints.Delete", all);

            await NewUser("no-permissions@backend.example");
            var client = await _program.SignIn("no-permissions@backend.example", "Start123!");
            Assert.Equal(HttpStatusCode.Forbidden, (await client.GetAsync("api/identity/role")).StatusCode);
        }

        private async Task<string> NewUser(string email)
        {
            using var scope = _program.Scope();
            var users = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
            var user = new ApplicationUser { UserName = email, Email = email, IsActive = true, EmailConfirmed = true };
            Assert.True((await users.CreateAsync(user, "Start123!")).Succeeded);
            return user.Id;
        }
    }
}
