/*
 * Edits a list of question answer options held as JSON in a workflow input, through inline rows of
 * a MudTable. Each time parameters arrive, the stored value is parsed into Option objects and
 * copied into editable OptionRecord rows. Adding, committing, cancelling and deleting rows change
 * Items; saves map the rows back to Option and write the whole list through EditorContext. Two
 * fields remember the row being added and a snapshot of the row being edited, and the add button
 * stays disabled while either is set.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Elsa.Studio.Components;
using Elsa.Studio.Models;
using Elsa.Studio.UIHints.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Elsa.Studio.Workflows.Domain.Contracts;
using Elsa.Studio.Workflows.Domain.Models;
using Midario.Lanvito.Genie.Interfaces.HumanInteraction.QuestionFromAgent;
using System;

namespace Midario.Lanvito.Genie.Kitchen.UI.UIHints.QuestionChoices
{
    public partial class QuestionChoicesEditor : StudioComponentBase
    {
        private readonly string[] _uiSyntaxes = { "Literal", "Object" };
        /// <summary>
        /// Copy of a row's values taken when editing starts, read back on cancel to restore the
        /// row.
        /// </summary>
        private OptionRecord? _optionBeingEdited;
        /// <summary>
        /// Row created by OnAddClicked that has not been committed yet; cancelling removes it from
        /// Items.
        /// </summary>
        private OptionRecord? _optionBeingAdded;
        private MudTable<OptionRecord>? _table;
        private ICollection<OptionRecord> Items { get; set; } = new List<OptionRecord>();
        
        [Parameter] public DisplayInputEditorContext EditorContext { get; set; } = default!;

        [CascadingParameter] private ExpressionDescriptorProvider ExpressionDescriptorProvider { get; set; } = default!;

        /// <summary>
        /// Allows one row to be added or edited at a time.
        /// </summary>
        private bool DisableAddButton => _optionBeingEdited != null || _optionBeingAdded != null;

        protected override void OnParametersSet()
        {
            // Replaces the rows from the stored value on every parameter update.
            Items = GetItems();
        }

        private ICollection<OptionRecord> GetItems()
        {
            var value = EditorContext.GetObjectValueOrDefault();
            Console.WriteLine("Parsing Question Choices json: " + value);
            return ParseJson(value).Select(Map).ToList();
        }

        private IEnumerable<Option> ParseJson(string? json)
        {
            var options = new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            };

            options.Converters.Add(new JsonStringEnumConverter());
            // Enum values are read as strings and properties as camelCase; a factory for an empty
            // list is passed as the fallback value.
            return JsonParser.ParseJson(json, () => new List<Option>(), options);
        }

        private IEnumerable<OptionStyleHints> GetStyleHints()
        {
            // Every defined style hint value.
            return Enum.GetValues<OptionStyleHints>();
        }

        /// <summary>
        /// This overload and the one below copy the same three fields in opposite directions, so a
        /// load and save round trip keeps Key, DisplayText and StyleHint.
        /// </summary>
        private OptionRecord Map(Option option) => new()
        {
            Key = option.Key,
            DisplayText = option.DisplayText,
            StyleHint = option.StyleHint
        };
        private Option Map(OptionRecord optionRecord) => new()
        {
            Key = optionRecord.Key,
            DisplayText = optionRecord.DisplayText,
            StyleHint = optionRecord.StyleHint
        };

        private Task SaveChangesAsync()
        {
            // The whole list is written, not only the changed row.
            var value = Items.Select(Map).ToList();

            return EditorContext.UpdateValueAsync(value);
        }

        private async void OnRowEditCommitted(object data)
        {
            // Clearing both fields ends add or edit mode and re-enables the add button.
            _optionBeingAdded = null;
            _optionBeingEdited = null;
            
            await SaveChangesAsync();
            
            StateHasChanged();
        }

        private void OnRowEditPreview(object obj)
        {
            var optionRecord = (OptionRecord)obj;

            // A new object rather than a reference, so edits made in place on the row leave the
            // snapshot unchanged.
            _optionBeingEdited = new OptionRecord
            {
                Key = optionRecord.Key,
                DisplayText = optionRecord.DisplayText,
                StyleHint = optionRecord.StyleHint
            };
            StateHasChanged();
        }

        private async void OnRowEditCancel(object obj)
        {
            // For a new row, cancelling removes it and saves the list again.
            if(_optionBeingAdded != null)
            {
                Items.Remove(_optionBeingAdded);
                await SaveChangesAsync();
                _optionBeingAdded = null;
                StateHasChanged();
                return;
            }
            
            var optionRecord = (OptionRecord)obj;
            
            // With no snapshot, the fields fall back to empty text and the enum default.
            optionRecord.DisplayText = _optionBeingEdited?.DisplayText ?? "";
            optionRecord.Key = _optionBeingEdited?.Key ?? "";
            optionRecord.StyleHint = _optionBeingEdited?.StyleHint ?? default;
            
            _optionBeingEdited = null;
            
            StateHasChanged();
        }

        private async Task OnDeleteClicked(OptionRecord optionRecord)
        {
            Items.Remove(optionRecord);
            await SaveChangesAsync();
        }

        private void OnAddClicked()
        {
            // The default key counts from the current size and skips keys in use, so after a delete
            // it does not repeat one, e.g. keys "Option 1" and "Option 3" with two rows give "Option 4".
            var number = Items.Count + 1;
            while (Items.Any(i => i.Key == $"Option {number}")) number++;
            var optionRecord = new OptionRecord() { Key = $"Option {number}", DisplayText = "", StyleHint = default };

            Items.Add(optionRecord);
            _optionBeingAdded = optionRecord;
                
            // The short delay lets the render that shows the new row happen before the table is
            // put into edit mode on it, and InvokeAsync runs that step on the component's
            // dispatcher.
            Task.Delay(1).ContinueWith(_ => InvokeAsync(() =>
            {
                _table?.SetEditingItem(optionRecord);
                StateHasChanged();
            }));
        }
    }
}
