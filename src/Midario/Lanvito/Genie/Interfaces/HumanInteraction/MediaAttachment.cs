namespace Midario.Lanvito.Genie.Interfaces.HumanInteraction;

/// <summary>
/// A picture, video or document shown with a message to the person the workflow talks to.
/// </summary>
public class MediaAttachment
{
    public string Url { get; set; } = string.Empty;
    public string AltText { get; set; } = string.Empty;
    public MediaType Type { get; set; }
    public bool ShowInline { get; set; }

    public enum MediaType
    {
        Image,
        Video,
        Pdf
    }
}
