/*
 * Resolves a URL to a PageRoute through the GraphQL uri query, mapping the returned kind,
 * subtypes, product alias, category ids and redirect fields onto the entity.
 */
using System.Text.Json;
using Storefront.Shared.Models;
using Storefront.Site.Core.Entities.Uris;
using Storefront.Site.Core.Interfaces.Clients;
using Storefront.Site.Core.Interfaces.Repositories;

namespace Storefront.Site.Infrastructure.Repositories;

public class UriRepository(IGraphQlClient graphQlClient) : IUriRepository
{
    public async Task<Result<PageRoute>> GetUri(string url)
    {
        var result = await graphQlClient.SendAsync("query($url: String!) { uri(url: $url) { kind hotsiteSubtype partnerSubtype productAlias productCategoriesIds redirectCode redirectUrl } }", new { url });
        // A JSON null uri deserializes to a null PageRoute, which RouteService turns into a
        // NotFound route.
        return result.IsFailed ? Result.Error<PageRoute>(result.ErrorMessage!) : result.Content.GetProperty("uri").Deserialize<PageRoute>(JsonSerializerOptions.Web)!;
    }
}
