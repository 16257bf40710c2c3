using Microsoft.Extensions.DependencyInjection;
using Midario.Genie.Kitchen.Login.HttpMessageHandlers;

namespace Midario.Genie.Kitchen.Login.BlazorWasm.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the handler that puts the Azure sign-in token on backend calls.
    /// </summary>
    public static IServiceCollection AddAzureLoginModule(this IServiceCollection services)
    {
        return services.AddTransient<AuthenticatingApiHttpMessageHandler>();
    }
}
