/*
 * Describes an access log report request, bounded by a start and end date-time and an account
 * number, and the row shape each logged attempt comes back as.
 */
using MediatR;
using Shared.Wrapper;
using System;
using System.Collections.Generic;

namespace Application.Features.AccessLogs.Reports
{
    public class GetAccessLogReportQuery : IRequest<IResult<List<GetAccessLogReportResult>>>
    {
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public string AccountNumber { get; set; }
    }

    /// <summary>
    /// Each row carries the log's Id and every attempt field of AccessLog, but none of the audit
    /// fields.
    /// </summary>
    public class GetAccessLogReportResult
    {
        public int Id { get; set; }
        public string CardNumber { get; set; }
        public string ResultDescription { get; set; }
        public bool AccessGranted { get; set; }
        public string CardTier { get; set; }
        public string CustomerFullName { get; set; }
        public string AccountNumber { get; set; }
        public string AccessPointCode { get; set; }
        public DateTime TxDateTime { get; set; }
    }
}
