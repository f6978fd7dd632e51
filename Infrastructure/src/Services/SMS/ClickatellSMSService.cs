/*
 * Sends SMS messages and reads the account balance through an HTTP gateway. The base address,
 * authorization key and default country code come from configuration. Each call builds its own
 * HttpClient, sends the raw key as the Authorization header, exchanges JSON and deserializes the
 * reply into a response model. Ten-character numbers that start with 0 are rewritten into
 * international form before sending. Every method logs any exception from its request work and
 * returns null, so callers must treat null as failure.
 */
using Application.Interfaces.Common;
using Application.Interfaces.SMS;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Infrastructure.Services.SMS
{
    public class ClickatellSMSService : ISMS, IService
    {
        private readonly IConfiguration _configuration;
        private readonly ILogger<ClickatellSMSService> _logger;
        public ClickatellSMSService(IConfiguration configuration, ILogger<ClickatellSMSService> logger)
        {
            this._configuration = configuration;
            this._logger = logger;
        }

        public async Task<AccountBalance> GetAccountBalance()
        {
            // The path is appended directly to the configured base with no separator handling, so
            // the base value decides whether the joined address is well formed.
            var api = _configuration["ClickATellAPI"] + "/balance";

            var key = _configuration["ClickATellAPI_KEY"];
            try
            {
                using var client = new HttpClient();

                client.DefaultRequestHeaders.Accept.Clear();

                // The key goes out exactly as configured, with no scheme prefix;
                // TryAddWithoutValidation lets a value that is not a scheme/credential pair
                // through. A missing key makes key.ToString() throw, which the catch turns into a
                // logged null.
                client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", key.ToString());

                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));


                HttpResponseMessage response = await client.GetAsync(api);

                // A non-success status throws here, so error bodies are never deserialized; the
                // catch logs and returns null instead.
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<AccountBalance>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to send get account balance");
                return null;
            }
        }

        public async Task<MessageResponseHeader> SendSingleMessage(string to, Messages_Request message)
        {

            var api = _configuration["ClickATellAPI"] + "/message";

            var key = _configuration["ClickATellAPI_KEY"];

            var country_code = _configuration["ClickATell_DEFAULT_COUNTRY_CODE"];
            try
            {

                string formattedNumber = "";

                // Only ten-character numbers with a leading 0 are rewritten. For example,
                // "0821234567" becomes "821234567" and, with a configured code of "27",
                // "27821234567". Every other input, including numbers already in international
                // form, is sent unchanged. A null number throws on .Length and ends in the catch.
                if (to.Length == 10)
                {
                    if (to[0] == '0')
                    {
                        formattedNumber = to.Substring(1, 9);
                        formattedNumber = formattedNumber.Insert(0, country_code);
                    }
                    else
                    {
                        formattedNumber = to;
                    }
                }
                else
                {
                    formattedNumber = to;
                }




                MessageRequestHeader request = new MessageRequestHeader();
                request.messages = new List<Messages_Request>();
                // The caller's message object is changed in place: its to field is overwritten
                // with the formatted number, and that same instance goes into the request list.
                message.to = formattedNumber;

                request.messages.Add(message);
                using var client = new HttpClient();

                client.DefaultRequestHeaders.Accept.Clear();

                client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", key.ToString());

                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // Even a single send is wrapped in a messages list, so it has the same JSON shape
                // as the multi-recipient call.
                var json = JsonConvert.SerializeObject(request);


                HttpResponseMessage response = await client.PostAsync(api, new StringContent(json, Encoding.UTF8, "application/json"));

                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<MessageResponseHeader>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to send message");
                return null;
            }
        }

        public async Task<MessageResponseHeader> SendSingleMessageToMultipleRecipients(List<string> recipientNumbers, Messages_Request message)
        {

            var api = _configuration["ClickATellAPI"] + "/message";

            var key = _configuration["ClickATellAPI_KEY"];

            var country_code = _configuration["ClickATell_DEFAULT_COUNTRY_CODE"];
            try
            {

                // A null or empty list throws straight into the catch below, so the method logs
                // and returns null rather than passing the exception on.
                if (recipientNumbers == null || recipientNumbers.Count == 0) throw new ArgumentNullException("recipientNumbers list is empty");


                MessageRequestHeader request = new MessageRequestHeader();
                request.messages = new List<Messages_Request>();

                foreach (string to in recipientNumbers)
                {
                    string formattedNumber = "";

                    // This applies the same ten-character, leading-zero rule as SendSingleMessage,
                    // once per recipient.
                    if (to.Length == 10)
                    {
                        if (to[0] == '0')
                        {
                            formattedNumber = to.Substring(1, 9);
                            formattedNumber = formattedNumber.Insert(0, country_code);
                        }
                        else
                        {
                            formattedNumber = to;
                        }
                    }
                    else
                    {
                        formattedNumber = to;
                    }

                    // A fresh object per recipient leaves the caller's message untouched. Only
                    // channel, clientMessageId, content and the formatted number are set on it, so
                    // every recipient shares the same clientMessageId.
                    Messages_Request rcpt = new Messages_Request { 
                    
                        channel = message.channel,
                        clientMessageId = message.clientMessageId,
                        content = message.content,
                        to = formattedNumber

                    
                    };


                    request.messages.Add(rcpt);
                }

                using var client = new HttpClient();

                client.DefaultRequestHeaders.Accept.Clear();

                client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", key.ToString());

                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var json = JsonConvert.SerializeObject(request);


                // All recipients go out in one POST, and the single response header that comes
                // back describes the whole batch.
                HttpResponseMessage response = await client.PostAsync(api, new StringContent(json, Encoding.UTF8, "application/json"));

                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<MessageResponseHeader>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to send message to multiple recipients");
                return null;
            }
        }
    }
}
