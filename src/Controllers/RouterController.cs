/*
 * Serves every GET path under the site root by asking the route service to classify the path, then
 * dispatching on the returned page kind to a handler that the base controller provides. The
 * incoming query string is forwarded to partner handling and appended to redirect targets, so
 * visitors keep their original parameters.
 */
using Microsoft.AspNetCore.Mvc;
using Storefront.Site.Core.Controllers;
using Storefront.Site.Core.DTOs.Uris;
using Storefront.Site.Core.Interfaces.Entities;
using Storefront.Site.Core.Interfaces.Services;

namespace Storefront.Site.Local.Controllers
{
    [Route("")]
    public class RouterController : BaseController
    {
        public RouterController(
            IRouteService routeService,
            IPageService pageService,
            IPartnerService partnerService,
            IStore store)
            : base(routeService, pageService, partnerService, store)
        {
        }

        /// <summary>
        /// The catch-all segment captures the whole remaining path, slashes included; the root path
        /// leaves it null, which is why it is normalized to an empty string before verification.
        /// </summary>
        [HttpGet("{**any}")]
        public async Task<IActionResult> Index(
            [FromQuery] NavigationInput input,
            string? any = null)
        {
            any ??= string.Empty;

            // QueryString.ToString() yields "?a=1" with its leading "?" or an empty string, so
            // plain concatenation onto a redirect URL stays well-formed.
            var queryString = Request.QueryString.ToString();
            var route = await _routeService.VerifyRouteAsync(any);


            IActionResult action = route.Content.Kind switch
            {
                Core.Entities.Uris.PageKind.File => await CheckRootForFiles(any),
                Core.Entities.Uris.PageKind.Partner => await CheckPartnerRedirectAsync(any, route.Content.PartnerSubtype, input.Redirect, queryString),
                Core.Entities.Uris.PageKind.Hotsite => Html(await BuildHotsitePage(any, input, route.Content.HotsiteSubtype)),
                Core.Entities.Uris.PageKind.Product => await ValidateProductRedirectAsync(any, input.BuildAttributeSelection(), route.Content.ProductAlias, route.Content.ProductCategoriesIds),
                Core.Entities.Uris.PageKind.Redirect => route.Content.RedirectCode.Equals("302") ? Redirect(route.Content.RedirectUrl + queryString) : RedirectPermanent(route.Content.RedirectUrl + queryString),
                Core.Entities.Uris.PageKind.Buylist => Html(await BuildBuylistPage(any)),
                _ => Html(await _pageService.BuildNotFoundPage(any))
            };

            return action;
        }
    }
}
