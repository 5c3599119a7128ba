/*
 * Renders Scriban pages and snippets for one store and theme at a time, and also acts as the
 * Scriban template loader for include statements. Render stores the store, theme and file-server
 * flag in fields that LoadTemplate, CreateContext and Load read afterwards, so those must run
 * after a Render call has set them. Parsed templates and the component table go through
 * IScopedMemoryCache. CreateContext registers a ComponentFunction for each components.json entry,
 * and each of these calls back into LoadTemplate and CreateContext.
 */
using System.Text.Json;
using Scriban;
using Scriban.Parsing;
using Scriban.Runtime;
using Scriban.Syntax;
using Storefront.Render.Core.Extensions;
using Storefront.Render.Core.Interfaces;
using Storefront.Render.Core.Interfaces.Services;
using Storefront.Shared.Models;

namespace Storefront.Render.Core.Services;

public class TemplateService(ITemplateRepository templateRepository, ITemplateRenderer templateRenderer, IScopedMemoryCache cache) : ITemplateService, ITemplateLoader
{
    /// <summary>
    /// Set by each Render call and read later, including by component functions while rendering is
    /// still in progress.
    /// </summary>
    private string _store = "";
    private string _theme = "";
    private bool _useFileServer;

    public Task<Result<string>> RenderPageTemplateAsync(string storeName, string pageType, string path, JsonElement content, string theme, bool useFileServer) =>
        Task.FromResult(Render(storeName, theme, useFileServer, "Pages", path, content));

    public Task<Result<string>> RenderSnippetTemplate(string storeName, string path, JsonElement content, string theme, bool useFileServer) =>
        Task.FromResult(Render(storeName, theme, useFileServer, "Snippets", path, content));

    private Result<string> Render(string store, string theme, bool useFileServer, string area, string path, JsonElement content)
    {
        (_store, _theme, _useFileServer) = (store, theme, useFileServer);
        var template = LoadTemplate(area, path);
        if (template.IsFailed)
        {
            return Result.Error<string>(template.ErrorMessage!, template.StatusCode);
        }

        var globals = new ScriptObject();
        // content must be a JSON object; its keys arrive in snake_case, so a productName property
        // is read in templates as product_name.
        foreach (var (name, value) in (Dictionary<string, object?>)content.ToDictionary()!)
        {
            globals[name] = value;
        }

        return templateRenderer.Render(template.Content, CreateContext(globals));
    }

    /// <summary>
    /// Cached under area/path, such as Pages/home, so a repeated load reuses the first result,
    /// failures included.
    /// </summary>
    public Result<Template> LoadTemplate(string area, string path) => cache.GetOrCreate($"{area}/{path}", () =>
    {
        // Any area other than Pages or Snippets, such as Components, reads a custom component.
        var text = area switch
        {
            "Pages" => templateRepository.GetPageTemplate(_store, _theme, path, _useFileServer),
            "Snippets" => templateRepository.GetSnippetTemplate(_store, _theme, path, _useFileServer),
            _ => templateRepository.GetCustomComponent(_store, _theme, path, _useFileServer)
        };
        return text.IsFailed ? Result.Error<Template>(text.ErrorMessage!, text.StatusCode) : templateRenderer.Parse(text.Content, $"{area}/{path}");
    });

    public TemplateContext CreateContext(ScriptObject globals)
    {
        // The component table is built once per cache from components.json; a failed or empty
        // config registers no components.
        var components = cache.GetOrCreate("components.json", () =>
        {
            var functions = new ScriptObject();
            foreach (var component in templateRepository.GetTemplateConfig<List<JsonElement>>(_store, _theme, "components.json", _useFileServer).Content ?? [])
            {
                functions[component.GetProperty("name").GetString()!] = new ComponentFunction(this, component);
            }

            return functions;
        });

        // Setting TemplateLoader to this routes include statements to GetPath and Load.
        var context = new TemplateContext { TemplateLoader = this };
        context.PushGlobal(components);
        context.PushGlobal(globals);
        return context;
    }

    /// <summary>
    /// Include names pass through unchanged and are used as the repository path.
    /// </summary>
    public string GetPath(TemplateContext context, SourceSpan callerSpan, string templateName) => templateName;

    public string Load(TemplateContext context, SourceSpan callerSpan, string templatePath)
    {
        var result = templateRepository.GetIncludeTemplate(_store, _theme, templatePath, _useFileServer);
        // A missing include fails the render at the include statement's span.
        return result.IsSuccess ? result.Content : throw new ScriptRuntimeException(callerSpan, result.ErrorMessage!);
    }

    public ValueTask<string?> LoadAsync(TemplateContext context, SourceSpan callerSpan, string templatePath) => new(Load(context, callerSpan, templatePath));
}
