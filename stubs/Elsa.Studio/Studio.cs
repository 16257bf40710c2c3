// Stand-in for the Elsa Studio host's contracts, models and workflow parts, with only the members Kitchen uses.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Elsa.Api.Client.Resources.ActivityDescriptors.Models;
using Elsa.Api.Client.Resources.Scripting.Models;
using Elsa.Api.Client.Resources.WorkflowDefinitions.Models;
using Elsa.Studio.Models;
using Elsa.Studio.Workflows.Domain.Contexts;
using Microsoft.AspNetCore.Components;

namespace Elsa.Studio.Contracts
{
    public interface IBrandingService
    {
        string ProductName { get; }
        string ProductVersion { get; }
        string ProductIconUrl { get; }
        string StyleSheet { get; }
    }

    public interface IStartupTaskRunner
    {
        Task RunStartupTasksAsync();
    }

    public interface IUIHintHandler
    {
        bool GetSupportsUIHint(string uiHint);
        string? UISyntax { get; }
        RenderFragment? DisplayInputEditor(DisplayInputEditorContext context);
    }
}

namespace Elsa.Studio.Models
{
    using Elsa.Studio.Contracts;

    /// <summary>
    /// One input of one activity. A wrapped input is stored as { typeName, expression: { type, value } },
    /// an unwrapped one as the value itself, under the camelCase input name.
    /// </summary>
    public class DisplayInputEditorContext
    {
        public static readonly JsonSerializerOptions SerializerOptions = new(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };

        public WorkflowDefinition WorkflowDefinition { get; set; } = default!;
        public JsonObject Activity { get; set; } = default!;
        public ActivityDescriptor ActivityDescriptor { get; set; } = default!;
        public InputDescriptor InputDescriptor { get; set; } = default!;
        public IUIHintHandler? UIHintHandler { get; set; }
        public Func<Task>? OnValueChanged { get; set; }

        private string PropertyName => JsonNamingPolicy.CamelCase.ConvertName(InputDescriptor.Name);
        private JsonNode? Value => InputDescriptor.IsWrapped ? Activity[PropertyName]?["expression"]?["value"] : Activity[PropertyName];

        public Task UpdateValueAsync(object? value) => UpdateExpressionAsync(new Expression(UIHintHandler?.UISyntax ?? "Literal", value));

        public Task UpdateExpressionAsync(Expression expression)
        {
            var value = JsonSerializer.SerializeToNode(expression.Value, SerializerOptions);
            Activity[PropertyName] = InputDescriptor.IsWrapped
                ? new JsonObject { ["typeName"] = InputDescriptor.TypeName, ["expression"] = new JsonObject { ["type"] = expression.Type, ["value"] = value } }
                : value;
            return OnValueChanged?.Invoke() ?? Task.CompletedTask;
        }

        public string? GetObjectValueOrDefault() => GetExpressionValueOrDefault() ?? Value?.ToJsonString();

        public string? GetExpressionValueOrDefault() => Value is JsonValue v && v.TryGetValue<string>(out var text) ? text : null;

        public T? GetValueOrDefault<T>() => Value is { } node ? node.Deserialize<T>(SerializerOptions) : default;
    }
}

namespace Elsa.Studio.Components
{
    public abstract class StudioComponentBase : ComponentBase;
}

namespace Elsa.Studio.UIHints.Helpers
{
    public static class JsonParser
    {
        /// <summary>
        /// Empty or unreadable text gives the fallback.
        /// </summary>
        public static T ParseJson<T>(string? json, Func<T> fallback, JsonSerializerOptions? options = null)
        {
            if (string.IsNullOrWhiteSpace(json)) return fallback();
            try
            {
                return JsonSerializer.Deserialize<T>(json, options) ?? fallback();
            }
            catch (JsonException)
            {
                return fallback();
            }
        }
    }
}

namespace Elsa.Studio.Workflows.Domain.Models
{
    /// <summary>
    /// Declared by the editors as a cascading parameter; nothing reads it.
    /// </summary>
    public class ExpressionDescriptorProvider;
}

namespace Elsa.Studio.Workflows.Domain.Contexts
{
    public record PortProviderContext(ActivityDescriptor ActivityDescriptor, JsonObject Activity);
}

namespace Elsa.Studio.Workflows.Domain.Contracts
{
    public interface IActivityPortProvider
    {
        bool GetSupportsActivityType(PortProviderContext context);
        IEnumerable<Port> GetPorts(PortProviderContext context);
    }
}

namespace Elsa.Studio.Workflows.Domain.Providers
{
    using Elsa.Studio.Workflows.Domain.Contracts;

    public abstract class ActivityPortProviderBase : IActivityPortProvider
    {
        public abstract bool GetSupportsActivityType(PortProviderContext context);
        public abstract IEnumerable<Port> GetPorts(PortProviderContext context);
    }
}

namespace Elsa.Studio.Workflows.UI.Contracts
{
    public record ActivityDisplaySettings(string Color, string? Icon = null);

    public interface IActivityDisplaySettingsProvider
    {
        /// <summary>
        /// Display settings by activity type name.
        /// </summary>
        IDictionary<string, ActivityDisplaySettings> GetSettings();
    }
}
