/*
 * Serves listing, paging, lookup, save, delete and export of access points through the inherited
 * mediator, and answers anonymous card checks. DetermineAccess first refuses a card that already
 * has an access log entry within the configured swipe delay, using a direct SQL query. Otherwise
 * it runs the latest DetermineAccess workflow with the card number as input and the access point
 * code as a variable. The workflow's Success variable becomes the answer, and any failure is
 * logged and answered as a denial.
 */
using Application.Features.AccessPoints.Commands.AddEdit;
using Application.Features.AccessPoints.Commands.Delete;
using Application.Features.AccessPoints.Queries.Export;
using Application.Features.AccessPoints.Queries.GetAll;
using Application.Features.AccessPoints.Queries.GetAllPaged;
using Application.Features.AccessPoints.Queries.GetById;
using Dapper;
using Elsa.Models;
using Elsa.Persistence;
using Elsa.Persistence.Specifications.WorkflowInstances;
using Elsa.Providers.Workflows;
using Elsa.Services;
using Infrastructure.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace WebAPI.Controllers.v1.AccessPoint
{
    public class AccessPointController : BaseApiController<AccessPointController>
    {
        /// <summary>
        /// The workflow services, configuration and logger are used only by DetermineAccess; the
        /// other actions go through the mediator.
        /// </summary>
        private readonly IWorkflowProvider _workflowProvider;
        private readonly IWorkflowInstanceStore _workflowInstanceStore;
        private readonly IWorkflowRunner _workflowRunner;
        private readonly IWorkflowFactory _workflowFactory;
        private readonly IConfiguration _configuration;
        private readonly ILogger<AccessPointController> _logger;

        public AccessPointController(IWorkflowProvider workflowProvider, IWorkflowInstanceStore workflowInstanceStore, IWorkflowRunner workflowRunner, IWorkflowFactory workflowFactory, IConfiguration configuration, ILogger<AccessPointController> logger)
        {
            _workflowProvider = workflowProvider;
            _workflowInstanceStore = workflowInstanceStore;
            _workflowRunner = workflowRunner;
            _workflowFactory = workflowFactory;
            _configuration = configuration;
            _logger = logger;
        }

        [Authorize(Policy = "Permissions.AccessPoints.View")]
        [HttpGet("paged")]
        public async Task<IActionResult> GetAll(int pageNumber, int pageSize, string searchString, string orderBy = null)
        {
            var accessPoints = await _mediator.Send(new GetAllPagedAccessPointQuery(pageNumber, pageSize, searchString, orderBy));
            return Ok(accessPoints);
        }

        [Authorize(Policy = "Permissions.AccessPoints.View")]
        [HttpGet]
        public async Task<IActionResult> GetAll()
        {
            var accessPoints = await _mediator.Send(new GetAllAccessPointQuery());
            return Ok(accessPoints);
        }

        [Authorize(Policy = "Permissions.AccessPoints.View")]
        [HttpGet("{id}")]
        public async Task<IActionResult> GetById(int id)
        {
            var accessPoint = await _mediator.Send(new GetAccessPointByIdQuery { Id = id });
            return Ok(accessPoint);
        }

        [Authorize(Policy = "Permissions.AccessPoints.Create")]
        [HttpPost]
        public async Task<IActionResult> Post(AddEditAccessPointCommand command)
        {
            var result = await _mediator.Send(command);
            return Ok(result);
        }

        [Authorize(Policy = "Permissions.AccessPoints.Delete")]
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var result = await _mediator.Send(new DeleteAccessPointCommand { Id = id });
            return Ok(result);
        }

        [Authorize(Policy = "Permissions.AccessPoints.Export")]
        [HttpGet("export")]
        public async Task<IActionResult> Export(string searchString = "")
        {
            var response = await _mediator.Send(new ExportAccessPointQuery(searchString));
            return Ok(response);
        }

        /// <summary>
        /// Open without authentication. Every outcome, including errors, comes back as status 200
        /// with a plain true or false body.
        /// </summary>
        [AllowAnonymous]
        [HttpGet("DetermineAccess")]
        public async Task<IActionResult> DetermineAccess(string cardNumber, string accessPointCode)
        {
            try
            {
                var connection = _configuration.GetValue<string>("ConnectionStrings:DefaultConnection");
                // A missing Relays:SwipeDelaySeconds setting reads as 0, which shrinks the window
                // to records newer than the current time.
                var SwipeDelaySeconds = _configuration.GetValue<int>("Relays:SwipeDelaySeconds");
                using (IDbConnection sqlConnection = new SqlConnection(connection))
                {
                    // The card number is a bound parameter and the delay is an int from
                    // configuration. With a delay of 5, a swipe logged 3 seconds ago matches and
                    // the request is refused, while one logged 8 seconds ago does not.
                    var query = $"SELECT * FROM [dbo].[AccessLog] WHERE ([TxDateTime] > DATEADD(SECOND,-{SwipeDelaySeconds},GETDATE())) AND ([CardNumber] = @CardNumber)";
                    var rows = sqlConnection.Query(query, new { CardNumber = cardNumber });

                    // A recent swipe by the same card denies access before any workflow work is
                    // done.
                    if (rows.Count() != 0)
                    {
                        return Ok(false);
                    }
                }

                // Looks for a stored instance by this specification and falls back to a fresh
                // instance of the workflow when none is found.
                var workflowInstanceId = new WorkflowInstanceIdSpecification(null);
                var workflowInstance = await _workflowInstanceStore.FindAsync(workflowInstanceId);
                // VersionOptions.Latest picks the newest version of the workflow named
                // DetermineAccess.
                var workflow = await _workflowProvider.FindAsync("DetermineAccess", VersionOptions.Latest);

                if (workflowInstance == null)
                {
                    workflowInstance = await _workflowFactory.InstantiateAsync(workflow);
                }


                // Set before the run so the workflow can read which access point is asking; the
                // card number travels separately as the workflow input.
                workflowInstance.Variables.Set("AccessPointCode", accessPointCode);

                var result = await _workflowRunner.RunWorkflowAsync(workflow, workflowInstance, null, new WorkflowInput(cardNumber));
                // The workflow must leave a boolean in Success. If the variable is missing, the
                // unboxing cast throws and the catch below answers false.
                return Ok((bool)result.WorkflowInstance.Variables.Get("Success"));

            }
            catch (Exception ex)
            {
                // The error is logged, but the caller only sees a denial, never the exception.
                _logger.LogError(ex, "Failed to determine access");
                return Ok(false);
            }
        }
    }
}
