/*
 * Sends a GraphQL query with optional variables and returns its JSON result.
 */
using System.Text.Json;
using Storefront.Shared.Models;

namespace Storefront.Site.Core.Interfaces.Clients;

public interface IGraphQlClient
{
    Task<Result<JsonElement>> SendAsync(string query, object? variables = null);
}
