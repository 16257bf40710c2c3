namespace Midario.Lanvito.Genie.Interfaces.HumanInteraction.QuestionFromAgent;

/// <summary>
/// One answer offered by a question; its key names the question's outgoing path.
/// </summary>
public class Option
{
    public string Key { get; set; } = string.Empty;
    public string DisplayText { get; set; } = string.Empty;
    public OptionStyleHints StyleHint { get; set; }
}
