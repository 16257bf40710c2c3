using System.Text.Json;
using System.Text.Json.Nodes;
using Bunit;
using Microsoft.AspNetCore.Components;

namespace Kitchen.Tests;

public class MediaAttachmentsTests : KitchenTestContext
{
    /// <summary>
    /// This is a wrapped input: the list sits under expression.value with a Literal type, stored
    /// under the camelCase input name.
    /// </summary>
    public MediaAttachmentsTests() => Activity["mediaAttachments"] = new JsonObject
    {
        ["typeName"] = "Object",
        ["expression"] = new JsonObject
        {
            ["type"] = "Literal",
            ["value"] = JsonNode.Parse("""[{"url":"menu.pdf","altText":"Menu","type":"Pdf","showInline":false},{"url":"dish.png","altText":"Dish","type":"Image","showInline":true}]""")
        }
    };

    private JsonArray Saved => Activity["mediaAttachments"]!["expression"]!["value"]!.AsArray();
    private IEnumerable<string> SavedUrls => Saved.Select(a => a!["url"]!.ToString());

    private IRenderedComponent<IComponent> RenderEditor() => RenderEditor("MediaAttachments", "Object", "mediaattachmentlisteditor");

    [Fact]
    public void ListsTheStoredAttachmentsAndSavesTheWholeListWhenOneIsAdded()
    {
        var cut = RenderEditor();
        Assert.Equal(2, cut.FindAll("tbody tr").Count);

        AddRow(cut);
        cut.Find("tbody input").Change("clip.mp4");
        Commit(cut);

        Assert.Equal(["menu.pdf", "dish.png", "clip.mp4"], SavedUrls);
        // The attachment type must be saved as its name, not as a number.
        Assert.Equal(JsonValueKind.String, Saved[0]!["type"]!.GetValueKind());
        // A row added with only its URL set is saved with type Image.
        Assert.Equal("Image", Saved[2]!["type"]!.ToString());
    }

    [Fact]
    public void DeleteSavesTheShorterList()
    {
        var cut = RenderEditor();
        Delete(cut, 0);
        Assert.Equal(["dish.png"], SavedUrls);
    }

    [Fact]
    public void CancellingANewRowRemovesIt()
    {
        var cut = RenderEditor();
        AddRow(cut);
        Cancel(cut);
        Assert.Equal(2, cut.FindAll("tbody tr").Count);
        Assert.Equal(["menu.pdf", "dish.png"], SavedUrls);
    }

    [Fact]
    public void CancellingAnEditRestoresTheRow()
    {
        var cut = RenderEditor();
        Edit(cut, 0);
        cut.Find("tbody input").Change("other.pdf");
        Cancel(cut);
        Assert.Equal("menu.pdf", Cell(cut, 0, 1));
    }
}
