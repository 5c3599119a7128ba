/*
 * Fetches template text by kind for a store and theme, plus a typed config file, with each call
 * carrying a useFileServer flag and returning a Result.
 */
using Storefront.Shared.Models;

namespace Storefront.Render.Core.Interfaces;

public interface ITemplateRepository
{
    Result<string> GetPageTemplate(string store, string theme, string path, bool useFileServer);
    Result<string> GetSnippetTemplate(string store, string theme, string path, bool useFileServer);
    Result<string> GetCustomComponent(string store, string theme, string path, bool useFileServer);
    Result<string> GetIncludeTemplate(string store, string theme, string path, bool useFileServer);
    Result<T> GetTemplateConfig<T>(string store, string theme, string path, bool useFileServer);
}
