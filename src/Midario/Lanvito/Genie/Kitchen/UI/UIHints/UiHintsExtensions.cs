/*
 * Registers the custom UI hint handlers for media attachments, question choices and typed variable
 * selectors with Elsa Studio, and returns the collection for chaining.
 */
using Midario.Lanvito.Genie.Kitchen.UI.UIHints.MediaAttachments;
using Midario.Lanvito.Genie.Kitchen.UI.UIHints.QuestionChoices;
using Midario.Lanvito.Genie.Kitchen.UI.UIHints.TypedVariableSelector;

namespace Midario.Lanvito.Genie.Kitchen.UI.UIHints;

using Elsa.Studio.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Elsa.Studio.Workflows.Extensions;
using Elsa.Studio.Workflows.UI.Contracts;

public static class UiHintsExtensions
{
    public static IServiceCollection AddMidarioUiHints(this IServiceCollection services)
    {
        services
            .AddUIHintHandler<MediaAttachmentsHandler>()
            .AddUIHintHandler<QuestionChoicesHandler>()
            .AddUIHintHandler<TypedVariableSelectorHandler>();
        // Question choices also get an activity port provider, which is registered separately from
        // the hint handlers.
        services.AddActivityPortProvider<QuestionChoicesPortProvider>();
        
        return services;
    }
}
