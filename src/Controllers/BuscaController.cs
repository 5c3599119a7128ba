/*
 * Serves search result pages under /busca, with the term taken either from the query string or
 * from the route. Both actions turn the navigation input into attribute and price filters. They
 * pass these, with paging and ordering, to the page service's search builder and hand its result
 * to the base controller's redirect check.
 */
using Microsoft.AspNetCore.Http.Timeouts;
using Microsoft.AspNetCore.Mvc;
using Storefront.Site.Core.Controllers;
using Storefront.Site.Core.DTOs.Uris;
using Storefront.Site.Core.Enums;
using Storefront.Site.Core.Extensions;
using Storefront.Site.Core.Interfaces.Repositories;
using Storefront.Site.Core.Interfaces.Services;
using Storefront.Site.Local.Repositories;
using Storefront.Shared.Models;

namespace Storefront.Site.Local.Controllers;


[Route("busca")]
public class BuscaController(IPageService pageService) : BaseController(pageService) {

    public async Task<IActionResult> Index([FromQuery] NavigationInput input, [FromQuery] string busca = null)
    {
        var attFilters = input.BuildFilters();
        var (minprice, maxprice) = input.BuildPriceFilter();
        var pageResult = await _pageService.BuildSearchPage(busca, attFilters, input.Pagina, input.Tamanho, orderby: input.Ordenacao, minPrice: minprice, maxPrice: maxprice);
        return ValidateSearchRedirectTerm(pageResult);
    }

    [HttpGet("{busca}")]
    public async Task<IActionResult> Get([FromQuery] NavigationInput input, [FromRoute] string busca, [FromQuery] string qr)
    {
        var attFilters = input.BuildFilters();
        var (minprice, maxprice) = input.BuildPriceFilter();
        
        var decoded = busca;

        // A route term with diacritics is not searched here. The client is redirected to the
        // ReplaceDiacritics form of the route, with the original term, hyphens turned to spaces,
        // URL-encoded into qr. For example, café-expresso sends qr as the encoding of café
        // expresso.
        if (!string.IsNullOrWhiteSpace(busca) && busca.ContainsDiacritics())
        {
            decoded = busca.Replace('-', ' ');
            string redirect = $"/busca/{busca.ReplaceDiacritics()}?qr={System.Web.HttpUtility.UrlEncode(decoded)}";
            return Redirect(redirect);
        }


        // After that redirect, qr carries the term to search, so when present it takes the place
        // of the route segment.
        if (!string.IsNullOrWhiteSpace(qr))
        {
            decoded = System.Web.HttpUtility.UrlDecode(qr);
        }
        var pageResult = await _pageService.BuildSearchPage(decoded, attFilters, input.Pagina, input.Tamanho,orderby: input.Ordenacao, minPrice:minprice, maxPrice:maxprice);
        return ValidateSearchRedirectTerm(pageResult);
    }
}
