/*
 * Finalises the access-log entry supplied as the AccessLog input: its grant is combined with the
 * workflow's Success variable, it is stamped with the local time and sent through MediatR as a
 * create command mapped by AutoMapper, and the final decision is written back to Success for later
 * activities.
 */
using Application.Features.AccessLogs.Commands.Create;
using AutoMapper;
using Domain.Entities.AccessPoint;
using Elsa.ActivityResults;
using Elsa.Attributes;
using Elsa.Expressions;
using Elsa.Services.Models;
using MediatR;
using System;
using System.Threading.Tasks;
using Workflows.Activities;

namespace Workflows.Activities.Provider
{
    [Activity
    (
        Category = "Provider",
        DisplayName = "Record Access",
        Description = "Record the swipe in the access log and the access decision in the Success variable",
        Outcomes = new[] { OutcomeNames.Done }
    )]
    public class RecordAccessActivity : BaseActivity
    {
        private readonly IMediator _mediator;
        private readonly IMapper _mapper;

        public RecordAccessActivity(IMediator mediator, IMapper mapper)
        {
            _mediator = mediator;
            _mapper = mapper;
        }

        [ActivityInput(
            Label = "Access Log",
            Hint = "Access Log Input",
            SupportedSyntaxes = new[] { JavaScriptExpression.SyntaxName })]
        public AccessLog AccessLog { get; set; }

        protected override async ValueTask<IActivityExecutionResult> OnExecuteAsync(ActivityExecutionContext context)
        {
            // An earlier activity that refused the swipe (a banned player) has already set Success to false.
            var granted = AccessLog.AccessGranted && !false.Equals(context.WorkflowInstance.Variables.Get("Success"));
            // Only a boolean false in Success revokes a grant; a missing or non-boolean value
            // keeps it. For example, AccessGranted true with Success false gives Access Denied,
            // while an entry already refused keeps its own description.
            if (AccessLog.AccessGranted && !granted) AccessLog.ResultDescription = "Access Denied";
            AccessLog.AccessGranted = granted;
            AccessLog.TxDateTime = DateTime.Now;

            await _mediator.Send(_mapper.Map<CreateAccessLogCommand>(AccessLog));
            context.WorkflowInstance.Variables.Set("Success", granted);
            return Done();
        }
    }
}
