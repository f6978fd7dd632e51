/*
 * Elsa activity that does no work and always completes with Done; its declared False outcome is
 * never returned.
 */
using Elsa.ActivityResults;
using Elsa.Attributes;
using Elsa.Services;
using Elsa.Services.Models;
using Workflows.Activities;

namespace Workflows.Activities.SalesOrder
{
    [Activity(
    Category = "VelmeRo - Custom",
    DisplayName = "Custom",
    Description = "Description",
    Outcomes = new[] { OutcomeNames.Done, OutcomeNames.False })]
    public class CustomActivity : BaseActivity
    {
        // Synchronous override, so nothing is awaited.
        protected override IActivityExecutionResult OnExecute(ActivityExecutionContext context)
        {
            return Outcome(OutcomeNames.Done);
        }

    }
}
