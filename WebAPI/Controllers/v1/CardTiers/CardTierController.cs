/*
 * Passes card tier list, lookup, save and delete requests straight to the mediator and returns
 * each result with status 200.
 */
using Application.Features.CardTiers.Commands.AddEdit;
using Application.Features.CardTiers.Commands.Delete;
using Application.Features.CardTiers.Queries.GetAll;
using Application.Features.CardTiers.Queries.GetById;
using Microsoft.AspNetCore.Mvc;
using Shared.Wrapper;
using System.Threading.Tasks;

namespace WebAPI.Controllers.v1.CardTiers
{
    public class CardTierController : BaseApiController<CardTierController>
    {
        [HttpGet("GetAll")]
        public async Task<IActionResult> GetAll()
        {
            var result = await _mediator.Send(new GetAllCardTiersQuery());
            return Ok(result);
        }

        /// <summary>
        /// The route has no {id} segment, so the id for this lookup and for Delete below comes from
        /// the query string, as in ?id=3.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetById(int id)
        {
            var result = await _mediator.Send(new GetCardTierByIdQuery(id));
            return Ok(result);
        }

        [HttpPost]
        public async Task<IActionResult> Save(AddEditCardTierCommand request)
        {
            // The posted command is forwarded unchanged; nothing is checked at this layer.
            var result = await _mediator.Send(request);
            return Ok(result);
        }

        [HttpDelete]
        public async Task<IActionResult> Delete(int id)
        {
            var result = await _mediator.Send(new DeleteCardTierCommand(id));
            return Ok(result);
        }
    }
}
