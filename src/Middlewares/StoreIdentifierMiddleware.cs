/*
 * Fills the per-request store object with the store name, checkout URL, product URL mode and
 * partner access token, then passes the request on. The first three come from static fields loaded
 * on first use and then shared by every request. The name and checkout URL come from a shop query,
 * and the URL mode comes from a shop setting. A cookie holding the store name is kept in step with
 * the loaded name.
 */
using Microsoft.AspNetCore.Http.HttpResults;
using StackExchange.Profiling;
using Storefront.Site.Core.Enums;
using Storefront.Site.Core.Interfaces.Entities;
using Storefront.Site.Core.Interfaces.Repositories;
using System.Text.Json.Nodes;

namespace Storefront.Site.Local.Middlewares;
public class StoreIdentifierMiddleware
{
    private static string? _checkoutUrl;
    private static string _storeName;
    private static ProductUrlMode? _urlMode;
    private readonly RequestDelegate _next;

    public StoreIdentifierMiddleware(RequestDelegate next)
    {
        _next = next;
    }

    public async Task InvokeAsync(HttpContext context, IStore store, IQueryResultRepository queryRepository, ISettingsRepository settingsRepository)
    {
        using var timing = MiniProfiler.Current.Step("StoreIdentifierMiddleware");
        // Runs the query again whenever either value is still null.
        if (_checkoutUrl is null || _storeName is null)
        {
            var query = $@"query {{ shop {{ modifiedName checkoutUrl }} }}";
            var result = await queryRepository.GetResult(query);
            JsonNode parsed = JsonNode.Parse(result.Content.ToString());

            _storeName = parsed["shop"]["modifiedName"].ToString();
            _checkoutUrl = parsed["shop"]["checkoutUrl"].ToString();
        }

        // When the store-name cookie is missing or differs, every cookie sent with the request is
        // deleted and the store-name cookie is set again with the current name, for one year on
        // path /.
        if (!context.Request.Cookies.TryGetValue("storefront-local-store-name", out var cookieStoreName) || cookieStoreName != _storeName)
        {
            foreach (var cookie in context.Request.Cookies.Keys)
            {
                context.Response.Cookies.Delete(cookie);
            }

            context.Response.Cookies.Append("storefront-local-store-name", _storeName, new CookieOptions
            {
                Expires = DateTime.Now.AddYears(1),
                Path = "/"
            });
        }

        // Read only while the field is null; a missing setting or value falls back to 1.
        _urlMode ??= (ProductUrlMode)((await settingsRepository.GetShopSettings(new[] { "ModoUrl-PaginaProduto" }))
            .Content?.FirstOrDefault()?.GetIntValue() ?? 1);

        store.CheckoutUrl = _checkoutUrl;
        store.StoreName = _storeName;
        store.AdminSettings.ProductUrlMode = _urlMode.Value;

        if (context.Request.Cookies.TryGetValue("sf_partner_access_token",out var partnerAccessToken))
        {
            store.PartnerAccessToken = partnerAccessToken;
        }

        ((IDisposable?)timing)?.Dispose();

        // The profiling step is closed just above, so its timing excludes the rest of the
        // pipeline.
        await _next(context);
    }
}
