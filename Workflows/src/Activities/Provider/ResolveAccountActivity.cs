/*
 * Elsa activity that resolves a player account from a card number through an external HTTP service
 * and builds an access-log record. The card number comes from the activity input and is saved in
 * the workflow variable CardNumber. It posts the number as JSON to OutletAccessByCard and
 * deserializes the reply. From that reply it fills an AccessLog with the tier, name, account
 * number, result text and whether access was granted. Any reply with a success status ends in
 * Resolved, even when the lookup itself reports failure. A null card number or a failed HTTP
 * status ends in Failed.
 */
using Application.Responses.Provider;
using Domain.Entities.AccessPoint;
using Elsa.ActivityResults;
using Elsa.Attributes;
using Elsa.Services.Models;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Workflows.Activities;

namespace Workflows.Activities.Provider
{
    [Activity
    (
        Category = "Provider",
        DisplayName = "Resolve Account By Card",
        Description = "Resolve Account By Card",
        Outcomes = new[] { "Resolved", "Failed" }
    )]
    public class ResolveAccountActivity : BaseActivity
    {
        private HttpClient _httpClient;
        public ResolveAccountActivity(IHttpClientFactory _httpClientFactory)
        {
            // The named client's base address decides where the relative path OutletAccessByCard
            // resolves.
            _httpClient = _httpClientFactory.CreateClient("Incenti5");
        }


        // Both outputs are assigned only just before Resolved. On the Failed paths they stay
        // unset, and the access log built there is not exposed.
        [ActivityOutput(Hint = "Account Output")]
        public ProviderAccountResponse AcccountResult { get; set; }
        [ActivityOutput(Hint = "Access Log Output")]
        public AccessLog AccessLogOutput { get; set; }

        protected override async ValueTask<IActivityExecutionResult> OnExecuteAsync(ActivityExecutionContext context)
        {
            var accessLog = new AccessLog();

            var cardNumber = context.GetInput<string>();
            context.WorkflowInstance.Variables.Set("CardNumber", cardNumber);

            // Only null is rejected; an empty string is still posted to the service.
            if (cardNumber == null)
            {
                accessLog.CardNumber = null;
                accessLog.ResultDescription = "Player card not found. Please try again later";
                accessLog.AccessGranted = false;
                context.WorkflowInstance.Variables.Set("Success", false);
                return Outcome("Failed");
            }
            accessLog.CardNumber = cardNumber;

            var response = await _httpClient.PostAsJsonAsync("OutletAccessByCard", cardNumber);

            // Unlike the null-card path, this path does not set the Success variable.
            if (!response.IsSuccessStatusCode)
            {
                accessLog.ResultDescription = response.ReasonPhrase;
                accessLog.AccessGranted = false;
                return Outcome("Failed");
            }

            var providerAccountResponse = JsonConvert.DeserializeObject<ProviderAccountResponse>(await response.Content.ReadAsStringAsync());

            if (!providerAccountResponse.Success)
            {
                accessLog.AccessGranted = false;
                // Only the first error is kept. For example, errors [A, B] give ResultDescription
                // A, and an empty or absent list gives the fixed fallback text.
                if (providerAccountResponse.Errors != null && providerAccountResponse.Errors.Count > 0)
                {
                    accessLog.ResultDescription = providerAccountResponse.Errors.First().ErrorMessage;
                }
                else
                {
                    accessLog.ResultDescription = "Player Response was null";
                }
                accessLog.CardNumber = cardNumber;
                // On a failed lookup Player may be absent, so the player fields are copied only
                // when it exists. The success branch below reads Player without this guard.
                if (providerAccountResponse.Player != null)
                {
                    accessLog.CardTier = providerAccountResponse.Player.CardTier;
                    accessLog.CustomerFullName = providerAccountResponse.Player.FirstName + " " + providerAccountResponse.Player.LastName;
                    accessLog.AccountNumber = providerAccountResponse.Player.AcctNo;

                }



            }
            else
            {

                accessLog.CardNumber = cardNumber;
                accessLog.CardTier = providerAccountResponse.Player.CardTier;
                accessLog.CustomerFullName = providerAccountResponse.Player.FirstName + " " + providerAccountResponse.Player.LastName;
                accessLog.AccountNumber = providerAccountResponse.Player.AcctNo;
                accessLog.ResultDescription = "Access Granted";
                accessLog.AccessGranted = true;


            }
            // Failed lookups also reach this point. Downstream steps must check
            // AccessLogOutput.AccessGranted, not the outcome, to tell granted from refused.
            AcccountResult = providerAccountResponse;
            AccessLogOutput = accessLog;
            return Outcome("Resolved");
        }
    }
}
