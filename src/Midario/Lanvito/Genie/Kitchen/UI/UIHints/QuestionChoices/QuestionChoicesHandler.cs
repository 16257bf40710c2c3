/*
 * Tells Elsa Studio that inputs with the "questionchoicelisteditor" UI hint are edited by
 * QuestionChoicesEditor, which is rendered with that input's editor context as its EditorContext
 * parameter.
 */
using Elsa.Studio.Contracts;
using Microsoft.AspNetCore.Components;
using Elsa.Studio.Models;

namespace Midario.Lanvito.Genie.Kitchen.UI.UIHints.QuestionChoices;

public class QuestionChoicesHandler : IUIHintHandler
{
    /// <summary>
    /// Exact, case-sensitive string comparison.
    /// </summary>
    public bool GetSupportsUIHint(string uiHint) => uiHint == "questionchoicelisteditor";

    public string? UISyntax => "Literal";

    public RenderFragment? DisplayInputEditor(DisplayInputEditorContext context)
    {
        return builder =>
        {
            builder.OpenComponent<QuestionChoicesEditor>(0);
            builder.AddAttribute(1, "EditorContext", context);
            builder.CloseComponent();
        };
    }
}
