/*
 * Hands any GraphQL query and its variables straight to the GraphQL client and returns its data
 * element or error result unchanged.
 */
using System.Text.Json;
using Storefront.Shared.Models;
using Storefront.Site.Core.Interfaces.Clients;
using Storefront.Site.Core.Interfaces.Repositories;

namespace Storefront.Site.Infrastructure.Repositories;

public class QueryResultRepository(IGraphQlClient graphQlClient) : IQueryResultRepository
{
    public Task<Result<JsonElement>> GetResult(string query, object? variables = null) => graphQlClient.SendAsync(query, variables);
}
