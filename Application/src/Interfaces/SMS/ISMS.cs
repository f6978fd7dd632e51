using System.Collections.Generic;
using System.Threading.Tasks;

namespace Application.Interfaces.SMS
{
    public interface ISMS
    {
        Task<AccountBalance> GetAccountBalance();
        Task<MessageResponseHeader> SendSingleMessage(string to, Messages_Request message);
        Task<MessageResponseHeader> SendSingleMessageToMultipleRecipients(List<string> recipientNumbers, Messages_Request message);
    }
}
