/*
 * Renders page and snippet templates for the local store. The model is serialized to a JsonElement
 * and passed, with the store's name and theme, to ITemplateService. On failure the result is
 * rebuilt as a plain error that keeps only the original message.
 */
using System.Text.Json;
using Storefront.Render.Core.Interfaces.Services;
using Storefront.Shared.Models;
using Storefront.Site.Core.Entities.Settings;
using Storefront.Site.Core.Interfaces.Entities;
using Storefront.Site.Core.Interfaces.Repositories;

namespace Storefront.Site.Local.Repositories;

public class LocalRenderRepository : IRenderRepository
{
    private readonly IStore _store;
    private readonly ITemplateService _templateService;

    public LocalRenderRepository(IStore store, ITemplateService templateService)
    {
        _store = store;
        _templateService = templateService;
    }

    /// <summary>
    /// Forwards the page type and path taken from the setting to the overload below.
    /// </summary>
    public Task<Result<string>> RenderPage<T>(PageSetting pageSetting, T? data = null) where T : class
    {
        return RenderPage(pageSetting.Type, pageSetting.Path, data);
    }

    public async Task<Result<string>> RenderPage<T>(string pageType, string path, T? data = null)
        where T : class
    {
        // A null model serializes to a JSON null element, so rendering proceeds without data.
        var content = JsonSerializer.SerializeToElement(data);
        var result = await _templateService.RenderPageTemplateAsync(_store.StoreName, pageType, path, content,
            _store.Theme, true);
        if (!result.IsSuccess)
        {
            result = Result.Error<string>(result.ErrorMessage);
        }

        return result;
    }

    public async Task<Result<string>> RenderSnippet<T>(string path, T? data = null) where T : class
    {
        var content = JsonSerializer.SerializeToElement(data);
        var result = await _templateService.RenderSnippetTemplate(_store.StoreName, path, content, _store.Theme, true);
        if (!result.IsSuccess)
        {
            result = Result.Error<string>(result.ErrorMessage);
        }

        return result;
    }
}
