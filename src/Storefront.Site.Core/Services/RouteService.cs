/*
 * Sorts a URL into a route: paths with a file extension become File routes without any lookup,
 * while others go to the URI repository, and any failure or empty match becomes NotFound.
 */
using Storefront.Shared.Models;
using Storefront.Site.Core.Entities.Uris;
using Storefront.Site.Core.Interfaces.Repositories;
using Storefront.Site.Core.Interfaces.Services;

namespace Storefront.Site.Core.Services;

public class RouteService(IUriRepository uriRepository) : IRouteService
{
    public async Task<Result<PageRoute>> VerifyRouteAsync(string url)
    {
        // For example, "/css/site.css" and even "/shoes.v2" count as File, but "/shoes" is looked
        // up.
        if (Path.HasExtension(url))
        {
            return new PageRoute { Kind = PageKind.File };
        }

        var result = await uriRepository.GetUri(url);
        return result.IsSuccess && result.Content != null ? result : new PageRoute { Kind = PageKind.NotFound };
    }
}
