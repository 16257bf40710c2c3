/*
 * Holds one question choice in settable properties; Key and DisplayText start empty and
 * ExpressionType starts as "Literal".
 */
using Midario.Lanvito.Genie.Interfaces.HumanInteraction.QuestionFromAgent;

namespace Midario.Lanvito.Genie.Kitchen.UI.UIHints.QuestionChoices
{
    public class OptionRecord
    {
        public string Key { get; set; } = string.Empty;
        public string DisplayText { get; set; } = string.Empty;
        public string ExpressionType { get; set; } = "Literal";
        public OptionStyleHints StyleHint { get; set; }
    }
}
