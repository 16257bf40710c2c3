/*
 * Builds the outcome ports for the Speakeasy.SendMCQuestionToSpeakeasyIngredient activity from its
 * properties. Each entry in "options" becomes a flow port named by its key, "FreeResponse" is
 * added when "allowFreeResponse" reads true, "Success" is added only when neither gave a port, and
 * "No Response" always comes last.
 */
using Elsa.Api.Client.Extensions;
using Elsa.Api.Client.Resources.ActivityDescriptors.Enums;
using Elsa.Api.Client.Resources.ActivityDescriptors.Models;
using Elsa.Studio.Workflows.Domain.Contexts;
using Elsa.Studio.Workflows.Domain.Providers;
using Midario.Lanvito.Genie.Interfaces.HumanInteraction.QuestionFromAgent;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Midario.Lanvito.Genie.Kitchen.UI.UIHints.QuestionChoices;

public class QuestionChoicesPortProvider : ActivityPortProviderBase
{
    public const string GotResponseOutcome = "Success";
    public const string DidntGetResponseOutcome = "No Response";

    public override bool GetSupportsActivityType(PortProviderContext context) => context.ActivityDescriptor.TypeName == "Speakeasy.SendMCQuestionToSpeakeasyIngredient";

    public override IEnumerable<Port> GetPorts(PortProviderContext context)
    {
        var ports = new List<Port>();

        // Reads JSON property names as camel case and enum values as strings when deserializing
        // the options.
        var options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        };
        options.Converters.Add(new JsonStringEnumConverter());
        var questionOptions = new List<Option>();
        // If deserializing fails, the activity JSON is written to the console and the list stays
        // empty.
        try
        {
            questionOptions = context.Activity.GetProperty<List<Option>>(options, "options") ?? new List<Option>();
        }
        catch (Exception)
        {
            Console.WriteLine("Error reading options from Json: " + context.Activity.ToJsonString());
        }
       

        // Compared as text, ignoring case, so any value whose string form is "true" in any casing
        // enables the free-response port.
        var allowFreeText=context.Activity.GetProperty("allowFreeResponse")?.ToString();

        foreach (var option in questionOptions)
        {
            // The key is both name and display name, so two options with the same key give two
            // ports with one name.
            ports.Add(new Port { Name = option.Key, DisplayName = option.Key, Type = PortType.Flow });
        }

        if (!string.IsNullOrEmpty(allowFreeText) && allowFreeText.ToLowerInvariant() == "true")
        {
            ports.Add(new Port { Name = "FreeResponse", DisplayName = "FreeResponse", Type = PortType.Flow });
        }

        // Example: no options and free response off leave the list empty, so it ends as Success,
        // then No Response.
        if (ports.Count == 0)
        {
            ports.Add(new Port { Name = GotResponseOutcome, DisplayName = GotResponseOutcome, Type = PortType.Flow });
        }

        ports.Add(new Port { Name = DidntGetResponseOutcome, DisplayName = DidntGetResponseOutcome, Type = PortType.Flow });
        return ports;
    }
}
