/*
 * Starts the Blazor WebAssembly Elsa Studio client. It registers the shell, a remote Elsa backend,
 * login, dashboard and workflow modules, custom UI hints, MSAL sign-in and branding, then builds
 * the host. A local function maps the browser's host name to a configured backend URL, and both
 * the HTTP client and the backend options use it. Startup tasks are awaited before the host runs.
 */
using Elsa.Studio.Contracts;
using Elsa.Studio.Core.BlazorWasm.Extensions;
using Elsa.Studio.Dashboard.Extensions;
using Elsa.Studio.Extensions;
using Elsa.Studio.Shell;
using Elsa.Studio.Shell.Extensions;
using Elsa.Studio.WorkflowContexts.Extensions;
using Elsa.Studio.Workflows.Designer.Extensions;
using Elsa.Studio.Workflows.Extensions;
using Elsa.Studio.Workflows.UI.Contracts;
using Midario.Genie.Kitchen.Login.BlazorWasm.Extensions;
using Midario.Genie.Kitchen.Login.HttpMessageHandlers;
using Midario.Lanvito.Genie.Kitchen.UI.Genie;
using  Midario.Lanvito.Genie.Kitchen.UI.UIHints;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Authentication.WebAssembly.Msal;
using Microsoft.Authentication.WebAssembly.Msal.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MudBlazor.Services;

namespace Midario.Lanvito.Genie.Kitchen.UI;
internal class Program
{
    private static async Task Main(string[] args)
    {
        var builder = WebAssemblyHostBuilder.CreateDefault(args);
        var configuration = builder.Configuration;
        
        builder.RootComponents.Add<App>("#app");
        builder.RootComponents.Add<HeadOutlet>("head::after");

        // Register custom Elsa Studio elements.
        builder.RootComponents.RegisterCustomElsaStudioElements();

        // Add core modules.
        builder.Services.AddCore();
        builder.Services.AddShell();

        // Picks the backend URL by checking the base address host against prefixes in order, and
        // the first match wins. If none matches, Backend:DefaultUrl is used. For example, a host
        // starting with stg-k yields Backend:StgUrl, and localhost matches the local prefix.
        // Because this is a function, it is evaluated again on every call.
        Func<string> GetLampUrlFunc= () =>
        {
            var currentBaseUrl = new Uri(builder.HostEnvironment.BaseAddress);

            var url = configuration.GetValue<string>("Backend:DefaultUrl") ?? "NOTFOUNDINCONFIG";

            if (currentBaseUrl.Host.StartsWith("local")) url = configuration.GetValue<string>("Backend:LocalUrl") ?? "NOTFOUNDINCONFIG";
            else if (currentBaseUrl.Host.StartsWith("dev2-k")) url = configuration.GetValue<string>("Backend:Dev2Url") ?? "NOTFOUNDINCONFIG";
            else if (currentBaseUrl.Host.StartsWith("stg-k")) url = configuration.GetValue<string>("Backend:StgUrl") ?? "NOTFOUNDINCONFIG";
            else if (currentBaseUrl.Host.StartsWith("prod-k")) url = configuration.GetValue<string>("Backend:ProdUrl") ?? "NOTFOUNDINCONFIG";

            return url;
        };
        
        builder.Services.AddRemoteBackend(elsaClient =>
        {
            // Requests from the Elsa API client pass through this message handler type.
            elsaClient.AuthenticationHandler = typeof(AuthenticatingApiHttpMessageHandler);
            elsaClient.ConfigureHttpClient = (sp, client) =>
            {
                // Runs when the client is configured, so each configured client gets the
                // host-based URL.
                client.BaseAddress = new Uri(GetLampUrlFunc());
            };
        }, options =>
        {
            configuration.GetSection("Backend").Bind(options);
            // This is set after binding, so it overwrites any Url value bound from the Backend
            // section with the host-based address.
            options.Url = new Uri(GetLampUrlFunc());
        });

       
        builder.Services.AddAzureLoginModule();
        
        // Add modules.
        builder.Services.AddDashboardModule(); // Use this instead of CMS to only provide a management UI without UI extensions for workflows.
        builder.Services.AddWorkflowsModule(); // Use this instead of Elsa to only provide a workflows designer without UI extensions for workflows.

        // Add custom UI hint handlers.
        builder.Services.AddMidarioUiHints();

        // Add workflow contexts module.
        builder.Services.AddWorkflowContextsModule();

        // Add Identity Management and Security Core
        builder.Services.AddMsalAuthentication<RemoteAuthenticationState, RemoteUserAccount>(options =>
        {
            options.ProviderOptions.Authentication = new MsalAuthenticationOptions()
            {
                Authority = "https://login.microsoftonline.com/YOUR_TENANT_ID",
                ClientId  = "YOUR_CLIENT_ID",
                ValidateAuthority = true,
            };
 
            // These scopes are appended to the default access token scopes: sign-in, refresh,
            // profile, email and the kitchen API edit scope.
            new List<string>
            {
                "openid", "offline_access", "profile", "email",
                "https://kitchen.example/api/Kitchen.BasicEdit"
            }
            
                .ForEach((s) => options.ProviderOptions.DefaultAccessTokenScopes.Add(s));

            // Sign-in uses a full-page redirect. The MSAL token cache lives in localStorage, so it
            // survives reloads and is shared across tabs.
            options.ProviderOptions.LoginMode = "redirect";
            options.ProviderOptions.Cache.CacheLocation = "localStorage";
        } );

        // Because this registration comes after the modules, a single resolved IBrandingService is
        // this one, since the container returns the last registration.
        builder.Services.AddSingleton<IBrandingService>(sp => new Brand());
        builder.Services.AddSingleton<IActivityDisplaySettingsProvider, LampActivityDisplaySettingsProvider>();

        var host = builder.Build();

        // Run startup tasks (if any).
        await host.Services.GetRequiredService<IStartupTaskRunner>().RunStartupTasksAsync();
        // Startup tasks are awaited first, so they finish before the app starts running.
        await host.RunAsync();
    }
}
