/*
 * Renders a configured page or a snippet path with an optional data model and returns the HTML as
 * a Result.
 */
using Storefront.Shared.Models;
using Storefront.Site.Core.Entities.Settings;

namespace Storefront.Site.Core.Interfaces.Repositories;

public interface IRenderRepository
{
    Task<Result<string>> RenderPage<T>(PageSetting pageSetting, T? data = null) where T : class;
    Task<Result<string>> RenderSnippet<T>(string path, T? data = null) where T : class;
}
