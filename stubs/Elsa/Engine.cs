// Stand-in for the Elsa workflow engine (not served by any registry here).
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using Elsa.ActivityResults;
using Elsa.Attributes;
using Elsa.Models;
using Elsa.Persistence;
using Elsa.Providers.Workflows;
using Elsa.Scripting.JavaScript.Services;
using Elsa.Services;
using Elsa.Services.Models;
using Jint;
using Jint.Native;
using Jint.Runtime.Interop;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace Elsa;

public class ElsaOptions
{
    internal readonly Dictionary<string, Type> ActivityTypes = new(StringComparer.OrdinalIgnoreCase);
    internal readonly List<Type> TypeDefinitionProviders = new();
    public string WorkflowsPath { get; set; } = "Workflows";

    public ElsaOptions AddActivitiesFrom(Assembly assembly)
    {
        foreach (var t in assembly.GetTypes().Where(t => t.IsPublic && !t.IsAbstract && typeof(Activity).IsAssignableFrom(t))) AddActivity(t);
        return this;
    }

    public ElsaOptions AddActivity<T>() where T : Activity => AddActivity(typeof(T));

    public ElsaOptions AddTypeDefinitionProvider<T>() where T : TypeDefinitionProvider
    {
        TypeDefinitionProviders.Add(typeof(T));
        return this;
    }

    private ElsaOptions AddActivity(Type type)
    {
        ActivityTypes[type.Name] = type;
        return this;
    }
}

public static class ElsaServiceCollectionExtensions
{
    public static IServiceCollection AddElsa(this IServiceCollection services, Action<ElsaOptions> configure)
    {
        var options = new ElsaOptions();
        configure?.Invoke(options);
        services.AddSingleton(options);
        foreach (var t in options.ActivityTypes.Values) services.AddTransient(t);
        foreach (var t in options.TypeDefinitionProviders) services.AddTransient(typeof(TypeDefinitionProvider), t);
        services.AddScoped<IWorkflowRunner, WorkflowRunner>();
        services.AddScoped<IWorkflowFactory, WorkflowFactory>();
        services.AddScoped<IWorkflowProvider, JsonFileWorkflowProvider>();
        services.AddSingleton<IWorkflowInstanceStore, InMemoryWorkflowInstanceStore>();
        return services;
    }
}

/// <summary>
/// Runs every activity reachable from the start in one call and ends the instance Finished or
/// Faulted, with no way to suspend on a blocking activity and resume later, unlike Elsa, which can
/// suspend an instance and resume it through bookmarks.
/// </summary>
internal class WorkflowRunner(IServiceProvider services, ElsaOptions options, IWorkflowInstanceStore store, IEnumerable<TypeDefinitionProvider> typeProviders) : IWorkflowRunner
{
    public async Task<RunWorkflowResult> RunWorkflowAsync(IWorkflowBlueprint bp, WorkflowInstance wi, string activityId = null, WorkflowInput input = null, CancellationToken ct = default)
    {
        wi.WorkflowStatus = WorkflowStatus.Running;
        var result = new RunWorkflowResult { WorkflowInstance = wi };
        try
        {
            var engine = CreateEngine(wi, input?.Input);
            var activities = new JsObject(engine);
            engine.SetValue("activities", activities);
            var start = activityId ?? bp.Activities.FirstOrDefault(a => bp.Connections.All(c => c.TargetActivityId != a.ActivityId))?.ActivityId;
            var pass = new[] { start }.Where(id => id != null).ToList();
            for (var first = true; pass.Count > 0; first = false)
            {
                var next = new List<string>();
                foreach (var id in pass)
                {
                    var def = bp.Activities.First(a => a.ActivityId == id);
                    var type = options.ActivityTypes[def.Type];
                    var activity = (Activity)services.GetRequiredService(type);
                    foreach (var (name, value) in def.Properties ?? new())
                    {
                        var prop = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) ?? throw new MissingMemberException(type.Name, name);
                        // Every property value is run as a JavaScript expression in this stub,
                        // whatever syntax the activity declares, whereas Elsa evaluates each
                        // property with the syntax stored for it, so a plain literal is not run as
                        // script.
                        var js = engine.Evaluate(value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText());
                        prop.SetValue(activity, ToClr(js, prop.PropertyType));
                    }
                    var context = new ActivityExecutionContext { WorkflowInstance = wi, Input = first ? input?.Input : null, ServiceProvider = services };
                    var outcomes = (await activity.ExecuteAsync(context) as OutcomeResult)?.Outcomes ?? [];
                    var outputs = new JsObject(engine);
                    foreach (var p in type.GetProperties().Where(p => p.IsDefined(typeof(ActivityOutputAttribute), true)))
                        outputs.Set(p.Name, JsValue.FromObject(engine, new Func<object>(() => p.GetValue(activity))));
                    activities.Set(id, outputs);
                    next.AddRange(bp.Connections.Where(c => c.SourceActivityId == id && outcomes.Contains(c.Outcome)).Select(c => c.TargetActivityId));
                }
                pass = next.Distinct().ToList();
            }
            wi.WorkflowStatus = WorkflowStatus.Finished;
        }
        catch (Exception ex)
        {
            wi.WorkflowStatus = WorkflowStatus.Faulted;
            wi.FaultMessage = ex.Message;
            result.Exception = ex;
        }
        await store.SaveAsync(wi, CancellationToken.None);
        return result;
    }

    private Engine CreateEngine(WorkflowInstance wi, object input)
    {
        var types = typeProviders.SelectMany(p => p.CollectTypes(new TypeDefinitionContext())).Distinct().ToList();
        var engine = new Engine(o => o.AllowClr(types.Select(t => t.Assembly).Distinct().ToArray()));
        engine.SetValue("getVariable", new Func<string, object>(wi.Variables.Get));
        engine.SetValue("setVariable", new Action<string, object>(wi.Variables.Set));
        engine.SetValue("input", input is JsonElement e ? engine.Evaluate("(" + e.GetRawText() + ")") : JsValue.FromObject(engine, input));
        foreach (var t in types) engine.SetValue(t.Name, TypeReference.CreateTypeReference(engine, t));
        return engine;
    }

    private static object ToClr(JsValue value, Type type)
    {
        var o = value.ToObject();
        var u = Nullable.GetUnderlyingType(type) ?? type;
        if (o == null) return type.IsValueType && u == type ? Activator.CreateInstance(type) : null;
        if (type.IsInstanceOfType(o)) return o;
        if (u.IsEnum) return o is string s ? Enum.Parse(u, s, true) : Enum.ToObject(u, Convert.ToInt64(o));
        if (o is IConvertible && typeof(IConvertible).IsAssignableFrom(u)) return Convert.ChangeType(o, u);
        return JsonSerializer.Deserialize(JsonSerializer.Serialize(o), type, ActivityExecutionContext.Json);
    }
}

[ApiController]
public class ElsaWorkflowsController(IWorkflowProvider provider, IWorkflowFactory factory, IWorkflowRunner runner) : ControllerBase
{
    [HttpPost("v1/workflows/{workflowDefinitionId}/execute")]
    public async Task<IActionResult> Execute(string workflowDefinitionId, CancellationToken cancellationToken)
    {
        var workflow = await provider.FindAsync(workflowDefinitionId, VersionOptions.Latest, cancellationToken);
        if (workflow == null) return NotFound();
        var body = await new StreamReader(Request.Body).ReadToEndAsync(cancellationToken);
        var root = string.IsNullOrWhiteSpace(body) ? default : JsonDocument.Parse(body).RootElement;
        object input = root.ValueKind == JsonValueKind.Object && root.TryGetProperty("input", out var e) ? e : null;
        var wi = await factory.InstantiateAsync(workflow, cancellationToken);
        await runner.RunWorkflowAsync(workflow, wi, null, new WorkflowInput(input), cancellationToken);
        return Ok(new { workflowInstanceId = wi.Id, status = wi.WorkflowStatus.ToString(), faultMessage = wi.FaultMessage });
    }
}

internal class InMemoryWorkflowInstanceStore : IWorkflowInstanceStore
{
    private readonly ConcurrentDictionary<string, WorkflowInstance> _items = new();
    public Task<WorkflowInstance> FindAsync(ISpecification<WorkflowInstance> specification, CancellationToken cancellationToken = default) =>
        Task.FromResult(_items.Values.FirstOrDefault(specification.IsSatisfiedBy));

    public Task SaveAsync(WorkflowInstance instance, CancellationToken cancellationToken = default)
    {
        _items[instance.Id] = instance;
        return Task.CompletedTask;
    }
}

internal class WorkflowFactory : IWorkflowFactory
{
    public Task<WorkflowInstance> InstantiateAsync(IWorkflowBlueprint workflowBlueprint, CancellationToken cancellationToken = default) =>
        Task.FromResult(new WorkflowInstance { Id = Guid.NewGuid().ToString(), DefinitionId = workflowBlueprint.Id });
}

internal class JsonFileWorkflowProvider(ElsaOptions options) : IWorkflowProvider
{
    /// <summary>
    /// The version options are ignored in this stub and the highest Version among matching JSON
    /// files is returned, whereas Elsa filters definitions by the requested options such as latest
    /// or published.
    /// </summary>
    public Task<IWorkflowBlueprint> FindAsync(string definitionId, VersionOptions versionOptions, CancellationToken cancellationToken = default)
    {
        var folder = Path.GetFullPath(options.WorkflowsPath);
        var eq = StringComparer.OrdinalIgnoreCase;
        var all = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").Select(f => JsonSerializer.Deserialize<WorkflowDefinition>(File.ReadAllText(f), ActivityExecutionContext.Json)) : [];
        return Task.FromResult<IWorkflowBlueprint>(all.Where(d => d != null && definitionId != null && (eq.Equals(d.Id, definitionId) || eq.Equals(d.Name, definitionId))).MaxBy(d => d.Version));
    }
}
