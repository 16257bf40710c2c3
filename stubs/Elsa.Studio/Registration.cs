// Stand-in for the Elsa Studio host's registration calls and its remote backend client.
// The dashboard, the workflow designer canvas and workflow contexts are not rebuilt: their calls register nothing.
using System.Net.Http.Json;
using Elsa.Api.Client.Resources.ActivityDescriptors.Models;
using Elsa.Api.Client.Resources.WorkflowDefinitions.Models;
using Elsa.Studio.Backend;
using Elsa.Studio.Contracts;
using Elsa.Studio.Models;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using MudBlazor.Services;

namespace Elsa.Studio.Backend
{
    /// <summary>
    /// Every backend call goes through the named client that AddRemoteBackend configures.
    /// </summary>
    public class RemoteBackend(IHttpClientFactory httpClientFactory) : IStartupTaskRunner
    {
        public const string HttpClientName = "ElsaBackend";

        public List<ActivityDescriptor> ActivityDescriptors { get; private set; } = new();
        public string? Error { get; private set; }

        public async Task RunStartupTasksAsync() =>
            ActivityDescriptors = await SendAsync<List<ActivityDescriptor>>(HttpMethod.Get, "descriptors/activities") ?? new();

        public Task<List<WorkflowDefinition>?> ListWorkflowDefinitionsAsync() => SendAsync<List<WorkflowDefinition>>(HttpMethod.Get, "workflow-definitions");

        public Task<WorkflowDefinition?> SaveWorkflowDefinitionAsync(WorkflowDefinition definition) => SendAsync<WorkflowDefinition>(HttpMethod.Post, "workflow-definitions", definition);

        private async Task<T?> SendAsync<T>(HttpMethod method, string path, object? body = null)
        {
            try
            {
                var client = httpClientFactory.CreateClient(HttpClientName);
                // The configured Url may have no trailing slash, so the path is joined onto it as text.
                using var request = new HttpRequestMessage(method, $"{client.BaseAddress?.ToString().TrimEnd('/')}/{path}");
                if (body != null) request.Content = JsonContent.Create(body, options: DisplayInputEditorContext.SerializerOptions);
                using var response = await client.SendAsync(request);
                response.EnsureSuccessStatusCode();
                Error = null;
                return await response.Content.ReadFromJsonAsync<T>(DisplayInputEditorContext.SerializerOptions);
            }
            catch (Exception e)
            {
                Error = $"Backend call {method} {path} failed: {e.Message}";
                return default;
            }
        }
    }
}

namespace Elsa.Studio.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddCore(this IServiceCollection services) =>
            services.AddMudServices().AddSingleton<IStartupTaskRunner>(sp => sp.GetRequiredService<RemoteBackend>());

        public static IServiceCollection AddUIHintHandler<T>(this IServiceCollection services) where T : class, IUIHintHandler =>
            services.AddSingleton<IUIHintHandler, T>();
    }
}

namespace Elsa.Studio.Shell.Extensions
{
    public record DefaultBranding(string ProductName = "Elsa Studio", string ProductVersion = "", string ProductIconUrl = "", string StyleSheet = "") : IBrandingService;

    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddShell(this IServiceCollection services) =>
            services.AddSingleton<IBrandingService>(new DefaultBranding());
    }
}

namespace Elsa.Studio.Core.BlazorWasm.Extensions
{
    public class BackendOptions
    {
        public Uri? Url { get; set; }
    }

    public class BackendApiConfig
    {
        public Type? AuthenticationHandler { get; set; }
        public Action<IServiceProvider, HttpClient>? ConfigureHttpClient { get; set; }
    }

    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddRemoteBackend(this IServiceCollection services, Action<BackendApiConfig> configureClient, Action<BackendOptions> configureOptions)
        {
            var config = new BackendApiConfig();
            configureClient(config);
            services.Configure(configureOptions);
            var client = services.AddHttpClient(RemoteBackend.HttpClientName, (sp, httpClient) =>
            {
                httpClient.BaseAddress = sp.GetRequiredService<IOptions<BackendOptions>>().Value.Url;
                config.ConfigureHttpClient?.Invoke(sp, httpClient);
            });
            if (config.AuthenticationHandler != null)
                client.AddHttpMessageHandler(sp => (DelegatingHandler)sp.GetRequiredService(config.AuthenticationHandler));
            return services;
        }
    }
}

namespace Elsa.Studio.Workflows.Extensions
{
    using Elsa.Studio.Workflows.Domain.Contracts;

    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// The backend's activity descriptors and workflow definitions, which the shell's page shows.
        /// </summary>
        public static IServiceCollection AddWorkflowsModule(this IServiceCollection services) => services.AddSingleton<RemoteBackend>();

        public static IServiceCollection AddActivityPortProvider<T>(this IServiceCollection services) where T : class, IActivityPortProvider =>
            services.AddSingleton<IActivityPortProvider, T>();
    }
}

namespace Elsa.Studio.Workflows.Designer.Extensions
{
    public static class RootComponentMappingCollectionExtensions
    {
        public static void RegisterCustomElsaStudioElements(this RootComponentMappingCollection rootComponents)
        {
        }
    }
}

namespace Elsa.Studio.Dashboard.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddDashboardModule(this IServiceCollection services) => services;
    }
}

namespace Elsa.Studio.WorkflowContexts.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddWorkflowContextsModule(this IServiceCollection services) => services;
    }
}
