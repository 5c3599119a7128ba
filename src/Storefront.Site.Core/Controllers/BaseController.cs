/*
 * Base MVC controller that turns service Results into HTTP responses: UTF-8 HTML, status results,
 * redirects or file bytes. The one-argument constructor leaves route, partner and store as null.
 * So the product-redirect helper needs the four-argument constructor for _store, and the partner
 * helper needs it for _partnerService.
 */
using Microsoft.AspNetCore.Mvc;
using Storefront.Shared.Models;
using Storefront.Site.Core.DTOs.Uris;
using Storefront.Site.Core.Enums;
using Storefront.Site.Core.Interfaces.Entities;
using Storefront.Site.Core.Interfaces.Repositories;
using Storefront.Site.Core.Interfaces.Services;

namespace Storefront.Site.Core.Controllers;

public class BaseController : Controller
{
    protected readonly IPageService _pageService;
    protected readonly IRouteService _routeService = null!;
    protected readonly IPartnerService _partnerService = null!;
    protected readonly IStore _store = null!;

    public BaseController(IPageService pageService)
    {
        _pageService = pageService;
    }

    public BaseController(IRouteService routeService, IPageService pageService, IPartnerService partnerService, IStore store) : this(pageService)
    {
        _routeService = routeService;
        _partnerService = partnerService;
        _store = store;
    }

    /// <summary>
    /// Both branches keep the result's status code, so an error message or a 404 page body goes out
    /// as HTML with that code.
    /// </summary>
    protected IActionResult Html(Result<string> result) =>
        new ContentResult { Content = result.IsSuccess ? result.Content : result.ErrorMessage, ContentType = "text/html; charset=utf-8", StatusCode = result.StatusCode };

    protected IActionResult CustomResponse<T>(Result<T> result) => result.IsSuccess ? Ok(result.Content) : StatusCode(result.StatusCode, result.ErrorMessage);

    /// <summary>
    /// A 302 result holds the redirect target in Content instead of markup.
    /// </summary>
    protected IActionResult ValidateSearchRedirectTerm(Result<string> result) => result.StatusCode == 302 ? Redirect(result.Content) : Html(result);

    protected async Task<IActionResult> ValidateProductRedirectAsync(string url, List<object> selection, string? productAlias = null, List<long>? productCategoriesIds = null)
    {
        var rootMode = _store.AdminSettings.ProductUrlMode == ProductUrlMode.Root;
        // Redirects when root mode is on and no alias is given, or when it is off and an alias is
        // given. E.g. root mode, url camiseta-azul and query ?x=1 give a 301 to
        // /camiseta-azul?x=1; otherwise the page is built from the alias or the url.
        if (rootMode == (productAlias == null))
        {
            return RedirectPermanent((rootMode ? "/" : "/produto/") + (productAlias ?? url) + Request.QueryString);
        }

        return Html(await _pageService.BuildProductPage(productAlias ?? url, selection));
    }

    protected async Task<IActionResult> CheckRootForFiles(string path)
    {
        var file = await HttpContext.RequestServices.GetRequiredService<IFilesRepository>().GetRoot(path);
        return file.IsSuccess ? File(file.Content.Bytes, file.Content.ContentType) : Html(await _pageService.BuildNotFoundPage(path));
    }

    protected async Task<IActionResult> CheckPartnerRedirectAsync(string alias, string? subtype, string? redirect, string queryString)
    {
        var token = await _partnerService.GetPartnerAccessToken(alias);
        if (token.IsSuccess)
        {
            // The cookie is written only when the token lookup succeeds, with path / so it goes
            // with every later page.
            Response.Cookies.Append("sf_partner_access_token", token.Content, new CookieOptions { Path = "/" });
        }

        // IsLocalUrl is false for null, absolute and protocol-relative targets such as
        // //example.com, and all of these fall back to /.
        return Redirect(Url.IsLocalUrl(redirect) ? redirect : "/");
    }

    protected Task<Result<string>> BuildHotsitePage(string url, NavigationInput input, string? subtype) => _pageService.BuildHotsitePage(url, input, subtype);

    protected Task<Result<string>> BuildBuylistPage(string url) => _pageService.BuildBuylistPage(url);
}
