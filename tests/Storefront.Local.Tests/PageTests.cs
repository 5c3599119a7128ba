/*
 * Tests page rendering, search, redirects and partner cookies over HTTP on the shared server, and
 * checks NavigationInput parsing and the diacritics helpers directly. Search terms come from
 * busca, or from qr over the path segment. ordenacao is KEY:DIRECTION, pagina is the page, tamanho
 * is the page size, filtro is field__value and precoPor is min;max.
 */
using System.Text.Json;
using Storefront.Site.Core.DTOs.Uris;
using Storefront.Site.Core.Extensions;

namespace Storefront.Local.Tests;

[Collection("server")]
public class PageTests(Server server)
{
    [Theory]
    [InlineData("/", 200, "<h1>Home</h1>")]
    [InlineData("/black-friday", 200, "<h1>Custom Black Friday</h1>")]
    [InlineData("/produto/camiseta-azul", 200, "<h1>Camiseta Azul</h1>")]
    [InlineData("/lista-casamento", 200, "<h1>Lista de Casamento</h1>")]
    [InlineData("/nada-aqui", 404, "<h1>Not found</h1>")]
    [InlineData("/sumiu", 404, "<h1>Not found</h1>")]
    [InlineData("/nada.txt", 404, "<h1>Not found</h1>")]
    [InlineData("/a/b.js", 404, "<h1>Not found</h1>")]
    [InlineData("/robots.txt", 200, "User-agent: *")]
    public async Task PagesRender(string path, int status, string content)
    {
        var (response, body) = await server.Send(path);
        Assert.Equal(status, (int)response.StatusCode);
        Assert.Contains(content, body);
        // The live-reload script goes into HTML responses and only those, so a non-HTML body such
        // as robots.txt must lack it.
        Assert.Equal(response.Content.Headers.ContentType!.MediaType == "text/html", body.Contains("/__livereload"));
    }

    /// <summary>
    /// E.g. tamanho=3 with NAME:DESC lists three items in reverse name order. The two filtro values
    /// share the field cor, so products in either color pass, and then the price bounds 100 to 300
    /// apply.
    /// </summary>
    [Theory]
    [InlineData("/busca?busca=camiseta&ordenacao=PRICE:ASC", "Total: 2</p><li>camiseta-verde</li><li>camiseta-azul</li><script")]
    [InlineData("/busca/a?pagina=2", "Total: 3</p><li>tenis-azul</li><script")]
    [InlineData("/busca/a?tamanho=3&ordenacao=NAME:DESC", "Total: 3</p><li>tenis-azul</li><li>camiseta-verde</li><li>camiseta-azul</li><script")]
    [InlineData("/busca/azul?filtro=cor__azul&filtro=cor__verde&precoPor=100;300", "Total: 1</p><li>tenis-azul</li><script")]
    [InlineData("/busca/t?qr=camiseta%20verde", "Total: 1</p><li>camiseta-verde</li><script")]
    public async Task SearchListsWhatTheApiAnswered(string path, string content)
    {
        Assert.Contains(content, (await server.Send(path)).Body);
    }

    /// <summary>
    /// A term with diacritics goes to its plain path with the original words in qr, and a mapped
    /// search term goes to its page. A root product URL goes to /produto/ with its query string,
    /// and a checkout without a customer goes to login.
    /// </summary>
    [Theory]
    [InlineData("/busca/t%C3%AAnis-azul", 302, "/busca/tenis-azul?qr=t%c3%aanis+azul")]
    [InlineData("/busca?busca=ofertas", 302, "/black-friday")]
    [InlineData("/camiseta-azul?x=1", 301, "/produto/camiseta-azul?x=1")]
    [InlineData("/antigo?a=1", 301, "/novo?a=1")]
    [InlineData("/temporario", 302, "/black-friday")]
    [InlineData("/checkout/complete", 302, "/login")]
    public async Task Redirects(string path, int status, string location)
    {
        var (response, _) = await server.Send(path);
        Assert.Equal((status, location), ((int)response.StatusCode, response.Headers.Location!.OriginalString));
    }

    [Fact]
    public async Task PartnerTokenIsKeptAndSentWithLaterPages()
    {
        var (response, _) = await server.Send("/parceiro-x?redirect=/black-friday");
        Assert.Equal("/black-friday", response.Headers.Location!.OriginalString);
        // Split keeps only name=value and drops the cookie attributes, so the cookie can be sent
        // back by hand, since the client keeps no cookies.
        var cookie = response.Headers.GetValues("Set-Cookie").Single(c => c.StartsWith("sf_partner_access_token=")).Split(';')[0];
        Assert.Equal("sf_partner_access_token=token-parceiro-x", cookie);
        Assert.Contains("<p>Parceiro: Parceiro X</p>", (await server.Send("/", cookie)).Body);
        // Without a redirect parameter, or with the protocol-relative //example.com, the target
        // falls back to /.
        Assert.Equal("/", (await server.Send("/parceiro-x")).Response.Headers.Location!.OriginalString);
        Assert.Equal("/", (await server.Send("/parceiro-x?redirect=//example.com")).Response.Headers.Location!.OriginalString);
    }

    [Fact]
    public void NavigationInputBuildsFiltersPriceAndSelection()
    {
        var input = new NavigationInput { Filtro = ["cor__azul", "tamanho__p", "cor__verde", "semvalor"], PrecoPor = "10.5;20" };
        // Entries are grouped by field in first-seen order, and semvalor, which lacks __, is
        // dropped.
        Assert.Equal("""[{"field":"cor","values":["azul","verde"]},{"field":"tamanho","values":["p"]}]""", JsonSerializer.Serialize(input.BuildFilters()));
        Assert.Equal("""[{"attribute":"cor","value":"azul"},{"attribute":"tamanho","value":"p"},{"attribute":"cor","value":"verde"}]""", JsonSerializer.Serialize(input.BuildAttributeSelection()));
        // precoPor is split at ;, and an empty side gives null.
        Assert.Equal((10.5m, 20m), input.BuildPriceFilter());
        Assert.Equal((null, 30m), new NavigationInput { PrecoPor = ";30" }.BuildPriceFilter());
        Assert.Equal((null, null), new NavigationInput().BuildPriceFilter());
    }

    [Fact]
    public void DiacriticsAreFoundAndReplaced()
    {
        Assert.Equal("tenis-azul-acao", "tênis-azul-ação".ReplaceDiacritics());
        Assert.True("tênis".ContainsDiacritics());
        Assert.False("tenis".ContainsDiacritics());
    }
}
