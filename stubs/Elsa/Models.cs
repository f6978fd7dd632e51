// Stand-in for the Elsa workflow engine (not served by any registry here).
using Elsa.Models;

namespace Elsa.ActivityResults
{
    public interface IActivityExecutionResult { }

    public class OutcomeResult : IActivityExecutionResult
    {
        public OutcomeResult(IEnumerable<string> outcomes) => Outcomes = outcomes.ToList();
        public IReadOnlyList<string> Outcomes { get; }
    }
}

namespace Elsa.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Category, DisplayName, Description;
        public string[] Outcomes;
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ActivityInputAttribute : Attribute
    {
        public string Label, Hint;
        public string[] SupportedSyntaxes;
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ActivityOutputAttribute : Attribute
    {
        public string Hint;
    }

    public static class OutcomeNames
    {
        public const string Done = "Done";
        public const string False = "False";
    }
}

namespace Elsa.Expressions
{
    public static class JavaScriptExpression
    {
        public const string SyntaxName = "JavaScript";
    }
}

namespace Elsa.Scripting.JavaScript.Services
{
    public abstract class TypeDefinitionProvider
    {
        public virtual IEnumerable<Type> CollectTypes(TypeDefinitionContext context) => Enumerable.Empty<Type>();
    }

    public class TypeDefinitionContext { }
}

namespace Elsa.Models
{
    /// <summary>
    /// Only Latest exists in this stub, whereas Elsa's version options can also select published,
    /// specific or all versions.
    /// </summary>
    public class VersionOptions
    {
        private VersionOptions() { }
        public static VersionOptions Latest { get; } = new();
    }

    public class WorkflowInput
    {
        public WorkflowInput(object input) => Input = input;
        public object Input { get; }
    }

    /// <summary>
    /// No Suspended or Cancelled status exists in this stub, unlike Elsa, whose instances can also
    /// be suspended or cancelled.
    /// </summary>
    public enum WorkflowStatus { Idle, Running, Finished, Faulted }

    public class Variables
    {
        private readonly Dictionary<string, object> _values = new(StringComparer.OrdinalIgnoreCase);
        public void Set(string name, object value) => _values[name] = value;
        public object Get(string name) => _values.TryGetValue(name, out var v) ? v : null;
        public bool Has(string name) => _values.ContainsKey(name);
    }

    public class WorkflowInstance
    {
        public string Id { get; set; }
        public string DefinitionId { get; set; }
        public Variables Variables { get; set; } = new();
        public WorkflowStatus WorkflowStatus { get; set; }
        public string FaultMessage { get; set; }
    }

    public class RunWorkflowResult
    {
        public WorkflowInstance WorkflowInstance { get; set; }
        public Exception Exception { get; set; }
    }
}

namespace Elsa.Persistence
{
    public interface ISpecification<T>
    {
        bool IsSatisfiedBy(T entity);
    }

    public interface IWorkflowInstanceStore
    {
        Task<WorkflowInstance> FindAsync(ISpecification<WorkflowInstance> specification, CancellationToken cancellationToken = default);
        Task SaveAsync(WorkflowInstance instance, CancellationToken cancellationToken = default);
    }
}

namespace Elsa.Persistence.Specifications.WorkflowInstances
{
    public class WorkflowInstanceIdSpecification(string id) : ISpecification<WorkflowInstance>
    {
        public bool IsSatisfiedBy(WorkflowInstance entity) => id != null && entity?.Id == id;
    }
}
