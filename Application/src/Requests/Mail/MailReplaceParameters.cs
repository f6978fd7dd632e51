/*
 * Collects values for mail templates. The constructor fills the site url, the app name, the
 * privacy policy, about-us, unsubscribe and marketing urls, and the company name from
 * configuration. user_full_name, link and link_text are left for the caller to set.
 */
using Microsoft.Extensions.Configuration;

namespace Application.Requests.Mail
{
    public class MailReplaceParameters
    {
        private readonly IConfiguration _configuration;

        public MailReplaceParameters(IConfiguration configuration)
        {
            _configuration = configuration;
            // A null configuration is accepted and leaves every configured value null; a key
            // missing from configuration likewise yields null.
            if (_configuration != null)
            {
                // HostedAddressUrl is a top-level key, while the other link values sit under the
                // EmailConfigurableParameters section and are read with the colon path syntax.
                url = _configuration.GetSection("HostedAddressUrl").Value;
                app_name = _configuration.GetSection("EmailConfigurableParameters:app_name").Value;
                privacy_policy_url = _configuration.GetSection("EmailConfigurableParameters:privacy_policy_url").Value;
                about_us_url = _configuration.GetSection("EmailConfigurableParameters:about_us_url").Value;
                unsubscribe_url = _configuration.GetSection("EmailConfigurableParameters:unsubscribe_url").Value;
                marketing_url = _configuration.GetSection("EmailConfigurableParameters:marketing_url").Value;
                company_name = _configuration.GetSection("CompanyName").Value;
            }
        }

        public string app_name { get; set; }
        public string user_full_name { get; set; }      
        public string url { get; set; }

        public string privacy_policy_url { get; set; }

        public string about_us_url { get; set; }

        public string link { get; set; }
        public string link_text { get; set; }

        public string unsubscribe_url { get; set; }

        public string marketing_url { get; set; }
        public string company_name { get; set; }
    }
}
