/*
 * Per-store configuration read by the services: name, theme, local mode and path, page settings,
 * admin settings, checkout url and partner access token.
 */
using Storefront.Site.Core.Entities.Settings;

namespace Storefront.Site.Core.Interfaces.Entities;

public interface IStore
{
    string StoreName { get; set; }
    string Theme { get; set; }
    bool IsLocal { get; set; }
    string LocalPath { get; set; }
    List<PageSetting> PageSettings { get; set; }
    AdminSettings AdminSettings { get; set; }
    string? CheckoutUrl { get; set; }
    string? PartnerAccessToken { get; set; }
}
