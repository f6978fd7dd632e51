/*
 * Elsa activity that sends SMS alerts when the player on the Account input is banned or
 * self-banned. It reads a Handlebars template from configuration and finds the access point named
 * by the AccessLog input. It also loads every user and every notification entry. For a banned
 * player it renders the template once with the player's names, account number and access point
 * name. It then queues one SMS per notification entry whose user exists and sets the workflow
 * variable Success to false. The outcome is Done in every case.
 */
using Application.Interfaces.Repositories;
using Application.Interfaces.Services;
using Application.Interfaces.Services.Identity;
using Application.Interfaces.Services.SMS;
using Application.Responses.Identity;
using Application.Responses.Provider;
using Domain.Entities.AccessPoint;
using Domain.Entities.Notification;
using Elsa.ActivityResults;
using Elsa.Attributes;
using Elsa.Expressions;
using Elsa.Services.Models;
using HandlebarsDotNet;
using Hangfire;
using Microsoft.Extensions.Configuration;
using System;
using System.Linq;
using System.Threading.Tasks;
using Workflows.Activities;

namespace Workflows.Activities.Communication
{
    [Activity
    (
        Category = "Notification",
        DisplayName = "Send Communication",
        Description = "Send Communication to owner of presence of customer",
        Outcomes = new[] { OutcomeNames.Done }
    )]
    public class SendCommunicationActivity : BaseActivity
    {
        private IUnitOfWork<int> _unitOfWork;
        private ICustomSMS _smsHelper;
        private IUserService _userService;
        private IConfiguration _configuration;

        // Account.Player is read without a null check, so Account must hold a Player when the
        // activity runs.
        [ActivityInput(
            Label = "Account",
            Hint = "Account",
            SupportedSyntaxes = new[] { JavaScriptExpression.SyntaxName })]
        public ProviderAccountResponse Account { get; set; }
        // Only its AccessPointCode is read here, so it must be non-null as well.
        [ActivityInput(
            Label = "Access Log",
            Hint = "Access Log Input",
            SupportedSyntaxes = new[] { JavaScriptExpression.SyntaxName })]
        public AccessLog AccessLog { get; set; }

        public SendCommunicationActivity(IUnitOfWork<int> unitOfWork, ICustomSMS smsHelper, IConfiguration configuration, IUserService userService)
        {
            _unitOfWork = unitOfWork;
            _smsHelper = smsHelper;
            _configuration = configuration;
            _userService = userService;
        }

        protected override async ValueTask<IActivityExecutionResult> OnExecuteAsync(ActivityExecutionContext context)
        {
            var template = _configuration["MessageTemplates:BannedMessage"];




            // Access points, users and notification entries are all fetched before the ban check
            // and filtered in memory, so the loads happen even when nothing is sent.
            var accessPoints = await _unitOfWork.Repository<AccessPoint>().GetAllAsync();
            // Matched by AccessPointCode from the access log; if none matches, City is left empty.
            var accessPoint = accessPoints.Where(x => x.Code == AccessLog.AccessPointCode).FirstOrDefault();

            var users = await _userService.GetAllAsync();

            var managers = await _unitOfWork.Repository<NotificationUsers>().GetAllAsync();


            if (Account.Player.IsBanned || Account.Player.IsSelfBanned)
            {
                string content;

                // The template is compiled on every execution. Placeholders such as
                // {{PatronName}}, {{Surname}} and {{AccountNumber}} are filled from the anonymous
                // object below.
                var templateResult = Handlebars.Compile(template);
                var data = new
                {
                    PatronName = Account.Player.FirstName,
                    Surname = Account.Player.LastName,
                    AccountNumber = Account.Player.AcctNo,
                    City = accessPoint?.Name
                };
                content = templateResult(data);

                foreach (var item in managers)
                {
                    // Matches each notification entry to a user by Id; an entry with no matching
                    // user gets no message.
                    var user = users.Data.Where(x => x.Id == item.UserId).FirstOrDefault();
                    if (user == null) continue;
                    // Every recipient gets the same rendered content. The request object, with the
                    // recipient's name and phone number, is captured when the job is queued, and
                    // the SMS is sent later by Hangfire.
                    BackgroundJob.Enqueue(() => _smsHelper.SendSingleMessageToSingleRecipient(new SMS_Request_Template { RecipientName = $"{user.FirstName} {user.LastName}", RecipientNumber = user.PhoneNumber, Content = content }));

                }
                // Success is only written on the banned path, so for players who are not banned
                // the variable keeps whatever value it already had.
                context.WorkflowInstance.Variables.Set("Success", false);

            }

            return Done();
        }
    }
}
