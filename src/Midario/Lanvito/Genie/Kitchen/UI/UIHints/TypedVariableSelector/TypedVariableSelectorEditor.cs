/*
 * Shows a dropdown of the workflow's variables whose type name matches the input's type, and
 * writes the choice back either as the variable object or as a Liquid expression. Each time
 * parameters are set, the item list is rebuilt from the workflow definition's variables, filtered
 * and sorted by name. Each render works out the current selection from the stored data. It first
 * parses the stored expression for a double-brace "Variables" reference, then falls back to
 * reading the stored value as a Variable and matching its Id. OnValueChanged writes the selection
 * back, and the input descriptor's type name decides which form is stored.
 */
using Elsa.Api.Client.Resources.WorkflowDefinitions.Models;
using Elsa.Studio.Components;
using Elsa.Studio.Models;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudExtensions;
using Elsa.Api.Client.Resources.Scripting.Models;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace Midario.Lanvito.Genie.Kitchen.UI.UIHints.TypedVariableSelector;

public class TypedVariableSelectorEditor : StudioComponentBase
{
    [Parameter] public DisplayInputEditorContext EditorContext { get; set; } = default!;
    [Parameter]
    public string InputTypeName
    {
        get => inputTypeName;
        set
        {
            inputTypeName = value;
            // Reduces a generic type name to its first type argument. For example,
            // "List`1[[Midario.Kitchen.Recipe, Kitchen]]" becomes "Midario.Kitchen.Recipe,
            // Kitchen" by cutting at the first ']' after the brackets.
            if (inputTypeName.Contains("[[Midario"))
            {
                // The +2 skips the two opening brackets.
                var start = inputTypeName.IndexOf("[[Midario") + 2;
                var length = inputTypeName.IndexOf(']', start) - start;
                inputTypeName = inputTypeName.Substring(start, length);
            }
        }
    }

    /// <summary>
    /// Starts empty, so code that reads it before OnParametersSet finds no items.
    /// </summary>
    private ICollection<SelectListItem> _items = Array.Empty<SelectListItem>();

    /// <summary>
    /// Text holds the variable name shown in the list, and Value holds the variable Id.
    /// </summary>
    public record SelectListItem(string Text, string Value);

    private string inputTypeName;
    private bool isVariableExpression;

    /// <summary>
    /// Read from the workflow definition on each access, so filtering uses its current variables.
    /// </summary>
    private ICollection<Variable> Variables => EditorContext.WorkflowDefinition.Variables;

    protected override void OnParametersSet()
    {
        // The match is an exact string comparison against the trimmed InputTypeName, so variables
        // of other types never appear.
        _items = Variables.Where(x => x.TypeName == InputTypeName).Select(x => new SelectListItem(x.Name, x.Id)).OrderBy(x => x.Text).ToList();
    }

    /// <summary>
    /// Returns null when an expression exists but does not fit the pattern. When the pattern fits
    /// but its first word is not "Variables", it falls through to the Variable lookup. It throws
    /// only if that lookup throws.
    /// </summary>
    private SelectListItem? GetSelectedValue()
    {
        StringBuilder sb = new ();
        try
        {
            var expression = EditorContext.GetExpressionValueOrDefault();
            if(expression != null)
            {
                // For example, "{{ Variables.Count }}" captures "Variables" and "Count".
                Match expressionMatch = Regex.Match(expression, "{{\\s*([A-Za-z0-9]+).([A-Za-z0-9]+)\\s*}}");
                // The groups of the match hold the whole literal and then each matched part
                if (expressionMatch.Success && expressionMatch.Groups.Count == 3)
                {
                    Console.WriteLine("RegEx matched. Match 1=" + expressionMatch.Groups[1].Value +"  / Match 2="+ expressionMatch.Groups[2].Value);
                    if (expressionMatch.Groups[1].Value == "Variables")
                    {
                        isVariableExpression = true;
                        // the value is the name of the variable
                        var variableValue = expressionMatch.Groups[2].Value;
                        Console.WriteLine("Looking in the list for " + variableValue );
                        // Matches on the variable name, not the Id. The result is null when no
                        // variable of that name is in the filtered list.
                        return _items.FirstOrDefault(i => i.Text == variableValue);
                    }
                }
                else
                {
                    return null;
                }

            }
            else
            {
                sb.AppendLine("GetExpression returned null."+EditorContext.InputDescriptor.ToString());
            }
        }
        catch(Exception ex)
        {
            sb.AppendLine("Not an Expression. Exception: ").AppendLine(ex.ToString());
        }
        try
        {
            // Reached when there is no expression, when the first word is not "Variables", or when
            // reading the expression threw.
            var variable = EditorContext.GetValueOrDefault<Variable>();
            return _items.FirstOrDefault(x => x.Value == variable?.Id);
        }
        catch(Exception ex)
        {
            sb.AppendLine("Not a Variable. Exception: ").AppendLine(ex.ToString());
        }
        // Reached only when reading the value as a Variable throws. The builder then carries every
        // failure note gathered above.
        throw new Exception("Not sure what type of variable value this is. Exceptions: "+sb.ToString());
    }

    private async Task OnValueChanged(SelectListItem? value)
    {
        var variableId = value?.Value;
        // A type name containing ".Variable`" marks a generic Variable input, so the Variable
        // object itself is stored.
        if (EditorContext.InputDescriptor.TypeName.Contains(".Variable`"))
        {
            Console.WriteLine("This (" + EditorContext.InputDescriptor.TypeName + ") is a variable type so setting the value to a memory reference");
            var variable = Variables.FirstOrDefault(x => x.Id == variableId);
            await EditorContext.UpdateValueAsync(variable);
         }
        else
        {
            Console.WriteLine("This (" + EditorContext.InputDescriptor.TypeName + ") is not a variable type so setting the value to an expression");
            // Each doubled brace in the interpolated string gives one literal brace. Text "Count"
            // yields "{{ Variables.Count }}", which the pattern in GetSelectedValue reads back.
            var expression = new Expression(
                "Liquid",
                $"{{{{ Variables.{value.Text} }}}}"
                );
            await EditorContext.UpdateExpressionAsync(expression);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var inputDescriptor = EditorContext.InputDescriptor;
        var label = inputDescriptor.DisplayName;
        var description = inputDescriptor.Description;
        // Recomputed on every render, so an exception here stops the render.
        var selectedValue = GetSelectedValue();
        // For example, 11 matching variables turn the search box on, but 10 do not.
        var enableSearch = _items.Count > 10;

        builder.OpenComponent<MudExtensions.MudSelectExtended<SelectListItem>>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Variant", MudBlazor.Variant.Outlined);
        builder.AddComponentParameter(3, "HelperText", description);
        builder.AddComponentParameter(4, "Margin", MudBlazor.Margin.Dense);
        builder.AddComponentParameter(5, "Value", selectedValue);
        builder.AddComponentParameter(6, "SearchBox", enableSearch);
        builder.AddComponentParameter(7, "ItemCollection", _items);
        builder.AddComponentParameter(8, "ToStringFunc", (Func<SelectListItem?, string>)(item => item?.Text ?? ""));
        // Created with this component as receiver, so it re-renders after the handler finishes.
        builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<SelectListItem?>(this, OnValueChanged));
        builder.CloseComponent();
    }
}
