/*
 * Fetches the named shop settings with a GraphQL query, turns the shopSettings array into
 * ShopSetting objects, and passes client errors through as error results.
 */
using System.Text.Json;
using Storefront.Shared.Models;
using Storefront.Site.Core.Entities.Settings;
using Storefront.Site.Core.Interfaces.Clients;
using Storefront.Site.Core.Interfaces.Repositories;

namespace Storefront.Site.Infrastructure.Repositories;

public class SettingsRepository(IGraphQlClient graphQlClient) : ISettingsRepository
{
    public async Task<Result<List<ShopSetting>>> GetShopSettings(string[] settingNames)
    {
        var result = await graphQlClient.SendAsync("query($names: [String]) { shopSettings(settingNames: $names) { name value } }", new { names = settingNames });
        // JsonSerializerOptions.Web matches the camelCase JSON fields name and value to the
        // entity's properties without regard to case.
        return result.IsFailed ? Result.Error<List<ShopSetting>>(result.ErrorMessage!) : result.Content.GetProperty("shopSettings").Deserialize<List<ShopSetting>>(JsonSerializerOptions.Web)!;
    }
}
