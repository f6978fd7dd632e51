/*
 * Shapes the answer to a provider account lookup: a Success flag, a player record and a list of
 * error messages.
 */
using System.Collections.Generic;

namespace Application.Responses.Provider
{
    public class ProviderAccountResponse
    {
        public bool Success { get; set; }
        public PlayerResponse Player { get; set; }
        public List<PlayerResponseErrorMessage> Errors { get; set; }
    }

    /// <summary>
    /// Player details held as strings, with booleans for SMS and email contact and for banned,
    /// self-banned, inactive, lost or stolen card and expired card states.
    /// </summary>
    public class PlayerResponse
    {
        public string AcctNo { get; set; }
        public string Title { get; set; }
        public string Initials { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Id { get; set; }
        public string Passport { get; set; }
        public string Gender { get; set; }
        public string CardTier { get; set; }
        public bool CanCommunicateSMS { get; set; }
        public bool CanCommunicateEmail { get; set; }
        public string ContactTel { get; set; }
        public string EmailAddress { get; set; }
        public bool IsBanned { get; set; }
        public bool IsInactive { get; set; }
        public bool CardLostStolen { get; set; }
        public bool IsSelfBanned { get; set; }
        public bool CardExpired { get; set; }
    }

    /// <summary>
    /// Each error entry wraps a single message string.
    /// </summary>
    public class PlayerResponseErrorMessage
    {
        public string ErrorMessage { get; set; }
    }
}
