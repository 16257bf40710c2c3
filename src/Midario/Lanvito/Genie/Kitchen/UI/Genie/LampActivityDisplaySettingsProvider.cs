using Elsa.Studio.Workflows.UI.Contracts;
using MudBlazor;

namespace Midario.Lanvito.Genie.Kitchen.UI.Genie;

/// <summary>
/// Gives Lamp's activity types their colour and icon in the studio.
/// </summary>
public class LampActivityDisplaySettingsProvider : IActivityDisplaySettingsProvider
{
    public IDictionary<string, ActivityDisplaySettings> GetSettings() => new Dictionary<string, ActivityDisplaySettings>
    {
        ["Speakeasy.SendMCQuestionToSpeakeasyIngredient"] = new("#7b1fa2", Icons.Material.Outlined.QuestionAnswer)
    };
}
