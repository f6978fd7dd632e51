/*
 * Request and response shapes for the SMS service. VIP_Request_Template always reports the fixed
 * campaign id BoomTrigger and takes its CasinoId from configuration, so it can only be built with
 * an IConfiguration at hand. The response side nests a success flag and a list of code and
 * description messages under ProcessResult.
 */
namespace Application.Interfaces.Services.SMS
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json.Serialization;
    using Microsoft.Extensions.Configuration;

    #region Requests

    public class VIP_Request_Template
    {
        public string CampaignID => "BoomTrigger";
        public string EmailAddress { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CardTier { get; set; }
        /// <summary>
        /// The private setter means only the constructor sets CasinoId; a missing CasinoID key
        /// leaves it null.
        /// </summary>
        public string CasinoId { get; private set; }
        public int BoomId { get; set; }
        public string BoomName { get; set; }
        public DateTime EntryDT { get; set; }
        public string Title { get; set; }
        public string Surname { get; set; }
        public string ClubLevel { get; set; }
        public string AccountNumber { get; set; }
        public string CardNo { get; set; }

        public VIP_Request_Template(IConfiguration _config)
        {
            this.CasinoId = _config["CasinoID"];
        }
    }

    public class SMS_Request_Template
    {
        public string RecipientNumber { get; set; }
        public string RecipientName { get; set; }
        public string Content { get; set; }

    }

    #endregion Requests

    #region Responses

    /// <summary>
    /// Shares its name with Application.Interfaces.SMS.MessageResponseHeader but has a different
    /// shape, so the namespace decides which one a file uses.
    /// </summary>
    public class MessageResponseHeader
    {
        public ProcessResult ProcessResult { get; set; }
    }

    public class ProcessResult
    {
        public bool Success { get; set; }
        public List<ResponseMessages> Messages { get; set; }
    }

    public class ResponseMessages
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }

    #endregion Responses
}
