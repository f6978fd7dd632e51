/*
 * Sends SMS alerts to host group owners and a VIP entry event when a player's card is used at an
 * access point. It renders the HostGroupMessage Handlebars template with the player's name,
 * account number and access point name. It then loads the access point whose code matches the
 * access log, plus the host groups linked to it. When that access point has NotifyHosts set, it
 * queues an SMS to each owner of each linked group whose customers include the player's account
 * number, and it queues one VIP message. The jobs run later through Hangfire, and the activity
 * ends on Done in every case where it completes.
 */
using Application.Interfaces.Repositories;
using Application.Interfaces.Services.Identity;
using Application.Interfaces.Services.SMS;
using Application.Responses.Provider;
using Domain.Entities.AccessPoint;
using Domain.Entities.HostGroup;
using Elsa;
using Elsa.ActivityResults;
using Elsa.Attributes;
using Elsa.Services;
using Elsa.Services.Models;
using HandlebarsDotNet;
using Hangfire;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using System;
using System.Linq;
using System.Threading.Tasks;
using Workflows.Activities;

namespace Workflows.Activities.Communication
{
    [Activity(
          Category = "Notification",
          DisplayName = "Send VIP Communication",
          Description = "Send VIP Communication to owner of presence of customer",
          Outcomes = new[] { "Done" }
        )]
    public class SendVIPCommunicationActivity : BaseActivity
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly ICustomSMS _smsHelper;
        private readonly IUserService _userService;
        private readonly IConfiguration _configuration;

        public SendVIPCommunicationActivity(IUnitOfWork<int> unitOfWork, ICustomSMS smsHelper, IConfiguration configuration, IUserService userService)
        {
            _unitOfWork = unitOfWork;
            _smsHelper = smsHelper;
            _configuration = configuration;
            _userService = userService;
        }

        [ActivityInput(Label = "Account", Hint = "Account", SupportedSyntaxes = new[] { "JavaScript" })]
        public ProviderAccountResponse Account { get; set; }

        [ActivityInput(Label = "Access Log", Hint = "Access Log Input", SupportedSyntaxes = new[] { "JavaScript" })]
        public Domain.Entities.AccessPoint.AccessLog AccessLog { get; set; }

        protected override async ValueTask<IActivityExecutionResult> OnExecuteAsync(ActivityExecutionContext context)
        {
            var currentMacro = _configuration["MessageTemplates:HostGroupMessage"];
            // The CardNumber workflow variable must already be set by an earlier activity, because
            // it is converted to text without a check.
            var cardNo = context.WorkflowInstance.Variables.Get("CardNumber").ToString();

            // FirstAsync throws if no access point has the logged code. GroupAccess is included
            // because the host group ids are taken from it.
            var accessPoint = await _unitOfWork.Repository<Domain.Entities.AccessPoint.AccessPoint>().Entities
                .Where(x => x.Code == AccessLog.AccessPointCode)
                .Include(i => i.GroupAccess)
                .Include(i => i.CardTierAccess)
                .FirstAsync();

            // All users are loaded in one call, so each owner lookup below is an in-memory search
            // instead of a query per owner.
            var allUsers = await _userService.GetAllAsync();


            // For example, GroupAccess rows for groups 3 and 7 give [3, 7], and only those host
            // groups are loaded with their owners and customers.
            var hostIds = accessPoint.GroupAccess.Select(x => x.HostGroupId).ToList();


            var boomGroups = await _unitOfWork.Repository<Domain.Entities.HostGroup.HostGroup>().Entities
                .Where(x => hostIds.Contains(x.Id))
                .Include(i => i.Owners)
                .Include(i => i.Customers)
                .ToListAsync();

            var template = Handlebars.Compile(currentMacro);
            var data = new
            {
                FirstName = Account.Player.FirstName,
                LastName = Account.Player.LastName,
                AccountNumber = Account.Player.AcctNo,
                BoomName = accessPoint.Name
            };

            // The message is rendered once and the same text goes to every owner.
            var content = template(data);


            if (accessPoint.NotifyHosts)
            {
                foreach (var item in boomGroups)
                {
                    // Matching is by account number. If group 3 lists customers A100 and B200 and
                    // the player is A100, every owner of group 3 is messaged, while groups without
                    // A100 are skipped.
                    if (item.Customers.Select(x => x.AccountNumber).Contains(Account.Player.AcctNo))
                    {
                        foreach (var owner in item.Owners)
                        {
                            var user = allUsers.Data.Where(x => x.Id == owner.UserId)
                                .FirstOrDefault();
                            // Owners whose user id has no matching user record get no message.
                            if (user == null) continue;

                            // Hangfire stores the call and its arguments and runs them later, so
                            // this activity never waits for SMS delivery or sees its failures.
                            BackgroundJob.Enqueue(() => _smsHelper.SendSingleMessageToSingleRecipient(new SMS_Request_Template
                            {
                                RecipientName = String.Format("{0} {1}", user.FirstName, user.LastName),
                                RecipientNumber = user.PhoneNumber,
                                Content = content
                            }));
                        }
                    }

                }

                // The VIP event is queued once per execution whenever NotifyHosts is set, even if
                // no host group matched the player.
                var vipRequest = new VIP_Request_Template(_configuration);

                vipRequest.EmailAddress = Account.Player.EmailAddress;
                vipRequest.BoomId = accessPoint.Id;
                vipRequest.BoomName = accessPoint.Name;
                vipRequest.EntryDT = DateTime.Now;
                vipRequest.Title = Account.Player.Title;
                vipRequest.FirstName = Account.Player.FirstName;
                vipRequest.Surname = Account.Player.LastName;
                vipRequest.ClubLevel = Account.Player.CardTier;
                vipRequest.AccountNumber = Account.Player.AcctNo;
                vipRequest.CardNo = cardNo;

                BackgroundJob.Enqueue(() => _smsHelper.SendVIPMessage(new
                {
                    name = "boom_event",
                    data = vipRequest
                }));
            }


            return Done();
        }
    }
}
