/*
 * Lists, adds and deletes notification users by sending the matching command or query to the
 * mediator and wrapping its result in a 200 response.
 */
using Application.Features.NotificationUsers.Commands.AddNotificationUser;
using Application.Features.NotificationUsers.Commands.DeleteNotificationUser;
using Application.Features.NotificationUsers.Queries;
using Microsoft.AspNetCore.Mvc;
using Shared.Wrapper;
using System.Threading.Tasks;

namespace WebAPI.Controllers.v1.CardTiers
{
    public class NotificationUsersController : BaseApiController<NotificationUsersController>
    {
        [HttpGet("GetAll")]
        public async Task<IActionResult> GetAll()
        {
            var data = await _mediator.Send(new GetAllNotificationUsersQuery());
            return Ok(data);
        }

        [HttpPost]
        public async Task<IActionResult> Save(AddNotificationUserCommand request)
        {
            var data = await _mediator.Send(request);
            return Ok(data);
        }

        /// <summary>
        /// Unlike the card tier controller in the same folder, the id here is a route segment
        /// rather than a query value.
        /// </summary>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var data = await _mediator.Send(new DeleteNotificationUserCommand(id));
            return Ok(data);
        }
    }
}
