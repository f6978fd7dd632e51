/*
 * Creates an identity user account from the workflow's input and routes the workflow by the
 * result. The activity reads a RegisterRequest from the execution context and copies its fields
 * onto a new ApplicationUser. It asks UserManager to create that user with the supplied password.
 * On success it reloads the stored user by email into Output and ends on "Done"; any failed
 * creation or thrown exception ends on "False".
 */
using Application.Requests.Identity;
using Elsa.ActivityResults;
using Elsa.Attributes;
using Elsa.Expressions;
using Elsa.Services;
using Elsa.Services.Models;
using System;
using System.Threading.Tasks;
using Workflows.Activities;
using Application.Interfaces.Services;
using Microsoft.AspNetCore.Identity;
using Application.Interfaces.Services.Identity;
using Infrastructure.Models.Identity;

namespace Workflows.Activities.Authorization
{
    [Activity(
          Category = "Authorisation",
          DisplayName = "Register new user",
          Description = "Description",
          Outcomes = new[] { "Done", "False" }
        )]
    public class RegistrationActivity : BaseActivity
    {
        private IUserService _userService;

        private readonly UserManager<ApplicationUser> _userManager;
        public RegistrationActivity(IUserService userService, UserManager<ApplicationUser> userManager)
        {
            _userService = userService;
            _userManager = userManager;
        }
        [ActivityOutput(Hint = "The registered user")]
        public ApplicationUser Output { get; set; }
        protected override async ValueTask<IActivityExecutionResult> OnExecuteAsync(ActivityExecutionContext context)
        {
            try
            {
                // The preceding activity must supply a RegisterRequest; if none arrives, reading
                // its properties below throws and the catch turns that into "False".
                var request = context.GetInput<RegisterRequest>();

                var user = new ApplicationUser
                {
                    Email = request.Email,
                    FirstName = request.FirstName,
                    LastName = request.LastName,
                    UserName = request.UserName,
                    PhoneNumber = request.PhoneNumber,
                    IsActive = request.ActivateUser,
                    EmailConfirmed = request.AutoConfirmEmail
                };

                // Password or user validation failures come back as an unsuccessful IdentityResult
                // rather than an exception, so they are checked here explicitly.
                var created = await _userManager.CreateAsync(user, request.Password);
                if (!created.Succeeded) return Outcome("False");
                // The user is read back from the store by email, so Output reflects the saved
                // record that later activities consume.
                Output = await _userManager.FindByEmailAsync(request.Email);


                return Outcome("Done");
            }
            catch (Exception ex)
            {


                // Every exception in the block leads to the same "False" outcome as a failed
                // creation, giving the workflow a single failure branch.
                return Outcome("False");
            }
        }
    }
}
