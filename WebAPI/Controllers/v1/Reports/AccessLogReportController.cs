/*
 * Takes the report filter as a POST body and returns the mediator's access log report result with
 * status 200.
 */
using Application.Features.AccessLogs.Reports;
using Application.Features.Reports;
using Microsoft.AspNetCore.Mvc;
using Shared.Wrapper;
using System.Threading.Tasks;

namespace WebAPI.Controllers.v1.Reports
{
    public class AccessLogReportController : BaseApiController<AccessLogReportController>
    {
        [HttpPost]
        public async Task<IActionResult> Get(GetAccessLogReportQuery request)
        {
            var response = await _mediator.Send(request);
            return Ok(response);
        }
    }
}
