/*
 * Parses template text into a Scriban Template and renders it with a context, reporting failures
 * as Results.
 */
using Scriban;
using Storefront.Shared.Models;

namespace Storefront.Render.Core.Interfaces;

public interface ITemplateRenderer
{
    Result<Template> Parse(string text, string path);
    Result<string> Render(Template template, TemplateContext context);
}
