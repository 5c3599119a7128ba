/*
 * Fetches the shop settings for the requested names as name and value pairs.
 */
using Storefront.Shared.Models;
using Storefront.Site.Core.Entities.Settings;

namespace Storefront.Site.Core.Interfaces.Repositories;

public interface ISettingsRepository
{
    Task<Result<List<ShopSetting>>> GetShopSettings(string[] settingNames);
}
