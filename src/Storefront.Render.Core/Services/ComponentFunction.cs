/*
 * Exposes one components.json entry to Scriban as a callable function that renders a component
 * template. Invoke binds the call's arguments to the names in the entry's params array and loads
 * the template through TemplateService.LoadTemplate. It renders either in a fresh context or
 * inside the caller's context.
 */
using System.Text.Json;
using Scriban;
using Scriban.Runtime;
using Scriban.Syntax;

namespace Storefront.Render.Core.Services;

public class ComponentFunction(TemplateService templateService, JsonElement component) : IScriptCustomFunction
{
    private readonly JsonElement[] _params = component.TryGetProperty("params", out var items) ? items.EnumerateArray().ToArray() : [];

    /// <summary>
    /// Zero required parameters lets a call omit arguments; Invoke fills missing ones with null and
    /// enforces the required flags itself.
    /// </summary>
    public int RequiredParameterCount => 0;
    public int ParameterCount => _params.Length;
    public ScriptVarParamKind VarParamKind => ScriptVarParamKind.None;
    public Type ReturnType => typeof(string);

    public ScriptParameterInfo GetParameterInfo(int index) => new(typeof(object), _params[index].GetProperty("name").GetString()!, null);

    public object Invoke(TemplateContext context, ScriptNode? callerContext, ScriptArray arguments, ScriptBlockStatement? blockStatement)
    {
        var name = component.GetProperty("name").GetString();
        var globals = new ScriptObject();
        for (var i = 0; i < _params.Length; i++)
        {
            var value = i < arguments.Count ? arguments[i] : null;
            // An explicit null argument fails a required check just as an omitted one does.
            if (value == null && _params[i].TryGetProperty("required", out var required) && required.GetBoolean())
            {
                throw new ScriptRuntimeException(context.CurrentSpan, $"[Component] {name} - param {GetParameterInfo(i).Name} is required");
            }

            globals[GetParameterInfo(i).Name] = value;
        }

        var template = templateService.LoadTemplate("Components", component.GetProperty("path").GetString()!);
        if (template.IsFailed)
        {
            throw new ScriptRuntimeException(context.CurrentSpan, template.ErrorMessage!);
        }

        // Without inheritVariables the component renders in a fresh context that sees only the
        // component functions and its own parameters.
        if (!(component.TryGetProperty("inheritVariables", out var inherit) && inherit.GetBoolean()))
        {
            return template.Content.Render(templateService.CreateContext(globals));
        }

        // With it, the parameters are pushed onto the caller's context and popped in finally, so
        // the caller's globals are restored even if rendering throws.
        context.PushGlobal(globals);
        try
        {
            return context.RenderTemplate(template.Content, arguments, callerContext);
        }
        finally
        {
            context.PopGlobal();
        }
    }

    public ValueTask<object?> InvokeAsync(TemplateContext context, ScriptNode? callerContext, ScriptArray arguments, ScriptBlockStatement? blockStatement) =>
        new(Invoke(context, callerContext, arguments, blockStatement));
}
