/*
 * Sends email through SendGrid, with the key and host taken from configuration; each sending
 * method builds its own client and message. Two methods read an HTML file from disk relative to
 * the process's current directory. One fills in fixed placeholders for a single recipient, and the
 * other sends the file unchanged to many. Another method sends a SendGrid dynamic template, and
 * another sends plain text from a fixed sender. A reply other than 202 Accepted is only logged,
 * never thrown, and a private helper composes iCalendar meeting text.
 */
using Application.Interfaces.Common;
using Application.Interfaces.Services;
using Application.Requests.Mail;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SendGrid;
using SendGrid.Helpers.Mail;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Infrastructure.Shared.Services
{
    /// <summary>
    /// Handle sending of bulk emails via the sengrid service
    /// </summary>
    public class SendGridMailService : IMailService, IService
    {
        private readonly IConfiguration _configuration;
        private readonly ILogger<SendGridMailService> _logger;

        public SendGridMailService(IConfiguration configuration, ILogger<SendGridMailService> logger)
        {
            _configuration = configuration;
            _logger = logger;
        }

        public async Task SendHtmlFile(string fileName, MailRequest request)
        {
            // The name is appended to the current directory with no separator, so it must begin
            // with one: "/Templates/welcome.html" under "/app" gives
            // "/app/Templates/welcome.html". If the file is missing, the method returns without
            // sending or logging.
            var file = Environment.CurrentDirectory + fileName;

            if (File.Exists(file))
            {
                var client = new SendGridClient(_configuration["SendGridKey"], _configuration["SendGridHost"]);

                string htmlContent = File.ReadAllText(file);

                // Each listed {{token}} is replaced by the matching parameter, and a null
                // parameter removes the token because string.Replace treats a null replacement as
                // empty. Tokens not listed here stay in the text. A null request.Parameters
                // throws, and since there is no catch here, the exception reaches the caller.
                htmlContent = htmlContent.Replace("{{app_name}}", request.Parameters.app_name)
                                   .Replace("{{url}}", request.Parameters.url)
                                   .Replace("{{user_full_name}}", request.Parameters.user_full_name)
                                   .Replace("{{about_us_url}}", request.Parameters.about_us_url)
                                   .Replace("{{marketing_url}}", request.Parameters.marketing_url)
                                   .Replace("{{link}}", request.Parameters.link)
                                   .Replace("{{link_text}}", request.Parameters.link_text)
                                   .Replace("{{privacy_policy_url}}", request.Parameters.privacy_policy_url)
                                   .Replace("{{unsubscribe_url}}", request.Parameters.unsubscribe_url)
                                   .Replace("{{company_name}}", request.Parameters.company_name);




                // The plain-text part is the same substituted HTML, markup included.
                var plainTextContent = htmlContent;

                var from = new EmailAddress(request.From, "");
                var to = new EmailAddress(request.To, "");

                var msg = MailHelper.CreateSingleEmail(from, to, request.Subject, plainTextContent, htmlContent);



                var response = await client.SendEmailAsync(msg);

                // Only 202 counts as success. Any other status, including other 2xx codes, is
                // logged and the method still completes normally.
                if (!(response.StatusCode == System.Net.HttpStatusCode.Accepted))
                {
                    _logger.LogError("Failed to send email to sendgrid. The SendGrid server did not accept the email");
                }
            }
        }
        public async Task SendHtmlFile(string fileName, string subject, string fromAddress, List<string> recipients)
        {
            var file = Environment.CurrentDirectory + fileName;

            if (File.Exists(file))
            {
                var client = new SendGridClient(_configuration["SendGridKey"], _configuration["SendGridHost"]);

                string htmlContent = File.ReadAllText(file);

                // This overload sends the file verbatim, with no placeholder substitution and an
                // empty plain-text part.
                var plainTextContent = "";

                var from = new EmailAddress(fromAddress, "");

                var tos = new List<EmailAddress>();

                // A null or empty recipient list leaves tos empty, and that empty list is still
                // passed to the helper.
                if(recipients != null && recipients.Count > 0)
                {
                    foreach (var item in recipients)
                    {
                        tos.Add(new EmailAddress(item, ""));
                    }
                }
                var msg = MailHelper.CreateSingleEmailToMultipleRecipients(from, tos, subject, plainTextContent, htmlContent);



                var response = await client.SendEmailAsync(msg);

                if (!(response.StatusCode == System.Net.HttpStatusCode.Accepted))
                {
                    _logger.LogError("Failed to send email to sendgrid. The SendGrid server did not accept the email");
                }
            }
        }
        public async Task SendAsync(MailRequest request)
        {
            try
            {
                var client = new SendGridClient(_configuration["SendGridKey"], _configuration["SendGridHost"]);

                // Create the email object first, then add the properties.
                var msg = new SendGridMessage();

                msg.SetFrom(request.From, request.FromQualifiedName);
                msg.AddTo(request.To, "");
                // No subject or content is set here; the template named by templateId supplies
                // them.
                msg.SetTemplateId(request.templateId);
                // The whole MailRequest object is serialized as the template data, so its property
                // names become the variables the template can use.
                msg.SetTemplateData(request);

                var response = await client.SendEmailAsync(msg);

                if (!(response.StatusCode == System.Net.HttpStatusCode.Accepted))
                {
                    _logger.LogError("Failed to send email to sendgrid. The SendGrid server did not accept the email");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from building the client, is logged with its own
                // message and swallowed.
                _logger.LogError(ex, ex.Message);
            }
        }

        //When sending emails you should know how to incorporate the following calendar components into your code.
        //When to create a new event.
        //When to update an existing event.
        //When to delete an event.
        //Differences between sending requests and attachments.
        private static string MeetingRequestString(string from, List<string> toUsers, string subject, string desc, string location, DateTime startTime, DateTime endTime, int? eventID = null, bool isCancel = false)
        {
            try
            {
                // Builds the iCalendar text line by line: one VEVENT with times, location,
                // description, summary, organizer, one ATTENDEE per address and a display alarm,
                // all inside a VCALENDAR block.
                StringBuilder str = new StringBuilder();
                str.AppendLine("BEGIN:VCALENDAR");
                str.AppendLine("PRODID:-//Microsoft Corporation//Outlook 12.0 MIMEDIR//EN");
                str.AppendLine("VERSION:2.0");
                // isCancel switches the calendar method, so the same builder produces both an
                // invitation and a cancellation.
                str.AppendLine(string.Format("METHOD:{0}", isCancel ? "CANCEL" : "REQUEST"));
                str.AppendLine("BEGIN:VEVENT");
                // Start and end are converted to UTC and written as yyyyMMddTHHmmss with a Z
                // suffix, while DTSTAMP below uses the local clock and has no Z.
                str.AppendLine(string.Format("DTSTART:{0:yyyyMMddTHHmmssZ}", startTime.ToUniversalTime()));
                str.AppendLine(string.Format("DTSTAMP:{0:yyyyMMddTHHmmss}", DateTime.Now));
                str.AppendLine(string.Format("DTEND:{0:yyyyMMddTHHmmssZ}", endTime.ToUniversalTime()));
                str.AppendLine(string.Format("LOCATION: {0}", location));
                // Without eventID, each call gets a new GUID. With one, the UID is a fixed prefix
                // plus the id, so repeated calls for the same id name the same event, which an
                // update or cancellation relies on.
                str.AppendLine(string.Format("UID:{0}", (eventID == null ? Guid.NewGuid().ToString() : "blablabla" + eventID.ToString())));
                // Newlines in the description become <br> in both the plain and the HTML
                // description lines.
                str.AppendLine(string.Format("DESCRIPTION:{0}", desc.Replace("\n", "<br>")));
                str.AppendLine(string.Format("X-ALT-DESC;FMTTYPE=text/html:{0}", desc.Replace("\n", "<br>")));
                str.AppendLine(string.Format("SUMMARY:{0}", subject));
                str.AppendLine(string.Format("ORGANIZER;CN=\"{0}\":MAILTO:{1}", from, from));

                // Each address serves as both the display name and the mailto target; a null
                // toUsers throws here and reaches the caller through the rethrow below.
                foreach (var item in toUsers)
                {
                    str.AppendLine(string.Format("ATTENDEE;CN=\"{0}\";CUTYPE=INDIVIDUAL;ROLE=REQ-PARTICIPANT;RSVP=TRUE:mailto:{1}", item, item));
                }

                str.AppendLine("BEGIN:VALARM");
                // The alarm fires 15 minutes before the start time.
                str.AppendLine("TRIGGER:-PT15M");
                str.AppendLine("ACTION:DISPLAY");
                str.AppendLine("DESCRIPTION:Reminder");
                str.AppendLine("END:VALARM");
                str.AppendLine("END:VEVENT");
                str.AppendLine("END:VCALENDAR");

                return str.ToString();
            }
            catch (Exception)
            {

                // The catch rethrows the original exception unchanged, so callers see it as if
                // there were no try.
                throw;
            }

        }

        public async Task SendPlainTextAsync(string to, string name, string subject, string message)
        {
            try
            {
                var client = new SendGridClient(_configuration["SendGridKey"], _configuration["SendGridHost"]);

                // Create the email object first, then add the properties.
                var msg = new SendGridMessage();

                // The sender address and display name are fixed here, not taken from configuration
                // or the caller.
                msg.SetFrom("noreply@mailer.example", "Mailer Support");
                msg.AddTo(to, name);

                msg.SetSubject(subject);

                // Only a plain-text body is set; no HTML part is added.
                msg.PlainTextContent = message;

                var response = await client.SendEmailAsync(msg);

                if (!(response.StatusCode == System.Net.HttpStatusCode.Accepted))
                {
                    _logger.LogError("Failed to send email to sendgrid. The SendGrid server did not accept the email");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }
        }

        /// <summary>
        /// Calls sendgrid for the list of invalid emails. maximum limit is 500.
        /// </summary>
        private object GetInvalidEmails(DateTime start_time, DateTime end_time, int limit, int offset)
        {
            // This client is built from the key alone, without the configured host that the send
            // methods pass.
            var client = new SendGridClient(_configuration["SendGridKey"]);


            var request = new InvalidEmailRequest();
            request.start_time = start_time;
            request.end_time = end_time;
            request.limit = limit;
            request.offset = offset;

            // The window and paging values are serialized as a JSON body for a GET to the
            // suppression endpoint, with an empty query string.
            var requestString = JsonConvert.SerializeObject(request);

            client.RequestAsync(method: SendGridClient.Method.GET, requestBody: requestString, queryParams: "", urlPath: "https://api.sendgrid.com/v3/suppression/invalid_emails");

            return null;
        }
    }
    /// <summary>
    /// Carries the time window and paging values for the invalid-email query; Newtonsoft writes the
    /// properties under these snake_case names.
    /// </summary>
    public class InvalidEmailRequest
    {
        public DateTime start_time { get; set; }
        public DateTime end_time { get; set; }
        public int limit { get; set; }
        public int offset { get; set; }
    }
}
