// Stand-in for the Elsa API client's models and JSON helpers, with only the members Kitchen uses.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Elsa.Api.Client.Resources.ActivityDescriptors.Enums
{
    public enum PortType { Flow }
}

namespace Elsa.Api.Client.Resources.ActivityDescriptors.Models
{
    using Elsa.Api.Client.Resources.ActivityDescriptors.Enums;

    public class ActivityDescriptor
    {
        public string TypeName { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public List<InputDescriptor> Inputs { get; set; } = new();
    }

    public class InputDescriptor
    {
        public string Name { get; set; } = string.Empty;
        public string TypeName { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public string? Description { get; set; }
        public string? UIHint { get; set; }
        public bool IsWrapped { get; set; } = true;
    }

    public class Port
    {
        public string Name { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public PortType Type { get; set; }
    }
}

namespace Elsa.Api.Client.Resources.WorkflowDefinitions.Models
{
    public class WorkflowDefinition
    {
        public string DefinitionId { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public ICollection<Variable> Variables { get; set; } = new List<Variable>();
        public List<JsonObject> Activities { get; set; } = new();
    }

    public class Variable
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string TypeName { get; set; } = string.Empty;
    }
}

namespace Elsa.Api.Client.Resources.Scripting.Models
{
    public record Expression(string Type, object? Value);
}

namespace Elsa.Api.Client.Extensions
{
    public static class JsonObjectExtensions
    {
        /// <summary>
        /// Follows the path of property names; null where one is missing.
        /// </summary>
        public static JsonNode? GetProperty(this JsonObject obj, params string[] path)
        {
            JsonNode? node = obj;
            foreach (var name in path)
                node = (node as JsonObject)?[name];
            return node;
        }

        public static T? GetProperty<T>(this JsonObject obj, JsonSerializerOptions options, params string[] path) =>
            obj.GetProperty(path) is { } node ? node.Deserialize<T>(options) : default;
    }
}
