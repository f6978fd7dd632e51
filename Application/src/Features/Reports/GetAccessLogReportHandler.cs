/*
 * Answers an access-log report query by building SQL over the AccessLog table and running it
 * through Dapper on the configured connection. The date range filter is always applied, and the
 * account filter only when an account number is given. Rows come back newest first, wrapped in a
 * success result.
 */
using Application.Features.AccessLogs.Reports;
using Application.Interfaces.Repositories;
using Dapper;
using MediatR;
using System.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Microsoft.Extensions.Configuration.ConfigurationExtensions;
namespace Application.Features.Reports
{
    internal class GetAccessLogReportHandler : IRequestHandler<GetAccessLogReportQuery, IResult<List<GetAccessLogReportResult>>>
    {
        private readonly IConfiguration _config;

        public GetAccessLogReportHandler(IConfiguration config)
        {
            _config = config;
        }

        public async Task<IResult<List<GetAccessLogReportResult>>> Handle(GetAccessLogReportQuery request, CancellationToken cancellationToken)
        {
            // BETWEEN includes both endpoints, so rows at exactly the end time are returned.
            var query = "SELECT * FROM AccessLog WHERE TxDateTime BETWEEN @StartDateTime AND @EndDateTime ";
            if (!string.IsNullOrEmpty(request.AccountNumber))
            {
                query += " AND AccountNumber = @AccountNumber";
            }
            query += " ORDER BY TxDateTime DESC";

            using SqlConnection con = new(_config.GetConnectionString("DefaultConnection"));
            // AccountNumber is passed every time, even when the SQL has no account filter.
            return await Result<List<GetAccessLogReportResult>>.SuccessAsync((await con.QueryAsync<GetAccessLogReportResult>(query, new { request.StartDateTime, request.EndDateTime, request.AccountNumber })).ToList());
        }
    }
}
