// Stand-in for the Elsa workflow engine (not served by any registry here).
using System.Text.Json;
using Elsa.ActivityResults;
using Elsa.Attributes;
using Elsa.Models;
using Elsa.Services.Models;

namespace Elsa.Services.Models
{
    public class ActivityExecutionContext
    {
        internal static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true };

        public WorkflowInstance WorkflowInstance { get; set; }
        public object Input { get; set; }
        public IServiceProvider ServiceProvider { get; set; }

        public T GetInput<T>() => Input switch
        {
            T value => value,
            null => default,
            JsonElement e => e.Deserialize<T>(Json),
            IConvertible c => (T)Convert.ChangeType(c, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)),
            _ => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(Input), Json)
        };
    }

    public interface IWorkflowBlueprint
    {
        string Id { get; }
        string Name { get; }
        int Version { get; }
        IReadOnlyList<ActivityDefinition> Activities { get; }
        IReadOnlyList<ConnectionDefinition> Connections { get; }
    }

    public class WorkflowDefinition : IWorkflowBlueprint
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Version { get; set; }
        public IReadOnlyList<ActivityDefinition> Activities { get; set; } = [];
        public IReadOnlyList<ConnectionDefinition> Connections { get; set; } = [];
    }

    public class ActivityDefinition
    {
        public string ActivityId { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Each property here holds one raw JSON value, whereas Elsa stores for each property its
        /// syntax and the expression written in each syntax.
        /// </summary>
        public Dictionary<string, JsonElement> Properties { get; set; } = new();
    }

    public class ConnectionDefinition
    {
        public string SourceActivityId { get; set; }
        public string TargetActivityId { get; set; }
        public string Outcome { get; set; }
    }
}

namespace Elsa.Services
{
    public abstract class Activity
    {
        public ValueTask<IActivityExecutionResult> ExecuteAsync(ActivityExecutionContext context) => OnExecuteAsync(context);
        protected virtual ValueTask<IActivityExecutionResult> OnExecuteAsync(ActivityExecutionContext context) => new(OnExecute(context));
        protected virtual IActivityExecutionResult OnExecute(ActivityExecutionContext context) => Done();
        protected IActivityExecutionResult Outcome(string name) => new OutcomeResult(new[] { name });
        protected IActivityExecutionResult Done() => Outcome(OutcomeNames.Done);
    }

    public interface IWorkflowRunner
    {
        Task<RunWorkflowResult> RunWorkflowAsync(IWorkflowBlueprint workflowBlueprint, WorkflowInstance workflowInstance, string activityId = null, WorkflowInput input = null, CancellationToken cancellationToken = default);
    }

    public interface IWorkflowFactory
    {
        Task<WorkflowInstance> InstantiateAsync(IWorkflowBlueprint workflowBlueprint, CancellationToken cancellationToken = default);
    }
}

namespace Elsa.Providers.Workflows
{
    public interface IWorkflowProvider
    {
        Task<IWorkflowBlueprint> FindAsync(string definitionId, VersionOptions versionOptions, CancellationToken cancellationToken = default);
    }
}
