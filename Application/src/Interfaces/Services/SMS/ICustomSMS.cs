using System.Collections.Generic;
using System.Threading.Tasks;

namespace Application.Interfaces.Services.SMS
{
    public interface ICustomSMS
    {
        Task<List<ResponseMessages>> SendSingleMessageToMultipleRecipients(List<SMS_Request_Template> recipients);
        Task<List<ResponseMessages>> SendSingleMessageToSingleRecipient(SMS_Request_Template recipient);
        Task<List<ResponseMessages>> SendVIPMessage(VIP_Request_Template recipient);
        Task<List<ResponseMessages>> SendVIPMessage(object recipient);
    }
}
