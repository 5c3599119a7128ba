/*
 * One snippet file to render, with an optional query name and its variables.
 */
namespace Storefront.Site.Core.Entities.Snippet;

public class SnippetInput
{
    public string FileName { get; set; } = "";
    public string? QueryName { get; set; }
    public Dictionary<string, object?>? Variables { get; set; }
}
