using System.Text.Json.Nodes;
using Bunit;
using Elsa.Api.Client.Resources.ActivityDescriptors.Models;
using Elsa.Studio.Workflows.Domain.Contexts;
using Elsa.Studio.Workflows.Domain.Contracts;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Kitchen.Tests;

public class QuestionChoicesTests : KitchenTestContext
{
    private void StoreOptions(params string[] keys) =>
        Activity["options"] = new JsonArray(keys.Select(k => (JsonNode)new JsonObject { ["key"] = k, ["displayText"] = k, ["styleHint"] = "Primary" }).ToArray());

    private IEnumerable<string> SavedKeys => Activity["options"]!.AsArray().Select(o => o!["key"]!.ToString());

    /// <summary>
    /// The options list is stored directly under "options", not inside an expression.
    /// </summary>
    private IRenderedComponent<IComponent> RenderEditor() => RenderEditor("Options", "Object", "questionchoicelisteditor", isWrapped: false);

    private IEnumerable<string> Paths()
    {
        // Single: exactly one registered port provider must claim this activity, otherwise the
        // test throws.
        var context = new PortProviderContext(new ActivityDescriptor { TypeName = Activity["type"]!.ToString() }, Activity);
        var provider = Services.GetServices<IActivityPortProvider>().Single(p => p.GetSupportsActivityType(context));
        return provider.GetPorts(context).Select(p => p.Name);
    }

    [Fact]
    public void ListsTheStoredOptionsAndSavesTheListWhenOneIsAdded()
    {
        StoreOptions("Fish", "Pasta");
        var cut = RenderEditor();
        Assert.Equal(2, cut.FindAll("tbody tr").Count);

        AddRow(cut);
        Commit(cut);

        Assert.Equal(["Fish", "Pasta", "Option 3"], SavedKeys);
    }

    [Fact]
    public void GivesOnePathPerOptionKeyThenNoResponse()
    {
        StoreOptions("Fish", "Pasta");
        // There is one path per option key, in order, and "No Response" always comes last.
        Assert.Equal(["Fish", "Pasta", "No Response"], Paths());
    }

    [Fact]
    public void AddingAfterADeleteGivesAnUnusedKey()
    {
        // New keys are "Option N" with an N no stored key uses. After "Option 2" is deleted from
        // three options, the next key is "Option 4", not a second "Option 3".
        StoreOptions("Option 1", "Option 2", "Option 3");
        var cut = RenderEditor();
        Delete(cut, 1);
        AddRow(cut);
        Commit(cut);

        Assert.Equal(["Option 1", "Option 3", "Option 4"], SavedKeys);
    }

    [Theory]
    [InlineData("true")]
    [InlineData("\"True\"")]
    public void AllowingFreeResponseAddsItsPath(string allowFreeResponse)
    {
        StoreOptions("Fish");
        Activity["allowFreeResponse"] = JsonNode.Parse(allowFreeResponse);
        Assert.Equal(["Fish", "FreeResponse", "No Response"], Paths());
    }

    [Fact]
    public void NoOptionsAndNoFreeResponseGiveSuccess()
    {
        Activity["allowFreeResponse"] = false;
        // With no options and no free response, the only other path is "Success".
        Assert.Equal(["Success", "No Response"], Paths());
    }

    [Fact]
    public void UnreadableOptionsGiveNoOptionPaths()
    {
        // A value that is not a list counts as no options, not as an error.
        Activity["options"] = "not a list";
        Assert.Equal(["Success", "No Response"], Paths());
    }

    [Fact]
    public void CancellingAnEditRestoresTheRow()
    {
        StoreOptions("Fish");
        var cut = RenderEditor();
        Edit(cut, 0);
        cut.Find("tbody input").Change("Meat");
        Cancel(cut);

        Assert.Equal("Fish", Cell(cut, 0, 1));
        Assert.Equal(["Fish"], SavedKeys);
    }

    [Fact]
    public void DeleteSavesTheShorterList()
    {
        StoreOptions("Fish", "Pasta");
        var cut = RenderEditor();
        Delete(cut, 0);
        Assert.Equal(["Pasta"], SavedKeys);
    }
}
