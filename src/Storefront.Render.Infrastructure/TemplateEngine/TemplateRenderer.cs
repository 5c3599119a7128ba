/*
 * Wraps Scriban parsing and rendering in Result values, so callers check IsSuccess instead of
 * catching errors.
 */
using Scriban;
using Scriban.Syntax;
using Storefront.Render.Core.Interfaces;
using Storefront.Shared.Models;

namespace Storefront.Render.Infrastructure.TemplateEngine;

public class TemplateRenderer : ITemplateRenderer
{
    public Result<Template> Parse(string text, string path)
    {
        var template = Template.Parse(text, path);
        // All parse messages are joined by newlines into a single error with status 500.
        return template.HasErrors ? Result.Error<Template>(string.Join("\n", template.Messages)) : template;
    }

    public Result<string> Render(Template template, TemplateContext context)
    {
        try
        {
            return template.Render(context);
        }
        catch (ScriptRuntimeException e)
        {
            // Only script runtime errors become a 500 Result; any other exception still
            // propagates.
            return Result.Error<string>(e.Message, e, 500);
        }
    }
}
