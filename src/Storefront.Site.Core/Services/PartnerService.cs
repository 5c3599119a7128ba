/*
 * Fetches a partner's access token by alias through a GraphQL query.
 */
using System.Text.Json;
using Storefront.Shared.Models;
using Storefront.Site.Core.Interfaces.Repositories;
using Storefront.Site.Core.Interfaces.Services;

namespace Storefront.Site.Core.Services;

public class PartnerService(IQueryResultRepository queryResultRepository) : IPartnerService
{
    public async Task<Result<string>> GetPartnerAccessToken(string partnerAlias)
    {
        var result = await queryResultRepository.GetResult("query($alias: String!) { partner(partnerAlias: $alias) { partnerAccessToken } }", new { alias = partnerAlias });
        // A missing partner gives 404 with a not-found message; a failed query keeps its own
        // message but also gets 404.
        return result.IsSuccess && result.Content.GetProperty("partner") is { ValueKind: JsonValueKind.Object } partner
            ? partner.GetProperty("partnerAccessToken").GetString()!
            : Result.Error<string>(result.ErrorMessage ?? $"[Partner] - {partnerAlias} not found", 404);
    }
}
