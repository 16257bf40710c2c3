/*
 * Edits a list of media attachments as an Elsa Studio input, shown as editable rows in a MudTable.
 * The editor context's value is parsed as camel-case JSON with enums as strings, and each
 * attachment is mapped to a record that the table edits. After every commit, delete or cancelled
 * add, the whole list is mapped back and written through UpdateValueAsync. Two fields track the
 * row being added and a snapshot of the row being edited. While either is set, adding is disabled,
 * and cancelling an edit restores the row from the snapshot.
 */
using System.Text.Json.Serialization;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Elsa.Studio.Components;
using Elsa.Studio.Models;
using Elsa.Studio.UIHints.Helpers;
using Elsa.Studio.Workflows.Domain.Models;
using Midario.Lanvito.Genie.Interfaces.HumanInteraction;
using static Midario.Lanvito.Genie.Interfaces.HumanInteraction.MediaAttachment;

namespace Midario.Lanvito.Genie.Kitchen.UI.UIHints.MediaAttachments
{
    public partial class MediaAttachments : StudioComponentBase
    {
        [Parameter] public DisplayInputEditorContext EditorContext { get; set; } = default!;
        [CascadingParameter] private ExpressionDescriptorProvider ExpressionDescriptorProvider { get; set; } = default!;

        private readonly string[] _uiSyntaxes =
        [
            "Literal",
            "Object"
        ];

        private MediaAttachmentRecord? _attachmentBeingEdited = null;
        private MediaAttachmentRecord? _attachmentBeingAdded = null;
        /// <summary>
        /// Either field being set means an add or edit is in progress, so only one can be open at a
        /// time.
        /// </summary>
        private bool DisableAddButton => _attachmentBeingEdited != null || _attachmentBeingAdded != null;

        private MudTable<MediaAttachmentRecord>? _table;
        public ICollection<MediaAttachmentRecord> Items { get; set; } = new List<MediaAttachmentRecord>();
        protected override void OnParametersSet()
        {
            // Items is rebuilt from the stored value each time parameters are set, which replaces
            // the record instances the table holds.
            Items = GetItems();
        }

        private ICollection<MediaAttachmentRecord> GetItems()
        {
            var value = EditorContext.GetObjectValueOrDefault()!;
            Console.WriteLine($"Parsing MediaAttachments json: {value}");

            return ParseJson(value).Select(Map).ToList();
        }

        /// <summary>
        /// The lambda supplies an empty list as the default passed to JsonParser.
        /// </summary>
        private IEnumerable<MediaAttachment> ParseJson(string json) => JsonParser.ParseJson(json, () => new List<MediaAttachment>(), new JsonSerializerOptions {PropertyNamingPolicy = JsonNamingPolicy.CamelCase, Converters = {new JsonStringEnumConverter()}});

        private IEnumerable<MediaType> GetMediaAttachmentTypes()
        {
            // Only these three media types are offered for selection.
            return [MediaType.Image, MediaType.Video, MediaType.Pdf];
        }
        
        private MediaAttachmentRecord Map(MediaAttachment ma)
        {
            return new MediaAttachmentRecord
            {
                AltText = ma.AltText,
                ShowInline = ma.ShowInline,
                Type = ma.Type,
                Url = ma.Url
            };
        }

        private MediaAttachment Map(MediaAttachmentRecord maRecord)
        {
            return new MediaAttachment
                   {
                       AltText = maRecord.AltText,
                       ShowInline = maRecord.ShowInline,
                       Type = maRecord.Type,
                       Url = maRecord.Url
                   };
        }

        private async Task SaveChangesAsync()
        {
            // The full list is written each time, not just the changed row.
            var mediaAttachments = Items.Select(Map).ToList();

            await EditorContext.UpdateValueAsync(mediaAttachments);
        }

        private async void OnRowEditCommitted(object data)
        {
            // Both fields are cleared before saving so the add button is enabled again after the
            // commit.
            _attachmentBeingAdded = null;
            _attachmentBeingEdited = null;
            await SaveChangesAsync();
            StateHasChanged();
        }
        
        private void OnRowEditPreview(object obj)
        {
            var maRecord = (MediaAttachmentRecord)obj;
            // A separate copy is taken so that later in-place edits to the row do not change the
            // snapshot that OnRowEditCancel restores from.
            _attachmentBeingEdited = new MediaAttachmentRecord {AltText = maRecord.AltText, Url = maRecord.Url, Type = maRecord.Type, ShowInline = maRecord.ShowInline};
            StateHasChanged();
        }
        
        private async void OnRowEditCancel(object obj)
        {
            // A cancelled new row is removed and the list is saved again, because OnAddClicked
            // already put it in Items.
            if (_attachmentBeingAdded != null)
            {
                Items.Remove(_attachmentBeingAdded);
                await SaveChangesAsync();
                _attachmentBeingAdded = null;
                StateHasChanged();
            }
            else
            {
                var maRecord = (MediaAttachmentRecord)obj;
                // Without a snapshot the row falls back to empty strings and Image, while
                // ShowInline keeps its current value.
                maRecord.AltText = _attachmentBeingEdited?.AltText ?? "";
                maRecord.Url = _attachmentBeingEdited?.Url ?? "";
                maRecord.Type = _attachmentBeingEdited?.Type ?? MediaType.Image;
                maRecord.ShowInline = _attachmentBeingEdited?.ShowInline ?? maRecord.ShowInline;
                _attachmentBeingEdited = null;
                StateHasChanged();
            }
        }

        private async Task OnDeleteClicked(MediaAttachmentRecord maRecord)
        {
            // A delete is saved at once, with no confirmation step.
            Items.Remove(maRecord);
            await SaveChangesAsync();
        }

        private void OnAddClicked()
        {
            var mediaAttachment = new MediaAttachmentRecord
            {
                Url = "",
                AltText = "",
                ShowInline = true,
                Type = MediaType.Image
            };

            Items.Add(mediaAttachment);
            _attachmentBeingAdded = mediaAttachment;

            // The one-millisecond delay lets the new row render before the table is put into edit
            // mode on it. InvokeAsync moves that call back onto the component's dispatcher,
            // because the continuation runs on another thread.
            Task.Delay(1)
                .ContinueWith(_ =>
                {
                    InvokeAsync(() =>
                    {
                        _table!.SetEditingItem(mediaAttachment);
                        StateHasChanged();
                    });
                });
        }
    }
}
