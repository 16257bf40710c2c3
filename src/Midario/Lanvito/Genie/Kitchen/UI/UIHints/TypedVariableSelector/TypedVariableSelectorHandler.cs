/*
 * Maps the "typed-variable-picker" UI hint to TypedVariableSelectorEditor. It passes along the
 * editor context and the input's raw type name, which the editor's setter then trims to a single
 * type.
 */
using Elsa.Studio.Contracts;
using Elsa.Studio.Models;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;

namespace Midario.Lanvito.Genie.Kitchen.UI.UIHints.TypedVariableSelector;

public class TypedVariableSelectorHandler : IUIHintHandler
{
    public bool GetSupportsUIHint(string uiHint)
    {
        // An exact, case-sensitive comparison, so any other spelling of the hint is not handled
        // here.
        return uiHint == "typed-variable-picker";
    }

    public string UISyntax => "Literal";

    public RenderFragment DisplayInputEditor(DisplayInputEditorContext context)
    {
        return builder =>
        {
            builder.OpenComponent(0, typeof(TypedVariableSelectorEditor));
            builder.AddAttribute(1, nameof(TypedVariableSelectorEditor.EditorContext), context);
            builder.AddAttribute(2, nameof(TypedVariableSelectorEditor.InputTypeName), context.InputDescriptor.TypeName);
            builder.CloseComponent();
        };
    }
}
