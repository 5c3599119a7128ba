/*
 * Matches the request path against pages that have Routes and renders the matching route through
 * CheckoutPageService. Handle expects Condition to have returned true.
 */
using Storefront.Site.Core.Entities.Settings;
using Storefront.Site.Core.Interfaces.Entities;
using Storefront.Site.Core.Services;

namespace Storefront.Site.Core.RequestHandlers;

public class CheckoutRequestHandler(IStore store, CheckoutPageService checkoutPageService)
{
    public bool Condition(HttpContext context) => FindRoute(context) != null;

    public Task Handle(HttpContext context) => checkoutPageService.RenderAsync(context, FindRoute(context)!);

    private PageSetting? FindRoute(HttpContext context)
    {
        // "/checkout/payment/" becomes "checkout/payment", which matches a page with Url checkout
        // and a route with Url payment; a bare "checkout" takes the first route.
        var path = context.Request.Path.Value!.Trim('/');
        return store.PageSettings.Where(page => page.Routes is { Count: > 0 })
            .Select(page => page.Url == path ? page.Routes![0] : page.Routes!.FirstOrDefault(route => $"{page.Url}/{route.Url}" == path))
            .FirstOrDefault(route => route != null);
    }
}
