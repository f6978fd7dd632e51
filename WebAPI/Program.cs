/*
 * Builds and starts the web API host. It registers SQLite-backed data access with Identity, JWT
 * bearer authentication, one authorization policy per permission, in-memory Hangfire, a named HTTP
 * client, the service classes found in the shared services assembly and the Elsa engine. Once
 * built, it creates the database if absent and seeds an Administrator role and a first
 * administrator user before mapping controllers and running. A single permissions list feeds both
 * the policies and the role's claims, so both use the same permission set.
 */
using Application.Interfaces.Common;
using Application.Interfaces.Repositories;
using Application.Interfaces.Services;
using Application.Responses.Identity;
using Elsa;
using Hangfire;
using Infrastructure.Contexts;
using Infrastructure.Helpers;
using Infrastructure.Models.Identity;
using Infrastructure.Repositories;
using Infrastructure.Services.Identity;
using Infrastructure.Shared.Services;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text;
using Workflows.Activities;
using Workflows.Providers.TypeDefinitionProviders;

var builder = WebApplication.CreateBuilder(args);
var services = builder.Services;
var configuration = builder.Configuration;

services.AddHttpContextAccessor();
services.AddScoped<ICurrentUserService, CurrentUserService>();
services.AddTransient<IDateTimeService, SystemDateTimeService>();
services.AddDbContext<BackendContext>(options => options.UseSqlite(configuration.GetConnectionString("DefaultConnection")));
services.AddScoped(typeof(IUnitOfWork<>), typeof(UnitOfWork<>));
services.AddMediatR(cfg => cfg.RegisterServicesFromAssembly(typeof(IService).Assembly));
services.AddAutoMapper(cfg => { }, typeof(IService).Assembly);
services.AddLocalization();

services.AddIdentityCore<ApplicationUser>()
    .AddRoles<IdentityRole>()
    .AddEntityFrameworkStores<BackendContext>()
    .AddDefaultTokenProviders();
// Only the signature, checked with the symmetric key from JWTSettings:Key, and the lifetime are
// validated; issuer and audience are not, and zero clock skew removes the default five-minute
// grace, so a token fails the moment it expires.
services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
    options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidateIssuerSigningKey = true,
        IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(configuration["JWTSettings:Key"])),
        ValidateIssuer = false,
        ValidateAudience = false,
        ClockSkew = TimeSpan.Zero
    });
var permissions = new List<RoleClaimResponse>();
permissions.GetAllPermissions();
services.AddAuthorization(options =>
{
    foreach (var permission in permissions)
    {
        // A policy named after a permission value passes only for a user holding a permission-type
        // claim with exactly that value.
        options.AddPolicy(permission.Value, policy => policy.RequireClaim(ClaimsHelper.PermissionClaimType, permission.Value));
    }
});

services.AddHangfire(config => config.UseInMemoryStorage());
services.AddHangfireServer();
services.AddHttpClient("Incenti5", client => client.BaseAddress = new Uri(configuration["Incenti5API"]));

// Each concrete IService class in the assembly of SendGridMailService is registered as transient
// under every other interface it has, inherited ones included; a class with no interface but
// IService gets no registration.
foreach (var type in typeof(SendGridMailService).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(IService).IsAssignableFrom(t)))
{
    foreach (var contract in type.GetInterfaces().Where(i => i != typeof(IService)))
    {
        services.AddTransient(contract, type);
    }
}

services.AddElsa(options => options
    .AddActivitiesFrom(typeof(BaseActivity).Assembly)
    .AddTypeDefinitionProvider<CustomTypeDefinitionProvider>()
    .WorkflowsPath = configuration["Elsa:WorkflowsPath"]);
services.AddControllers().AddNewtonsoftJson();

var app = builder.Build();

// The scope is needed because the context and the Identity managers are scoped; EnsureCreated
// builds the schema only for a missing database and never alters an existing one.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<BackendContext>().Database.EnsureCreated();
    await SeedAdministratorAsync(scope.ServiceProvider);
}

app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

// The first administrator, from settings, in a role that holds every permission.
async System.Threading.Tasks.Task SeedAdministratorAsync(IServiceProvider provider)
{
    // Seeding is repeatable: the role is made only if absent, only missing permission claims are
    // added, and the user is made only if no account has the configured email.
    var roleManager = provider.GetRequiredService<RoleManager<IdentityRole>>();
    var userManager = provider.GetRequiredService<UserManager<ApplicationUser>>();
    var role = await roleManager.FindByNameAsync("Administrator");
    if (role == null)
    {
        role = new IdentityRole("Administrator");
        await roleManager.CreateAsync(role);
    }
    var held = (await roleManager.GetClaimsAsync(role)).Select(x => x.Value).ToList();
    foreach (var permission in permissions.Where(x => !held.Contains(x.Value)))
    {
        await roleManager.AddClaimAsync(role, new Claim(ClaimsHelper.PermissionClaimType, permission.Value));
    }

    var settings = configuration.GetSection("Administrator");
    if (await userManager.FindByEmailAsync(settings["Email"]) != null) return;
    var user = new ApplicationUser { UserName = settings["Email"], Email = settings["Email"], FirstName = settings["FirstName"], LastName = settings["LastName"], IsActive = true, EmailConfirmed = true };
    var result = await userManager.CreateAsync(user, settings["Password"]);
    // A rejected user, such as one whose password fails the Identity rules, throws here and stops
    // startup.
    if (!result.Succeeded) throw new InvalidOperationException(string.Join(" ", result.Errors.Select(x => x.Description)));
    await userManager.AddToRoleAsync(user, role.Name);
}
