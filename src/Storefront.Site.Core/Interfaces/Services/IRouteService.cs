/*
 * Resolves a URL to the page route it maps to, wrapped in a Result.
 */
using Storefront.Shared.Models;
using Storefront.Site.Core.Entities.Uris;

namespace Storefront.Site.Core.Interfaces.Services;

public interface IRouteService
{
    Task<Result<PageRoute>> VerifyRouteAsync(string url);
}
