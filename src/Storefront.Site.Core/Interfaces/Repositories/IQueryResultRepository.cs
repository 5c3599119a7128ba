/*
 * Runs GraphQL query text with optional variables and returns JSON whose properties are the
 * query's fields.
 */
using System.Text.Json;
using Storefront.Shared.Models;

namespace Storefront.Site.Core.Interfaces.Repositories;

public interface IQueryResultRepository
{
    Task<Result<JsonElement>> GetResult(string query, object? variables = null);
}
