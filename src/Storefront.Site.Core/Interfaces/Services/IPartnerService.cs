/*
 * Looks up a partner's access token by its alias, wrapped in a Result.
 */
using Storefront.Shared.Models;

namespace Storefront.Site.Core.Interfaces.Services;

public interface IPartnerService
{
    Task<Result<string>> GetPartnerAccessToken(string partnerAlias);
}
