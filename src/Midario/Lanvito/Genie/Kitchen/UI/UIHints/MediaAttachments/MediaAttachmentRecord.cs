using static Midario.Lanvito.Genie.Interfaces.HumanInteraction.MediaAttachment;

namespace Midario.Lanvito.Genie.Kitchen.UI.UIHints.MediaAttachments
{
    /// <summary>
    /// Holds one attachment row edited in the designer.
    /// </summary>
    public class MediaAttachmentRecord
    {
        public string Url { get; set; } = string.Empty;
        public string AltText { get; set; } = string.Empty;
        public MediaType Type { get; set; }
        public bool ShowInline { get; set; }
    }
}
