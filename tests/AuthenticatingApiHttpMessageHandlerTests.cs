using System.Net;
using Elsa.Studio.Backend;
using Elsa.Studio.Contracts;
using Elsa.Studio.Core.BlazorWasm.Extensions;
using Elsa.Studio.Extensions;
using Elsa.Studio.Workflows.Extensions;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.DependencyInjection;
using Midario.Genie.Kitchen.Login.BlazorWasm.Extensions;
using Midario.Genie.Kitchen.Login.HttpMessageHandlers;

namespace Kitchen.Tests;

public class AuthenticatingApiHttpMessageHandlerTests
{
    /// <summary>
    /// Makes the studio's first backend call with the backend client set up as Program does.
    /// </summary>
    private static async Task<HttpRequestMessage> FirstBackendCall(string? token)
    {
        var backend = new RecordingHandler();
        var services = new ServiceCollection()
            .AddSingleton<IAccessTokenProvider>(new TokenProvider(token))
            .AddCore()
            .AddWorkflowsModule()
            .AddRemoteBackend(client => client.AuthenticationHandler = typeof(AuthenticatingApiHttpMessageHandler),
                options => options.Url = new Uri("http://localhost:5001/elsa/api"))
            .AddAzureLoginModule();
        // This uses the same client name, so it only swaps the innermost handler. The recorder
        // gets the request after the authentication handler has run, and nothing goes over the
        // network.
        services.AddHttpClient(RemoteBackend.HttpClientName).ConfigurePrimaryHttpMessageHandler(() => backend);

        // The startup task runner is the RemoteBackend, whose startup call fetches the activity
        // descriptors; that is the request recorded.
        await services.BuildServiceProvider().GetRequiredService<IStartupTaskRunner>().RunStartupTasksAsync();
        return backend.Request!;
    }

    [Fact]
    public async Task SendsTheSignedInUsersTokenAsBearer()
    {
        var request = await FirstBackendCall("token-1");
        Assert.Equal("Bearer token-1", request.Headers.Authorization?.ToString());
    }

    [Fact]
    public async Task SendsTheCallWithoutATokenWhenNobodyIsSignedIn()
    {
        var request = await FirstBackendCall(null);
        // The base address has no trailing slash, and the path is joined on as text, so
        // "/elsa/api" survives instead of losing its last segment.
        Assert.Equal("http://localhost:5001/elsa/api/descriptors/activities", request.RequestUri?.ToString());
        Assert.Null(request.Headers.Authorization);
    }

    private class TokenProvider(string? token) : IAccessTokenProvider
    {
        /// <summary>
        /// A missing token is reported the way a signed-out user is: a redirect to login is
        /// required.
        /// </summary>
        public ValueTask<AccessTokenResult> RequestAccessToken() => new(token == null
            ? new AccessTokenResult(AccessTokenResultStatus.RequiresRedirect, null!, "authentication/login", null)
            : new AccessTokenResult(AccessTokenResultStatus.Success, new AccessToken { Value = token }, null, null));

        public ValueTask<AccessTokenResult> RequestAccessToken(AccessTokenRequestOptions options) => RequestAccessToken();
    }

    private class RecordingHandler : HttpMessageHandler
    {
        public HttpRequestMessage? Request { get; private set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Request = request;
            // An empty JSON array deserializes as an empty descriptor list, so the startup call
            // succeeds.
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("[]") });
        }
    }
}
