/*
 * Posts a GraphQL query and its variables as JSON through the named "StorefrontAPI" HTTP client.
 * It returns the response's data element, or an error result that carries the first GraphQL error
 * message.
 */
using System.Text.Json;
using Storefront.Shared.Models;
using Storefront.Site.Core.Interfaces.Clients;

namespace Storefront.Site.Infrastructure.Clients;

public class GraphQlClient(IHttpClientFactory httpClientFactory) : IGraphQlClient
{
    public async Task<Result<JsonElement>> SendAsync(string query, object? variables = null)
    {
        // The empty request URI makes the post go to the client's configured base address.
        using var response = await httpClientFactory.CreateClient("StorefrontAPI").PostAsJsonAsync("", new { query, variables });
        var body = await response.Content.ReadFromJsonAsync<JsonElement>();
        if (body.TryGetProperty("errors", out var errors))
        {
            return Result.Error<JsonElement>("[GraphQL] - " + errors[0].GetProperty("message").GetString());
        }

        return body.GetProperty("data");
    }
}
