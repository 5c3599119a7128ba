/*
 * When STOREFRONT_VENDOR_URL is non-empty, keeps the url's path and query but swaps in that origin
 * with its trailing slashes removed; otherwise returns url unchanged.
 */
namespace Storefront.Shared;

public static class VendorUrl
{
    public static string Of(string url) =>
        Environment.GetEnvironmentVariable("STOREFRONT_VENDOR_URL") is { Length: > 0 } origin ? origin.TrimEnd('/') + new Uri(url).PathAndQuery : url;
}
