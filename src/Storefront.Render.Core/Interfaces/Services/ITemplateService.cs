/*
 * Renders a page or snippet template for a store and theme with JSON content as its variables,
 * returning the output or a failed Result.
 */
using System.Text.Json;
using Storefront.Shared.Models;

namespace Storefront.Render.Core.Interfaces.Services;

public interface ITemplateService
{
    Task<Result<string>> RenderPageTemplateAsync(string storeName, string pageType, string path, JsonElement content, string theme, bool useFileServer);
    Task<Result<string>> RenderSnippetTemplate(string storeName, string path, JsonElement content, string theme, bool useFileServer);
}
