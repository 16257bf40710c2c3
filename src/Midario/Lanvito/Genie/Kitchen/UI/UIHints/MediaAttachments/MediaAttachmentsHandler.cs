using Elsa.Studio.Contracts;
using Microsoft.AspNetCore.Components;
using Elsa.Studio.Models;

namespace Midario.Lanvito.Genie.Kitchen.UI.UIHints.MediaAttachments;

public class MediaAttachmentsHandler : IUIHintHandler
{
    /// <summary>
    /// The match is exact and case-sensitive, so the descriptor's UI hint must be spelled exactly
    /// this way.
    /// </summary>
    public bool GetSupportsUIHint(string uiHint) => uiHint == "mediaattachmentlisteditor";

    public string? UISyntax => "Literal";

    public RenderFragment? DisplayInputEditor(DisplayInputEditorContext context)
    {
        return builder =>
        {
            builder.OpenComponent<MediaAttachments>(0);
            builder.AddAttribute(1, "EditorContext", context);
            builder.CloseComponent();
        };
    }
}
