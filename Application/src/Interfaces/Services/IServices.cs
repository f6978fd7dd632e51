using Application.Requests.Mail;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Application.Interfaces.Services
{
    public interface IMailService
    {
        Task SendHtmlFile(string fileName, MailRequest request);
        Task SendHtmlFile(string fileName, string subject, string fromAddress, List<string> recipients);
        Task SendAsync(MailRequest request);
        Task SendPlainTextAsync(string to, string name, string subject, string message);
    }

    public interface IDateTimeService
    {
        DateTime NowUtc { get; }
    }

    public interface ICurrentUserService
    {
        string UserId { get; }
        Task<bool> ValidateToken();
    }
}
