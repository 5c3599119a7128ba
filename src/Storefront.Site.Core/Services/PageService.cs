/*
 * Builds storefront pages and snippets. It picks the PageSetting of a given type from the store
 * and runs that page's GraphQL query file with the request variables plus the store's partner
 * access token. It then wraps the JSON result and the store details into a model and hands it to
 * IRenderRepository. A failure at any step comes back as a failed Result carrying its status code,
 * and BuildPage sets the final status on success. Listing pages share Navigation, which turns
 * paging, sorting and price options into query variables.
 */
using System.Text.Json;
using Storefront.Shared.Models;
using Storefront.Site.Core.DTOs.Uris;
using Storefront.Site.Core.Entities.Settings;
using Storefront.Site.Core.Interfaces.Entities;
using Storefront.Site.Core.Interfaces.Repositories;
using Storefront.Site.Core.Interfaces.Services;

namespace Storefront.Site.Core.Services;

public class PageService(IStore store, IFilesRepository filesRepository, IQueryResultRepository queryResultRepository, IRenderRepository renderRepository, IHttpContextAccessor httpContextAccessor) : IPageService
{
    public async Task<Result<string>> BuildSearchPage(string? term, List<object> filters, int pagina, int? tamanho, string orderby, decimal? minPrice, decimal? maxPrice)
    {
        var search = await queryResultRepository.GetResult("query($query: String) { search(query: $query) { redirectUrl } }", new { query = term });
        // A non-empty redirectUrl skips rendering: the Result carries status 302 and the url as
        // Content.
        if (search.IsSuccess && search.Content.GetProperty("search").GetProperty("redirectUrl").GetString() is { Length: > 0 } redirectUrl)
        {
            return new Result<string> { Content = redirectUrl, StatusCode = 302 };
        }

        var variables = await Navigation(filters, pagina, tamanho, orderby, minPrice, maxPrice);
        variables["query"] = term;
        return await BuildPage(Page("search"), variables);
    }

    public Task<Result<string>> BuildProductPage(string alias, List<object> selection) =>
        BuildPage(Page("product"), new() { ["alias"] = alias, ["selections"] = selection });

    public async Task<Result<string>> BuildHotsitePage(string url, NavigationInput input, string? subtype)
    {
        var page = Page("hotsite");
        var (minPrice, maxPrice) = input.BuildPriceFilter();
        var variables = await Navigation(input.BuildFilters(), input.Pagina, input.Tamanho, input.Ordenacao, minPrice, maxPrice);
        variables["url"] = url;
        // Uses the Customs item of the hotsite entry whose Subtype matches, else the base entry;
        // if there is no hotsite entry at all, BuildPage returns 404.
        return await BuildPage(page?.Customs?.FirstOrDefault(custom => custom.Subtype == subtype) ?? page, variables);
    }

    public Task<Result<string>> BuildBuylistPage(string url) => BuildPage(Page("buylist"), new() { ["url"] = url });

    /// <summary>
    /// Renders the not_found page with status 404 even when rendering succeeds.
    /// </summary>
    public Task<Result<string>> BuildNotFoundPage(string url) => BuildPage(Page("not_found"), new() { ["url"] = url }, 404);

    public async Task<Result<string>> BuildPage(PageSetting? page, Dictionary<string, object?> variables, int statusCode = 200)
    {
        if (page == null)
        {
            // Page returns null when no entry has the requested type.
            return Result.Error<string>("[Page] - page not found in Configs/pages.json", 404);
        }

        var data = await GetData(page.Query, variables);
        if (data.IsFailed)
        {
            return Result.Error<string>(data.ErrorMessage!, data.StatusCode);
        }

        var html = await renderRepository.RenderPage(page, Model(data.Content));
        // On success the renderer's status is replaced with statusCode, while a failed render
        // keeps its own status.
        return html.IsFailed ? html : new Result<string> { Content = html.Content, StatusCode = statusCode };
    }

    public async Task<Result<string>> BuildGenericSnippetAsync(string fileName, string? queryName, Dictionary<string, object?>? variables)
    {
        // A failed query is handed to RenderSnippet, which turns it into the error result without
        // rendering.
        return await RenderSnippet(fileName, await GetData(queryName, variables));
    }

    public async Task<Result<object>> BuildDetailedSnippetAsync(string fileName, string? queryName, Dictionary<string, object?>? variables)
    {
        var data = await GetData(queryName, variables);
        var html = await RenderSnippet(fileName, data);
        // data.Content is null when queryName is null, so data is null in the response as well.
        return html.IsFailed ? Result.Error<object>(html.ErrorMessage!, html.StatusCode) : Result.Success<object>(new { html = html.Content, data = data.Content });
    }

    public async Task<Result<Dictionary<string, string>>> BuildGenericMultiSnippetAsync(List<string> fileNames, string? queryName, Dictionary<string, object?>? variables)
    {
        var data = await GetData(queryName, variables);
        var snippets = new Dictionary<string, string>();
        // One query result serves every file. The first failing snippet discards those already
        // rendered, and a repeated file name keeps only its last output.
        foreach (var fileName in fileNames)
        {
            var html = await RenderSnippet(fileName, data);
            if (html.IsFailed)
            {
                return Result.Error<Dictionary<string, string>>(html.ErrorMessage!, html.StatusCode);
            }

            snippets[fileName] = html.Content;
        }

        return snippets;
    }

    private async Task<Result<string>> RenderSnippet(string fileName, Result<JsonElement?> data) =>
        data.IsFailed ? Result.Error<string>(data.ErrorMessage!, data.StatusCode) : await renderRepository.RenderSnippet(fileName, Model(data.Content));

    /// <summary>
    /// The first entry with that type wins, and the result is null when none matches.
    /// </summary>
    private PageSetting? Page(string type) => store.PageSettings.FirstOrDefault(page => page.Type == type);

    private async Task<Dictionary<string, object?>> Navigation(List<object> filters, int pagina, int? tamanho, string orderby, decimal? minPrice, decimal? maxPrice)
    {
        // "PRICE:DESC" gives sortKey PRICE and direction DESC, while "PRICE" alone defaults to
        // ASC.
        var sort = orderby.Split(':');
        // settings.json is read only when tamanho is null, since ?? skips the await otherwise.
        return new()
        {
            ["filters"] = filters,
            ["minPrice"] = minPrice,
            ["maxPrice"] = maxPrice,
            ["sortKey"] = sort[0],
            ["sortDirection"] = sort.Length > 1 ? sort[1] : "ASC",
            ["page"] = pagina,
            ["pageSize"] = tamanho ?? await DefaultPageSize()
        };
    }

    private async Task<int> DefaultPageSize()
    {
        var settings = await filesRepository.GetSettings<JsonElement>("settings.json");
        // Reads page_size.default from settings.json and falls back to 24 when the read fails or
        // either property is missing.
        return settings.IsSuccess && settings.Content.TryGetProperty("page_size", out var pageSize) && pageSize.TryGetProperty("default", out var size) ? size.GetInt32() : 24;
    }

    private async Task<Result<JsonElement?>> GetData(string? queryName, Dictionary<string, object?>? variables)
    {
        // With no query name, no query is run and the data is null.
        if (queryName == null)
        {
            return Result.Success<JsonElement?>(null);
        }

        var query = await filesRepository.GetQuery(queryName);
        if (query.IsFailed)
        {
            return Result.Error<JsonElement?>(query.ErrorMessage!, query.StatusCode);
        }

        // The token is written into the caller's dictionary itself, and a new dictionary is
        // created only when none was given.
        variables ??= [];
        variables["partnerAccessToken"] = store.PartnerAccessToken;
        var result = await queryResultRepository.GetResult(query.Content, variables);
        return result.IsFailed ? Result.Error<JsonElement?>(result.ErrorMessage!, result.StatusCode) : result.Content;
    }

    private object Model(JsonElement? data)
    {
        // Needs an active HTTP request; the base url is scheme and host, and the current url adds
        // the path and query string.
        var request = httpContextAccessor.HttpContext!.Request;
        var baseUrl = $"{request.Scheme}://{request.Host}";
        // @base yields a property named base.
        return new
        {
            data,
            store = new
            {
                store_name = store.StoreName,
                theme = store.Theme,
                is_local = store.IsLocal,
                urls = new { @base = baseUrl, current = baseUrl + request.Path + request.QueryString, checkout = store.CheckoutUrl, static_bundle = "/localstatic/bundle", static_img = "/localstatic/img" }
            }
        };
    }
}
