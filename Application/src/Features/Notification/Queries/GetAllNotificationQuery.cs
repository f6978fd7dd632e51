/*
 * Answers a MediatR request for notifications by building a SQL WHERE clause from the optional
 * filters on GetAllNotificationsQuery and running it through Dapper on a new SqlConnection. Each
 * notification row is joined three times to Users to get the creator, last modifier and recipient
 * names. Dapper maps the columns onto GetAllNotificationQueryResponse by name. The handler returns
 * every matching row in a successful Result, with no paging or ordering.
 */
using MediatR;
using Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Application.Interfaces.Repositories;
using AutoMapper;
using Dapper;
using Microsoft.Extensions.Configuration;
using Domain.Enums;

namespace Application.Features.Notification.Queries
{
    /// <summary>
    /// Every filter is optional; a query with none set returns all notifications.
    /// </summary>
    public class GetAllNotificationsQuery : IRequest<Result<List<GetAllNotificationQueryResponse>>>
    {
        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public string Tag { get; set; }
        public List<NotificationType> NotificationTypes { get; set; }
    }

    internal class GetAllNotificationsQueryHandler : IRequestHandler<GetAllNotificationsQuery, Result<List<GetAllNotificationQueryResponse>>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly IMapper _mapper;
        private readonly IConfiguration _configuration;
        public GetAllNotificationsQueryHandler(IUnitOfWork<int> unitOfWork, IMapper mapper, IConfiguration configuration)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
            _configuration = configuration;
        }

        public async Task<Result<List<GetAllNotificationQueryResponse>>> Handle(GetAllNotificationsQuery request, CancellationToken cancellationToken)
        {
            // The injected unit of work is disposed at the end of each call, together with the
            // connection opened below.
            using (_unitOfWork)
            {
                using (IDbConnection con = new SqlConnection(_configuration.GetConnectionString("DefaultConnection")))
                {
                    // Starting with 1=1 lets each filter append its own leading "and" without
                    // checking whether it is the first condition.
                    string filter = "where 1=1 ";
                    var parameters = new DynamicParameters();
                    //filers:
                    if(!string.IsNullOrEmpty(request.Tag))
                    {
                        filter = filter + "and n.Tag like @Tag";
                        // The tag is wrapped in % wildcards and passed as a parameter, so a Tag of
                        // "promo" matches any tag containing promo.
                        parameters.Add("Tag", "%" + request.Tag + "%");
                    }

                    // The date range applies only when both ends are set; a start with no end, or
                    // an end with no start, adds no date condition. BETWEEN includes both bounds.
                    if(request.StartDateTime.HasValue)
                    {
                        //start and end not null
                        if(request.EndDateTime.HasValue)
                        {
                            filter += " and   n.CreatedOn BETWEEN @StartDateTime AND @EndDateTime";
                            parameters.Add("StartDateTime", request.StartDateTime.Value);
                            parameters.Add("EndDateTime", request.EndDateTime.Value);
                        }

                    }

                    if(request.NotificationTypes != null && request.NotificationTypes.Count > 0)
                    {
                        // The list opens with 0 so each type can be appended after a comma; types
                        // 2 and 5 give " and n.NotificationType IN (0,2,5)". The values are the
                        // enum's integers written into the SQL text, not parameters.
                        string extra = " and n.NotificationType IN (0";
                        foreach (NotificationType item in request.NotificationTypes)
                        {
                            extra = extra + "," + ((int)item).ToString();
                        }
                        extra = extra + ")";
                        filter = filter + extra;
                    }
                    //end filters
                    var sql = @"
                                select 
                                n.id,
                                n.CreatedBy,
                                createdByUser.UserName as CreatedByUsername,
                                n.CreatedOn,
                                n.LastModifiedBy,
                                modifiedUser.UserName as ModifiedByUsername,
                                n.LastModifiedOn,
                                n.Title,
                                n.Tag,
                                N.Body,
                                n.NotificationType,
                                UserId,
                                sentUser.UserName as SentToUsername

                                from notification n
                                left join Users createdByUser on n.createdby = createdByUser.id
                                left join Users modifiedUser on n.lastModifiedby= modifiedUser.id
                                left join Users sentUser on n.UserId= sentUser.id
                                " + filter+@"
                                ";
                    // Dapper opens the closed connection for the query and fills one response
                    // object per row, matching columns to properties by name.
                    var list = await con.QueryAsync<GetAllNotificationQueryResponse>(sql, parameters);
                    return await Result<List<GetAllNotificationQueryResponse>>.SuccessAsync(list.ToList());
                }
            }
        }
    }
}
