/*
 * Resolves a url into a PageRoute that says which kind of page it is.
 */
using Storefront.Shared.Models;
using Storefront.Site.Core.Entities.Uris;

namespace Storefront.Site.Core.Interfaces.Repositories;

public interface IUriRepository
{
    Task<Result<PageRoute>> GetUri(string url);
}
