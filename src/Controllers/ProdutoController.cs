/*
 * Handles product pages under /produto, optionally followed by a URL segment.
 */
using Microsoft.AspNetCore.Mvc;
using Storefront.Site.Core.Controllers;
using Storefront.Site.Core.Enums;
using Storefront.Site.Core.Interfaces.Services;
using Storefront.Site.Local.Repositories;
using Storefront.Shared.Models;

namespace Storefront.Site.Local.Controllers;

[Route("produto")]
public class ProdutoController(IPageService pageService, IPartnerService partnerService, IRouteService routeService, Storefront.Site.Core.Interfaces.Entities.IStore store) : BaseController(routeService, pageService, partnerService, store)
{
    [Route("{url?}")]
    public async Task<IActionResult> Index([FromQuery] Storefront.Site.Core.DTOs.Uris.NavigationInput navigationInput, [FromRoute] string url = null)
    {
        // The route segment, which may be null, and the attribute selection built from the query
        // string go to the base controller's product redirect check, whose result is returned as
        // is.
        return await ValidateProductRedirectAsync(url, navigationInput.BuildAttributeSelection());

    }
}
