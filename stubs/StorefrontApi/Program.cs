// Stand-in for the vendor's Storefront API and file servers: runs GraphQL queries against schema.graphql over data.json,
// serves the closed wake_ components from components/{filtro}/{busca} and the latest version from version.txt.
using System.Text.Json;
using GraphQL;
using GraphQL.Resolvers;
using GraphQL.SystemTextJson;
using GraphQL.Transport;
using GraphQL.Types;

var app = WebApplication.CreateBuilder(args).Build();
var root = app.Environment.ContentRootPath;
Query.Data = (Dictionary<string, object?>)Query.ToObject(JsonDocument.Parse(File.ReadAllText(Path.Combine(root, "data.json"))).RootElement)!;
var schema = Schema.For(File.ReadAllText(Path.Combine(root, "schema.graphql")), builder =>
{
    builder.Types.Include<Query>();
    builder.Types.Include<SearchType>();
});
schema.Initialize();
foreach (var field in schema.AllTypes.OfType<IObjectGraphType>().SelectMany(type => type.Fields).Where(field => field.Resolver == null))
{
    field.Resolver = new FuncFieldResolver<object?>(context => ((Dictionary<string, object?>)context.Source!).GetValueOrDefault(context.FieldDefinition.Name));
}

var serializer = new GraphQLSerializer();

app.MapPost("/graphql", async context =>
{
    var request = await serializer.ReadAsync<GraphQLRequest>(context.Request.Body);
    var result = await new DocumentExecuter().ExecuteAsync(options =>
    {
        options.Schema = schema;
        options.Query = request!.Query;
        options.Variables = request.Variables;
    });
    context.Response.ContentType = "application/json";
    await serializer.WriteAsync(context.Response.Body, result);
});
app.MapGet("/components", ServeComponent);
app.MapGet("/wake-components", ServeComponent);
app.MapGet("/storefront-local/latest/version.txt", () => Results.File(Path.Combine(root, "version.txt"), "text/plain"));
app.Run();

IResult ServeComponent(string? filtro, string busca)
{
    var path = Path.Combine(root, "components", filtro ?? "", busca);
    return File.Exists(path) ? Results.File(path, "text/plain") : Results.NotFound();
}
