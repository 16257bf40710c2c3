/*
 * Tests the typed variable picker editor for activity inputs. Each test renders it through the
 * shared test context, then either opens the dropdown and clicks a choice to check what lands in
 * the activity JSON, or seeds that JSON first and checks the text the select shows. An input whose
 * type matches the variable type stores the variable itself, while an input of another type stores
 * a Liquid expression naming it.
 */
using System.Text.Json.Nodes;
using Bunit;
using Microsoft.AspNetCore.Components;

namespace Kitchen.Tests;

public class TypedVariableSelectorTests : KitchenTestContext
{
    /// <summary>
    /// A generic variable type over the option type, so the picker for this input lists the option
    /// variables.
    /// </summary>
    private const string AnswerTypeName = "Elsa.Workflows.Memory.Variable`1[[" + OptionTypeName + "]]";

    private IRenderedComponent<IComponent> RenderPicker(string name, string typeName) => RenderEditor(name, typeName, "typed-variable-picker");

    private List<AngleSharp.Dom.IElement> OpenChoices(IRenderedComponent<IComponent> cut)
    {
        cut.Find("div.mud-select .mud-input-control").Click();
        // The items are looked up through Popovers, not in cut, and only exist after the click
        // above opens the list.
        return Popovers.FindAll(".mud-list-item").ToList();
    }

    private static JsonObject Wrapped(string typeName, string type, JsonNode value) =>
        new() { ["typeName"] = typeName, ["expression"] = new JsonObject { ["type"] = type, ["value"] = value } };

    [Fact]
    public void OffersTheWorkflowsOptionVariablesAndStoresTheChosenVariable()
    {
        var cut = RenderPicker("Answer", AnswerTypeName);
        var choices = OpenChoices(cut);
        Assert.Equal(["Dessert", "MainCourse"], choices.Select(c => c.TextContent.Trim()));

        // Index 1 is MainCourse, following the order asserted above.
        choices[1].Click();

        // The select hands on its value asynchronously.
        cut.WaitForAssertion(() => Assert.NotNull(Activity["answer"]));
        var stored = Activity["answer"]!["expression"]!["value"]!;
        Assert.Equal("v1", stored["id"]!.ToString());
        Assert.Equal("MainCourse", stored["name"]!.ToString());
    }

    [Fact]
    public void AnInputOfAnotherTypeStoresALiquidExpression()
    {
        var cut = RenderPicker("Question", "String");
        // Single also asserts that a String input offers just one variable.
        OpenChoices(cut).Single().Click();

        cut.WaitForAssertion(() => Assert.NotNull(Activity["question"]));
        var expression = Activity["question"]!["expression"]!;
        Assert.Equal("Liquid", expression["type"]!.ToString());
        Assert.Equal("{{ Variables.MainCourseQuestion }}", expression["value"]!.ToString());
    }

    [Theory]
    [InlineData("question", "String", "Liquid", "\"{{ Variables.MainCourseQuestion }}\"", "MainCourseQuestion")]
    [InlineData("answer", AnswerTypeName, "Literal", """{"id":"v2","name":"Renamed","typeName":"Option"}""", "Dessert")]
    [InlineData("question", "String", "Literal", "\"Hello\"", "")]
    public void ShowsTheStoredChoice(string name, string typeName, string expressionType, string storedValue, string shown)
    {
        Activity[name] = Wrapped(typeName, expressionType, JsonNode.Parse(storedValue)!);
        var cut = RenderPicker(name, typeName);
        // A missing value attribute falls back to an empty string, which the plain Literal case
        // expects.
        Assert.Equal(shown, cut.Find("div.mud-select input").GetAttribute("value") ?? "");
    }
}
