/*
 * Holds one store's settings as a mutable IStore. Name, theme, local path, page settings and admin
 * settings start empty rather than null, while the checkout URL and partner token can stay null.
 */
using Storefront.Site.Core.Entities.Settings;
using Storefront.Site.Core.Interfaces.Entities;

namespace Storefront.Site.Local.Models;

public class Store : IStore
{
    public string StoreName { get; set; } = "";
    public string Theme { get; set; } = "";
    public bool IsLocal { get; set; }
    public string LocalPath { get; set; } = "";
    public List<PageSetting> PageSettings { get; set; } = [];
    public AdminSettings AdminSettings { get; set; } = new();
    public string? CheckoutUrl { get; set; }
    public string? PartnerAccessToken { get; set; }
}
