/*
 * A resolved page kind with nullable partner and hotsite subtypes, a product alias and category
 * ids, and a redirect code and url.
 */
namespace Storefront.Site.Core.Entities.Uris;

public class PageRoute
{
    public PageKind Kind { get; set; }
    public string? PartnerSubtype { get; set; }
    public string? HotsiteSubtype { get; set; }
    public string? ProductAlias { get; set; }
    public List<long>? ProductCategoriesIds { get; set; }
    public string? RedirectCode { get; set; }
    public string? RedirectUrl { get; set; }
}
