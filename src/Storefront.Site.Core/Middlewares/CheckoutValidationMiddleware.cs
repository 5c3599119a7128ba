/*
 * Removes the sf_checkout_id cookie unless the checkout it names still exists and is not
 * completed, then always passes the request on.
 */
using System.Text.Json;
using Storefront.Site.Core.Interfaces.Repositories;

namespace Storefront.Site.Core.Middlewares;

public class CheckoutValidationMiddleware(RequestDelegate next)
{
    public async Task InvokeAsync(HttpContext context, IQueryResultRepository queryRepository)
    {
        if (context.Request.Cookies.TryGetValue("sf_checkout_id", out var checkoutId))
        {
            var result = await queryRepository.GetResult("query($id: String!) { checkout(checkoutId: $id) { checkoutId completed } }", new { id = checkoutId });
            // A failed query and a missing checkout both count as invalid.
            if (!(result.IsSuccess && result.Content.GetProperty("checkout") is { ValueKind: JsonValueKind.Object } checkout && !checkout.GetProperty("completed").GetBoolean()))
            {
                context.Response.Cookies.Delete("sf_checkout_id");
                // The request Cookie header is rebuilt without the id, so later stages of this
                // request read no stale checkout.
                context.Request.Headers.Cookie = string.Join("; ", context.Request.Cookies.Where(c => c.Key != "sf_checkout_id").Select(c => $"{c.Key}={c.Value}"));
            }
        }

        await next(context);
    }
}
