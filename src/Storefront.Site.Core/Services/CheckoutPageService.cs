/*
 * Renders a checkout route as HTML, or redirects to the route's fallback when the customer lacks
 * the route's auth level.
 */
using Storefront.Site.Core.Entities.Settings;
using Storefront.Site.Core.Interfaces.Services;

namespace Storefront.Site.Core.Services;

public class CheckoutPageService(CustomerAuthService customerAuthService, IPageService pageService)
{
    public async Task RenderAsync(HttpContext context, PageSetting route)
    {
        if (route.AuthLevel != null && !await customerAuthService.HasAuthLevel(context, route.AuthLevel))
        {
            // A null AuthFallback redirects to the site root.
            context.Response.Redirect("/" + route.AuthFallback);
            return;
        }

        // An absent cookie is passed as a null variable.
        var result = await pageService.BuildPage(route, new()
        {
            ["checkoutId"] = context.Request.Cookies["sf_checkout_id"],
            ["customerAccessToken"] = context.Request.Cookies["sf_customer_access_token"]
        });
        context.Response.StatusCode = result.StatusCode;
        context.Response.ContentType = "text/html; charset=utf-8";
        // On failure, the error message is written as the body along with the failed status code.
        await context.Response.WriteAsync(result.IsSuccess ? result.Content : result.ErrorMessage!);
    }
}
