/*
 * Elsa workflow activity that emails the User input a link to confirm their account. On execution
 * it builds mail replacement parameters holding the user's full name and a link to the
 * confirm-email endpoint. The link carries the user id and a Base64Url-encoded confirmation token.
 * It then queues an HTML-template mail as a Hangfire background job and ends with Done. If the
 * parameters cannot be built, it ends with the False outcome instead.
 */
using Application.Interfaces.Services;
using Application.Requests.Mail;
using Elsa.ActivityResults;
using Elsa.Attributes;
using Elsa.Expressions;
using Elsa.Services;
using Elsa.Services.Models;
using Hangfire;
using Infrastructure.Models.Identity;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using System;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using Workflows.Activities;

namespace Workflows.Activities.Communication
{
    [Activity(
        Category = "Authorisation",
    DisplayName = "Send email confirmation",
        Description = "Description",
        Outcomes = new[] { OutcomeNames.Done, OutcomeNames.False })]
    public class RegistrationConfirmationActivity : BaseActivity
    {
        private readonly IStringLocalizer<RegistrationConfirmationActivity> _localizer;
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly IMailService _mailService;
        private readonly IConfiguration _configuration;
        public RegistrationConfirmationActivity(UserManager<ApplicationUser> userManager, IStringLocalizer<RegistrationConfirmationActivity> localizer, IMailService mailService, IConfiguration configuration)
        {
            _userManager = userManager;
            _localizer = localizer;
            _mailService = mailService;
            _configuration = configuration;
        }


        // Evaluated as a JavaScript expression when the workflow runs. If it yields null,
        // dereferencing it in the helper throws inside its try block, and the activity ends with
        // False.
        [ActivityInput(
            Label = "User",
            Hint = "The user to confirm",
            SupportedSyntaxes = new[] { JavaScriptExpression.SyntaxName })]
        public ApplicationUser User { get; set; }

        protected override async ValueTask<IActivityExecutionResult> OnExecuteAsync(ActivityExecutionContext context)
        {
            // The link is made on the hosted address from settings.
            var parameters = await GetVerificationEmailParameters(User, _configuration["HostedAddressUrl"]);
            // No mail request is built on this path, so User.Email is never read for a user whose
            // link failed.
            if (parameters == null) return Outcome(OutcomeNames.False);
            var mailRequest = new MailRequest()
            {
                From = "info@mailer.example",
                To = User.Email,
                Subject = _localizer["Confirm Registration"],
                Parameters = parameters,

            };
            // The template path and the mail request are captured when the job is queued, and the
            // send runs later on a Hangfire worker. A failed send therefore does not change the
            // Done outcome returned below.
            BackgroundJob.Enqueue(() => _mailService.SendHtmlFile("//Files//Templates//Email//ConfirmAccount.html", mailRequest));

            return Done();
        }

        // Any exception while building the link returns null, and then no mail is queued.
        private async Task<MailReplaceParameters> GetVerificationEmailParameters(ApplicationUser user, string origin)
        {
            try
            {

                var parameters = new MailReplaceParameters(_configuration)
                {
                    user_full_name = user.FirstName + " " + user.LastName,
                    link_text = "Confirm Account",

                };


                var code = await _userManager.GenerateEmailConfirmationTokenAsync(user);
                // Identity tokens can contain '+', '/' and '=' characters. Base64Url encoding
                // makes them survive in a query string, and the confirm-email endpoint has to
                // reverse the encoding to get the raw token back.
                code = WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(code));
                var route = "api/identity/user/confirm-email/";
                // The origin and route are joined with a slash. A null origin leaves only the
                // relative path "/api/...", and the Uri constructor throws on that, which the
                // catch turns into null.
                Uri verificationUri = new(origin + "/" + route);
                var fullUri = QueryHelpers.AddQueryString(verificationUri.ToString(), "userId", user.Id);
                // The resulting link has the form base?userId=<id>&code=<token>. AddQueryString
                // URL-escapes each value it appends.
                parameters.link = QueryHelpers.AddQueryString(fullUri, "code", code);



                return parameters;
            }
            catch (Exception)
            {


                return null;
            }

        }
    }




}
