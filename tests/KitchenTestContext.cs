using System.Text.Json.Nodes;
using AngleSharp.Dom;
using Bunit;
using Elsa.Api.Client.Resources.ActivityDescriptors.Models;
using Elsa.Api.Client.Resources.WorkflowDefinitions.Models;
using Elsa.Studio.Contracts;
using Elsa.Studio.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Midario.Lanvito.Genie.Kitchen.UI.UIHints;
using MudBlazor;
using MudBlazor.Services;

namespace Kitchen.Tests;

/// <summary>
/// Renders an input's editor as the studio does: the registered UI hint handler for the input's hint,
/// over a question step of a workflow with variables of several types.
/// </summary>
public abstract class KitchenTestContext : BunitContext, IAsyncLifetime
{
    protected const string OptionTypeName = "Midario.Lanvito.Genie.Interfaces.HumanInteraction.QuestionFromAgent.Option, Midario.Lanvito.Genie.Interfaces";

    protected readonly JsonObject Activity = new() { ["id"] = "Ask", ["type"] = "Speakeasy.SendMCQuestionToSpeakeasyIngredient" };

    protected readonly WorkflowDefinition Workflow = new()
    {
        Variables =
        [
            new() { Id = "v1", Name = "MainCourse", TypeName = OptionTypeName },
            new() { Id = "v2", Name = "Dessert", TypeName = OptionTypeName },
            new() { Id = "v3", Name = "MainCourseQuestion", TypeName = "String" },
            new() { Id = "v4", Name = "Guests", TypeName = "Int32" }
        ]
    };

    protected readonly IRenderedComponent<MudPopoverProvider> Popovers;

    protected KitchenTestContext()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddMudServices();
        Services.AddMidarioUiHints();
        Popovers = Render<MudPopoverProvider>();
    }

    // MudBlazor's services are only asynchronously disposable.
    public Task InitializeAsync() => Task.CompletedTask;

    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

    protected IRenderedComponent<IComponent> RenderEditor(string name, string typeName, string uiHint, bool isWrapped = true)
    {
        var handler = Services.GetServices<IUIHintHandler>().First(h => h.GetSupportsUIHint(uiHint));
        var context = new DisplayInputEditorContext
        {
            WorkflowDefinition = Workflow,
            Activity = Activity,
            ActivityDescriptor = new ActivityDescriptor { TypeName = "Speakeasy.SendMCQuestionToSpeakeasyIngredient" },
            InputDescriptor = new InputDescriptor { Name = name, TypeName = typeName, DisplayName = name, UIHint = uiHint, IsWrapped = isWrapped },
            UIHintHandler = handler
        };
        return Render(handler.DisplayInputEditor(context)!);
    }

    protected static IElement Button(IRenderedComponent<IComponent> cut, string text) => cut.FindAll("button").First(b => b.TextContent.Contains(text));

    /// <summary>
    /// Adds a row and waits until the table has put it into edit mode.
    /// </summary>
    protected static void AddRow(IRenderedComponent<IComponent> cut)
    {
        Button(cut, "Add Option").Click();
        cut.WaitForState(() => cut.FindAll("tbody input").Count > 0);
    }

    // A row shows its edit button first and its delete button last; a row being edited shows commit, then cancel.
    protected static void Edit(IRenderedComponent<IComponent> cut, int row) => cut.FindAll("tbody tr")[row].QuerySelector("td button")!.Click();
    protected static void Delete(IRenderedComponent<IComponent> cut, int row) => cut.FindAll("tbody tr")[row].QuerySelector("td:last-child button")!.Click();
    protected static void Commit(IRenderedComponent<IComponent> cut) => FinishEditing(cut, 0);
    protected static void Cancel(IRenderedComponent<IComponent> cut) => FinishEditing(cut, 1);

    // The table may finish a commit or cancel after the click returns, so wait until no row is being edited.
    private static void FinishEditing(IRenderedComponent<IComponent> cut, int button)
    {
        EditingRowButtons(cut)[button].Click();
        cut.WaitForState(() => cut.FindAll("tbody input").Count == 0);
    }
    private static IHtmlCollection<IElement> EditingRowButtons(IRenderedComponent<IComponent> cut) =>
        cut.FindAll("tbody tr").First(r => r.QuerySelector("input") != null).QuerySelectorAll("td:first-child button");
    protected static string Cell(IRenderedComponent<IComponent> cut, int row, int column) => cut.FindAll("tbody tr")[row].Children[column].TextContent.Trim();
}
