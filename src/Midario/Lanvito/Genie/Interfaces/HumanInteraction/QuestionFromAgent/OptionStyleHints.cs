namespace Midario.Lanvito.Genie.Interfaces.HumanInteraction.QuestionFromAgent;

/// <summary>
/// The tests store these by name, such as "Primary", not by number.
/// </summary>
public enum OptionStyleHints
{
    Default,
    Primary,
    Secondary
}
