/*
 * Answers connectivity checks. A bare GET just returns a successful result, and a GET with an
 * access point code records when that code last called in.
 */
using Infrastructure.Workers.BackgroundWorkers;
using Microsoft.AspNetCore.Mvc;
using Shared.Wrapper;
using System;
using System.Threading.Tasks;

namespace WebAPI.Controllers.TestConnection
{
    [Route("api/[controller]")]
    [ApiController]
    public class TestConnection : ControllerBase
    {
        [HttpGet]
        public async Task<IResult<bool>> Test()
        {
            return await Result<bool>.SuccessAsync(true);
        }

        [HttpGet("{APCode}")]
        public async Task<IResult<bool>> TestAPConnection(string APCode)
        {
            // Stamps the local server time into the shared static map on the worker. It overwrites
            // any earlier time for the same code or adds a new entry.
            if (ConnectionStatusWorker.APConnections.ContainsKey(APCode))
            {
                ConnectionStatusWorker.APConnections[APCode] = DateTime.Now;
            }
            else
            {
                ConnectionStatusWorker.APConnections.Add(APCode, DateTime.Now);
            }

            return await Result<bool>.SuccessAsync(true);
        }
    }
}
