/*
 * Drives the RegisterUser workflow through the program's HTTP endpoint, then checks the outcome
 * through the user manager and through the mail the fixture's servers recorded. Run posts the
 * input and returns the workflow status, Find reads the user in a fresh scope, and MailFor pulls
 * the one recorded mail that mentions an address. All tests share one fixture and one database, so
 * each test uses its own email address.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Infrastructure.Models.Identity;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Tests.ProgramFixture;

namespace Tests
{
    [Collection("Program")]
    public class RegistrationTests
    {
        private readonly ProgramFixture _program;

        public RegistrationTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// Json only asserts HTTP success, so the returned status is the workflow's own; a refused
        /// registration still reports Finished, as the weak-password test expects.
        /// </summary>
        private async Task<string> Run(string definition, object input)
        {
            var result = await ProgramFixture.Json(await _program.CreateClient().PostAsJsonAsync($"v1/workflows/{definition}/execute", new { input }));
            return result.GetProperty("status").GetString();
        }

        private async Task<ApplicationUser> Find(string email)
        {
            using var scope = _program.Scope();
            return await scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>().FindByEmailAsync(email);
        }

        /// <summary>
        /// The confirm flag becomes autoConfirmEmail; Start123! is the password later used to sign
        /// in.
        /// </summary>
        private static object NewUser(string email, bool confirm) => new { firstName = "Reg", lastName = "User", email, userName = email, password = "Start123!", phoneNumber = "0820000300", activateUser = true, autoConfirmEmail = confirm };

        private async Task<string> MailFor(string email)
        {
            // Received polls the recorded sendgrid entries for a body containing the address;
            // Assert.Single fails on zero or several matches, which is why each test uses a
            // distinct address.
            var mail = Assert.Single(await _program.Received("sendgrid", x => x.GetProperty("body").GetString().Contains(email)));
            // The recorded body is itself a JSON string, so it is parsed again, and the second
            // content entry's value is taken as the HTML the tests search.
            return JsonDocument.Parse(mail.GetProperty("body").GetString()).RootElement.GetProperty("content")[1].GetProperty("value").GetString();
        }

        [Fact]
        public async Task Register_then_confirmation_mail_creates_the_user_and_mails_the_link()
        {
            Assert.Equal("Finished", await Run("RegisterUser", NewUser("reg-one@backend.example", true)));

            var user = await Find("reg-one@backend.example");
            Assert.True(user.IsActive && user.EmailConfirmed);
            var html = await MailFor("reg-one@backend.example");
            Assert.Contains("Hello Reg User,", html);
            Assert.Contains($"http://localhost:5000/api/identity/user/confirm-email/?userId={user.Id}&code=", html);
        }

        [Fact]
        public async Task A_registration_the_user_manager_refuses_ends_without_a_user()
        {
            // The password "weak" makes the user manager refuse the user; the workflow still
            // finishes, but no user exists afterwards.
            Assert.Equal("Finished", await Run("RegisterUser", new { email = "reg-weak@backend.example", userName = "reg-weak@backend.example", password = "weak" }));
            Assert.Null(await Find("reg-weak@backend.example"));
        }

        [Fact]
        public async Task An_unconfirmed_user_is_confirmed_by_following_the_link()
        {
            Assert.Equal("Finished", await Run("RegisterUser", NewUser("reg-two@backend.example", false)));
            Assert.False((await Find("reg-two@backend.example")).EmailConfirmed);
            // Before confirmation the token endpoint answers with a failed result rather than an
            // HTTP error.
            Assert.Equal("E-Mail not confirmed.", await Failure(_program.CreateClient().PostAsJsonAsync("api/identity/token", new { email = "reg-two@backend.example", password = "Start123!" })));

            var html = await MailFor("reg-two@backend.example");
            // The link is cut from its path up to the closing quote, leaving a relative URL that
            // the test client resolves against the in-memory server.
            var start = html.IndexOf("api/identity/user/confirm-email/");
            var link = html[start..html.IndexOf('"', start)];
            // Everything through "code=" (5 characters past its index) is kept and the code is
            // replaced with AAAA, so a wrong code must yield a failed result.
            await Failure(_program.CreateClient().GetAsync(link[..(link.IndexOf("code=") + 5)] + "AAAA"));
            await Data(_program.CreateClient().GetAsync(link));
            Assert.True((await Find("reg-two@backend.example")).EmailConfirmed);
            await _program.SignIn("reg-two@backend.example", "Start123!");
        }

        [Fact]
        public async Task The_custom_activity_ends_the_workflow()
        {
            Assert.Equal("Finished", await Run("Custom", null));
        }
    }
}
