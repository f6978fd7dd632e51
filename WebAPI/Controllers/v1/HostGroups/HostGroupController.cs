/*
 * Handles host groups through the mediator: listing, lookup, add or edit, delete, and uploading a
 * customer file into a given group. Each action builds or forwards one command or query and
 * returns its result with status 200.
 */
using Application.Features.HostGroups.Commands.AddEdit;
using Application.Features.HostGroups.Commands.Delete;
using Application.Features.HostGroups.Commands.UploadCustomers;
using Application.Features.HostGroups.Queries.GetAll;
using Application.Features.HostGroups.Queries.GetById;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace WebAPI.Controllers.v1.HostGroups
{
    public class HostGroupController : BaseApiController<HostGroupController>
    {
        [HttpGet]
        public async Task<IActionResult> GetAll()
        {
            var result = await _mediator.Send(new GetAllHostGroupsQuery());
            return Ok(result);
        }

        /// <summary>
        /// GetById and Delete take the id as a query value, as in GetById?id=4, because neither
        /// route template names it.
        /// </summary>
        [HttpGet("GetById")]
        public async Task<IActionResult> GetById(int id)
        {
            var result = await _mediator.Send(new GetHostGroupByIdQuery(id));
            return Ok(result);
        }

        [HttpPost]
        public async Task<IActionResult> AddEdit(AddEditHostGroupCommand request)
        {
            var result = await _mediator.Send(request);
            return Ok(result);
        }
        [HttpDelete]
        public async Task<IActionResult> Delete(int id)
        {
            var result = await _mediator.Send(new DeleteHostGroupCommand(id));
            return Ok(result);
        }

        [HttpPut("UploadCustomers")]
        public async Task<IActionResult> UploadCustomers(int hostGroupId, IFormFile file)
        {
            // The uploaded file and the target group id are packed into one command so the handler
            // receives both together.
            var result =  await _mediator.Send(new UploadHostGroupCustomersCommand { HostGroupId = hostGroupId, File = file });
            return Ok(result);
        }
    }
}
