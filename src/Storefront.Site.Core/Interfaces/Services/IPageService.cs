/*
 * Builds storefront pages and snippets, where the StatusCode of each result is the HTTP status to
 * send.
 */
using Storefront.Shared.Models;
using Storefront.Site.Core.DTOs.Uris;
using Storefront.Site.Core.Entities.Settings;

namespace Storefront.Site.Core.Interfaces.Services;

public interface IPageService
{
    /// <summary>
    /// In PageService, a search that has a redirect url returns status 302 with that url as Content
    /// instead of HTML.
    /// </summary>
    Task<Result<string>> BuildSearchPage(string? term, List<object> filters, int pagina, int? tamanho, string orderby, decimal? minPrice, decimal? maxPrice);
    Task<Result<string>> BuildProductPage(string alias, List<object> selection);
    Task<Result<string>> BuildHotsitePage(string url, NavigationInput input, string? subtype);
    Task<Result<string>> BuildBuylistPage(string url);
    Task<Result<string>> BuildNotFoundPage(string url);
    Task<Result<string>> BuildPage(PageSetting? page, Dictionary<string, object?> variables, int statusCode = 200);
    Task<Result<string>> BuildGenericSnippetAsync(string fileName, string? queryName, Dictionary<string, object?>? variables);
    /// <summary>
    /// Returns both the rendered HTML and the raw query data.
    /// </summary>
    Task<Result<object>> BuildDetailedSnippetAsync(string fileName, string? queryName, Dictionary<string, object?>? variables);
    /// <summary>
    /// Maps each file name to its HTML, with one query result shared across all the files.
    /// </summary>
    Task<Result<Dictionary<string, string>>> BuildGenericMultiSnippetAsync(List<string> fileNames, string? queryName, Dictionary<string, object?>? variables);
}
