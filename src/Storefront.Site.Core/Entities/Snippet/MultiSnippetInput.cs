/*
 * Lists the snippet files to render, with one shared optional query and its variables.
 */
namespace Storefront.Site.Core.Entities.Snippet;

public class MultiSnippetInput
{
    public List<string> FileNames { get; set; } = [];
    public string? QueryName { get; set; }
    public Dictionary<string, object?>? Variables { get; set; }
}
