// Stand-in for the Lamp server's workflow API: activity descriptors and workflow definitions from the
// JSON files beside it, saved definitions kept in memory.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCors(cors => cors.AddDefaultPolicy(policy => policy.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));
var app = builder.Build();
app.UseCors();
app.Use(async (context, next) =>
{
    var bearer = context.Request.Headers.Authorization.ToString().StartsWith("Bearer ");
    app.Logger.LogInformation("{Method} {Path} bearer token: {Bearer}", context.Request.Method, context.Request.Path, bearer ? "yes" : "no");
    await next();
});

JsonNode Load(string file) =>
    JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file)), documentOptions: new() { CommentHandling = JsonCommentHandling.Skip })!;

var activityDescriptors = Load("activity-descriptors.json");
var workflowDefinitions = new ConcurrentDictionary<string, JsonNode>(
    Load("workflow-definitions.json").AsArray().Select(d => KeyValuePair.Create(d!["definitionId"]!.ToString(), d!.DeepClone())));

app.MapGet("/elsa/api/descriptors/activities", () => activityDescriptors);
app.MapGet("/elsa/api/workflow-definitions", () => workflowDefinitions.Values);
app.MapPost("/elsa/api/workflow-definitions", (JsonObject definition) =>
    workflowDefinitions[definition["definitionId"]!.ToString()] = definition);

app.Run();
