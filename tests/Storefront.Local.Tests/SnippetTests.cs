/*
 * Tests the snippet endpoints, which take a JSON body naming a theme file, a GraphQL query file
 * and its variables. /snippet returns HTML, /snippet/detailed returns that HTML with the query
 * data, and /snippet/multi returns one rendering per file from a single query.
 */
using System.Text.Json;

namespace Storefront.Local.Tests;

[Collection("server")]
public class SnippetTests(Server server)
{
    private const string Request = """{"fileName": "products.html", "queryName": "products.graphql", "variables": {"query": "camiseta"}}""";
    /// <summary>
    /// The footer and badge show the store name, loja-teste, that Send puts in every request's
    /// cookie; only this prefix of the body is compared.
    /// </summary>
    private const string Html = "<ul><li>Camiseta Azul</li>\n<li>Camiseta Verde</li>\n</ul><footer>loja-teste</footer>\n<span class=\"badge\">oficial loja-teste</span>";

    [Fact]
    public async Task SnippetRendersWithComponentsAndInclude()
    {
        var (response, body) = await server.Send("/snippet", json: Request);
        Assert.Equal("text/html", response.Content.Headers.ContentType!.MediaType);
        Assert.StartsWith(Html, body);
    }

    [Fact]
    public async Task DetailedSnippetHasHtmlAndData()
    {
        var body = JsonDocument.Parse((await server.Send("/snippet/detailed", json: Request)).Body).RootElement;
        Assert.StartsWith(Html, body.GetProperty("html").GetString());
        // Two nodes, matching the two list items in the HTML.
        Assert.Equal(2, body.GetProperty("data").GetProperty("search").GetProperty("products").GetProperty("nodes").GetArrayLength());
    }

    [Fact]
    public async Task MultiSnippetRendersEachFileFromOneQuery()
    {
        var json = """{"fileNames": ["products.html", "count.html"], "queryName": "products.graphql", "variables": {"query": "camiseta"}}""";
        var body = JsonDocument.Parse((await server.Send("/snippet/multi", json: json)).Body).RootElement;
        Assert.StartsWith(Html, body.GetProperty("products.html").GetString());
        Assert.Equal("2 produtos\n", body.GetProperty("count.html").GetString());
    }

    [Theory]
    [InlineData("broken.html", "Snippets/broken.html(2,")]
    [InlineData("nope.html", "Snippets/nope.html")]
    [InlineData("missing-param.html", "param product is required")]
    public async Task BrokenOrMissingSnippetIsAnError(string fileName, string error)
    {
        // With $$, single braces stay literal and {{fileName}} inserts the name; no query file is
        // given.
        var (response, body) = await server.Send("/snippet", json: $$"""{"fileName": "{{fileName}}"}""");
        Assert.Equal(500, (int)response.StatusCode);
        Assert.Contains(error, body);
    }
}
