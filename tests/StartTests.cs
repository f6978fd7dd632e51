/*
 * Checks program endpoints and queries against the shared database: the connection check and the
 * heartbeat map that ConnectionStatusWorker keeps per access point code, the access-log report
 * over HTTP after seeding rows through the unit of work, and the notification history query sent
 * through MediatR. Seeded data uses its own codes and tags so that rows left by other tests do not
 * match the filters.
 */
using System.Net.Http.Json;
using Application.Features.Notification.Queries;
using Application.Interfaces.Repositories;
using Domain.Entities.AccessPoint;
using Domain.Entities.Notification;
using Domain.Enums;
using Infrastructure.Models.Identity;
using Infrastructure.Workers.BackgroundWorkers;
using MediatR;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests
{
    [Collection("Program")]
    public class StartTests
    {
        private readonly ProgramFixture _program;

        public StartTests(ProgramFixture program)
        {
            _program = program;
        }

        [Fact]
        public async Task TestConnection_answers_true_and_records_each_access_point()
        {
            var client = _program.CreateClient();
            Assert.True((await ProgramFixture.Json(await client.GetAsync("api/TestConnection"))).GetProperty("data").GetBoolean());

            await ProgramFixture.Json(await client.GetAsync("api/TestConnection/HEARTBEAT1"));
            // The value stored for HEARTBEAT1 after the first call is kept, and the 20 ms delay
            // ensures that the second call records a strictly greater one.
            var first = ConnectionStatusWorker.APConnections["HEARTBEAT1"];
            await Task.Delay(20);
            await ProgramFixture.Json(await client.GetAsync("api/TestConnection/HEARTBEAT1"));
            Assert.True(ConnectionStatusWorker.APConnections["HEARTBEAT1"] > first);
        }

        [Fact]
        public async Task AccessLogReport_returns_the_range_newest_first_and_filters_by_account()
        {
            // A fixed date far in the past keeps rows written by other tests out of the report
            // ranges.
            var day = new DateTime(2001, 3, 4, 12, 0, 0);
            using (var scope = _program.Scope())
            {
                var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork<int>>();
                // Hours 0, 1 and 2 fall inside the first range, from day to day plus two hours.
                // Hour 30 lies outside it but inside the two-day range used later.
                foreach (var (account, hours) in new[] { ("R-1", 0), ("R-2", 1), ("R-1", 2), ("R-1", 30) })
                {
                    await unitOfWork.Repository<AccessLog>().AddAsync(new AccessLog { AccountNumber = account, CardNumber = "C" + account, AccessPointCode = "REPORT", TxDateTime = day.AddHours(hours) });
                }
                await unitOfWork.Commit(CancellationToken.None);
            }
            var client = _program.CreateClient();

            var all = (await ProgramFixture.Json(await client.PostAsJsonAsync("api/v1/AccessLogReport", new { StartDateTime = day, EndDateTime = day.AddHours(2) }))).GetProperty("data").EnumerateArray().ToList();
            // Newest first gives hour 2 (R-1), hour 1 (R-2), then hour 0 (R-1). The hour 2 row is
            // included, so the end bound is inclusive, and the hour 30 row is excluded.
            Assert.Equal(new[] { "R-1", "R-2", "R-1" }, all.Select(x => x.GetProperty("accountNumber").GetString()));
            Assert.Equal(day.AddHours(2), all[0].GetProperty("txDateTime").GetDateTime());

            // The two-day range covers all four rows, but the account filter leaves only R-2's
            // single row, whose card is CR-2.
            var one = (await ProgramFixture.Json(await client.PostAsJsonAsync("api/v1/AccessLogReport", new { StartDateTime = day, EndDateTime = day.AddDays(2), AccountNumber = "R-2" }))).GetProperty("data");
            Assert.Equal("CR-2", Assert.Single(one.EnumerateArray()).GetProperty("cardNumber").GetString());
        }

        [Fact]
        public async Task NotificationHistory_filters_and_names_creator_and_recipient()
        {
            string creator, recipient;
            using (var scope = _program.Scope())
            {
                var users = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
                var sender = new ApplicationUser { UserName = "history-sender", Email = "history-sender@backend.example" };
                var receiver = new ApplicationUser { UserName = "history-receiver", Email = "history-receiver@backend.example" };
                // The users are created without a password; only their ids and user names matter
                // here.
                await users.CreateAsync(sender);
                await users.CreateAsync(receiver);
                (creator, recipient) = (sender.Id, receiver.Id);
            }
            // Taking the start one second early keeps the rows added next inside the window even
            // with clock granularity.
            var start = DateTime.UtcNow.AddSeconds(-1);
            // A scope for the sender's id sets the NameIdentifier claim, and the test expects the
            // notifications' creator name to come from it.
            using (var scope = _program.Scope(creator))
            {
                var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork<int>>();
                await unitOfWork.Repository<Notification>().AddAsync(new Notification { Title = "Gate", Tag = "history-gate-open", NotificationType = NotificationType.SMS, UserId = recipient });
                await unitOfWork.Repository<Notification>().AddAsync(new Notification { Title = "Mail", Tag = "history-mail", NotificationType = NotificationType.Email, UserId = recipient });
                await unitOfWork.Commit(CancellationToken.None);
            }

            // Each query runs in a fresh scope without a user.
            async Task<List<GetAllNotificationQueryResponse>> Query(GetAllNotificationsQuery query)
            {
                using var scope = _program.Scope();
                return (await scope.ServiceProvider.GetRequiredService<IMediator>().Send(query)).Data;
            }

            // The tag "gate-open" matches the stored "history-gate-open", so the tag filter is a
            // partial match.
            var byTag = Assert.Single(await Query(new GetAllNotificationsQuery { Tag = "gate-open" }));
            Assert.Equal(("Gate", "history-sender", "history-receiver"), (byTag.Title, byTag.CreatedByUsername, byTag.SentToUsername));
            Assert.Equal(NotificationType.SMS, byTag.NotificationType);

            Assert.Equal(2, (await Query(new GetAllNotificationsQuery { Tag = "history", StartDateTime = start, EndDateTime = DateTime.UtcNow.AddSeconds(1) })).Count);
            // A window one to two days before the rows were added must return nothing, even though
            // both tags match.
            Assert.Empty(await Query(new GetAllNotificationsQuery { Tag = "history", StartDateTime = start.AddDays(-2), EndDateTime = start.AddDays(-1) }));
            // Filtering by type leaves only the email notification.
            Assert.Equal("Mail", Assert.Single(await Query(new GetAllNotificationsQuery { Tag = "history", NotificationTypes = new() { NotificationType.Email } })).Title);
        }
    }
}
