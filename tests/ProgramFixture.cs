using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;
using Infrastructure.Models.Identity;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Boots the real program (its own Program and appsettings.json, started from its folder, on a
    /// fresh database file) and the stand-in servers on 127.0.0.1:5100, where the settings point.
    /// </summary>
    public class ProgramFixture : WebApplicationFactory<Program>, IAsyncLifetime
    {
        public static readonly string WebApiFolder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../WebAPI"));
        private readonly string _database = Path.Combine(Path.GetTempPath(), $"backend-tests-{Guid.NewGuid():N}.db");
        private WebApplication _servers;

        public HttpClient Servers { get; } = new() { BaseAddress = new Uri("http://127.0.0.1:5100/") };

        public ProgramFixture()
        {
            Directory.SetCurrentDirectory(WebApiFolder);
        }

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseContentRoot(WebApiFolder);
            builder.UseSetting("ConnectionStrings:DefaultConnection", "Data Source=" + _database);
        }

        public async Task InitializeAsync()
        {
            _servers = StubServers.Program.Build(new[] { "--urls", "http://127.0.0.1:5100" });
            await _servers.StartAsync();
        }

        async Task IAsyncLifetime.DisposeAsync()
        {
            await _servers.StopAsync();
            Dispose();
        }

        public async Task<HttpClient> SignIn(string email = "admin@backend.example", string password = "Admin123!")
        {
            var client = CreateClient();
            var token = await Json(await client.PostAsJsonAsync("api/identity/token", new { email, password }));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.GetProperty("data").GetProperty("token").GetString());
            return client;
        }

        /// <summary>
        /// A service scope acting for the given user, as a request carrying that user's token would.
        /// </summary>
        public IServiceScope Scope(string userId = null)
        {
            var scope = Services.CreateScope();
            scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext
            {
                RequestServices = scope.ServiceProvider,
                User = new ClaimsPrincipal(new ClaimsIdentity(userId == null ? new Claim[0] : new[] { new Claim(ClaimTypes.NameIdentifier, userId) }, userId == null ? null : "Test"))
            };
            return scope;
        }

        /// <summary>
        /// An active, confirmed user with the password Start123!, made through the program's user manager.
        /// </summary>
        public async Task<string> NewUser(string email, string firstName = null, string lastName = null, string phone = null)
        {
            using var scope = Scope();
            var user = new ApplicationUser { UserName = email, Email = email, FirstName = firstName, LastName = lastName, PhoneNumber = phone, IsActive = true, EmailConfirmed = true };
            Assert.True((await scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>().CreateAsync(user, "Start123!")).Succeeded);
            return user.Id;
        }

        public static async Task<JsonElement> Json(HttpResponseMessage response)
        {
            Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        /// <summary>
        /// The data of a succeeded result (the whole result when it carries none).
        /// </summary>
        public static async Task<JsonElement> Data(Task<HttpResponseMessage> request)
        {
            var json = await Json(await request);
            Assert.True(json.GetProperty("succeeded").GetBoolean(), json.ToString());
            return json.TryGetProperty("data", out var data) ? data : json;
        }

        /// <summary>
        /// The first message of a failed result.
        /// </summary>
        public static async Task<string> Failure(Task<HttpResponseMessage> request)
        {
            var json = await Json(await request);
            Assert.False(json.GetProperty("succeeded").GetBoolean(), json.ToString());
            return json.GetProperty("messages")[0].GetString();
        }

        /// <summary>
        /// What a stand-in server received, waiting up to ten seconds for an entry that matches.
        /// </summary>
        public async Task<List<JsonElement>> Received(string service, Func<JsonElement, bool> match)
        {
            for (var i = 0; i < 100; i++)
            {
                var entries = (await Json(await Servers.GetAsync("received/" + service))).EnumerateArray().Where(match).ToList();
                if (entries.Count > 0) return entries;
                await Task.Delay(100);
            }
            return new List<JsonElement>();
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
