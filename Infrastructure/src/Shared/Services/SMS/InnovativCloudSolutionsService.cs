/*
 * Sends SMS to a configured HTTP endpoint authenticated by an ApiKey header, and posts VIP
 * messages to a separate configured address using Basic credentials. Each method reads its address
 * and credentials from configuration, serializes the given object to JSON with Newtonsoft and
 * posts it. It expects a JSON array of response messages back and collects them into a list. The
 * multi-recipient method reuses one HttpClient and posts once per recipient. On a failure in
 * sending or parsing, each method logs and returns null, so null, not an empty list, signals an
 * error.
 */
using Application.Interfaces.Common;
using Application.Interfaces.Services.SMS;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Infrastructure.Shared.Services.SMS
{
    public class InnovativCloudSolutionsService : ICustomSMS, IService
    {
        private readonly IConfiguration _configuration;
        private readonly ILogger<InnovativCloudSolutionsService> _logger;
        public InnovativCloudSolutionsService(IConfiguration configuration, ILogger<InnovativCloudSolutionsService> logger)
        {
            this._configuration = configuration;
            this._logger = logger;
        }


        public async Task<List<ResponseMessages>> SendSingleMessageToMultipleRecipients(List<SMS_Request_Template> recipients)
        {

            // Base and endpoint are concatenated as they stand, so any separator between them must
            // already be in one of the two configured values.
            var address = _configuration["BoomSMSAPI"] + _configuration["BoomSMSEndpoint"];

            var api_key = _configuration["BoomSMSApiKey"];

            List<ResponseMessages> sms_responses = new List<ResponseMessages>();

            try
            {

                // A null or empty list throws straight into the catch, which gives a logged null
                // result.
                if (recipients == null || recipients.Count == 0) throw new ArgumentNullException("recipient list is empty");


                // One client serves every recipient in the loop, and its default headers are reset
                // on each pass.
                using (var client = new HttpClient())
                {
                    foreach (var recipient in recipients)
                    {
                        client.DefaultRequestHeaders.Accept.Clear();
                        // Removing the header before adding it keeps exactly one ApiKey value; Add
                        // on an existing header appends another value instead of replacing it.
                        client.DefaultRequestHeaders.Remove("ApiKey");
                        client.DefaultRequestHeaders.Add("ApiKey", api_key.ToString());
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                        var json = JsonConvert.SerializeObject(recipient);

                        // Each recipient is a separate POST with its own serialized template, and
                        // results are appended in list order.
                        HttpResponseMessage response = await client.PostAsync(address, new StringContent(json, Encoding.UTF8, "application/json"));

                        // A failing status for any recipient ends the loop. Later recipients are
                        // not sent, and the responses gathered so far are dropped when the catch
                        // returns null.
                        response.EnsureSuccessStatusCode();
                        var response_string = await response.Content.ReadAsStringAsync();

                        // The reply must be a JSON array. A null deserialization result makes
                        // AddRange throw, which also lands in the catch.
                        sms_responses.AddRange(JsonConvert.DeserializeObject<List<ResponseMessages>>(response_string));
                        Log.Information("SMS Sent Successfully");
                    }
                }
                return sms_responses;

            }
            catch (Exception ex)
            {

                // Failures are written both to the static Serilog logger and to the injected
                // ILogger.
                Log.Error("Failed to send SMS notification: " + ex.Message, ex);

                _logger.LogError(ex, "Failed to send message to multiple recipients");
                return null;
            }
        }

        public async Task<List<ResponseMessages>> SendSingleMessageToSingleRecipient(SMS_Request_Template recipient)
        {
            var address = _configuration["BoomSMSAPI"] + _configuration["BoomSMSEndpoint"];

            var api_key = _configuration["BoomSMSApiKey"];


            List<ResponseMessages> sms_responses = new List<ResponseMessages>();

            try
            {
                using (var client = new HttpClient())
                {

                    client.DefaultRequestHeaders.Accept.Clear();

                    // The client here is fresh, so the key is added once without validation and no
                    // removal is needed.
                    client.DefaultRequestHeaders.TryAddWithoutValidation("ApiKey", api_key.ToString());

                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                    var json = JsonConvert.SerializeObject(recipient);


                    // The body is the JSON text of the template but carries a form-urlencoded
                    // content type; the reply is still parsed as a JSON array.
                    HttpResponseMessage response = await client.PostAsync(address, new StringContent(json, Encoding.UTF8, "application/x-www-form-urlencoded"));

                    response.EnsureSuccessStatusCode();

                    var response_string = await response.Content.ReadAsStringAsync();

                    sms_responses.AddRange(JsonConvert.DeserializeObject<List<ResponseMessages>>(response_string));
                }

                return sms_responses;

            }
            catch (Exception ex)
            {

                _logger.LogError(ex, "Failed to send message to multiple recipients");
                return null;
            }
        }

        public async Task<List<ResponseMessages>> SendVIPMessage(VIP_Request_Template recipient)
        {
            // VIP messages go to their own configured address and authenticate with Basic
            // credentials instead of the ApiKey header.
            var address = _configuration["CIO"];

            var username = _configuration["CIOAuthUsername"];
            var password = _configuration["CIOAuthPassword"];


            List<ResponseMessages> sms_responses = new List<ResponseMessages>();

            try
            {
                using (var client = new HttpClient())
                {

                    client.DefaultRequestHeaders.Accept.Clear();

                    // Basic authentication: "username:password" in Base64 after "Basic ".
                    client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password)));

                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                    var json = JsonConvert.SerializeObject(recipient);



                    HttpResponseMessage response = await client.PostAsync(address, new StringContent(json, Encoding.UTF8, "application/x-www-form-urlencoded"));

                    response.EnsureSuccessStatusCode();

                    var response_string = await response.Content.ReadAsStringAsync();

                    // The reply is parsed the same way as for the SMS methods: a JSON array of
                    // responses, appended to the list returned below.
                    sms_responses.AddRange(JsonConvert.DeserializeObject<List<ResponseMessages>>(response_string));
                }

                return sms_responses;

            }
            catch (Exception ex)
            {

                _logger.LogError(ex, "Failed to send message to multiple recipients");
                return null;
            }
        }
        /// <summary>
        /// This overload takes any object as the payload and otherwise follows the typed overload
        /// step for step; whatever Newtonsoft produces for that object becomes the body.
        /// </summary>
        public async Task<List<ResponseMessages>> SendVIPMessage(object recipient)
        {
            var address = _configuration["CIO"];

            var username = _configuration["CIOAuthUsername"];
            var password = _configuration["CIOAuthPassword"];

            List<ResponseMessages> sms_responses = new List<ResponseMessages>();

            try
            {
                using (var client = new HttpClient())
                {

                    client.DefaultRequestHeaders.Accept.Clear();

                    client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password)));

                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                    var json = JsonConvert.SerializeObject(recipient);



                    HttpResponseMessage response = await client.PostAsync(address, new StringContent(json, Encoding.UTF8, "application/x-www-form-urlencoded"));

                    response.EnsureSuccessStatusCode();

                    var response_string = await response.Content.ReadAsStringAsync();

                    sms_responses.AddRange(JsonConvert.DeserializeObject<List<ResponseMessages>>(response_string));
                }

                return sms_responses;

            }
            catch (Exception ex)
            {

                _logger.LogError(ex, "Failed to send message to multiple recipients");
                return null;
            }
        }
    }
}
