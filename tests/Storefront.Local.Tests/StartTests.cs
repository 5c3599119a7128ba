/*
 * Tests the storefront's command line and a few endpoints. It covers the shared server's startup
 * messages, saving the token and port to a config file, rejected arguments that print help, and
 * the static bundle, file and color-image endpoints.
 */
using System.Text.Json;

namespace Storefront.Local.Tests;

[Collection("server")]
public class StartTests(Server server)
{
    private const string Token = "tcs_abc_0123456789abcdef0123456789abcdef";

    [Fact]
    public async Task StartServesThemeAndOpensBrowser()
    {
        var output = server.Storefront.Output;
        Assert.Contains("[INFO] Starting server at: https://localhost:5511", output);
        Assert.Contains($"[INFO] Watching files at: {server.Theme}", output);
        // The browser launch shows up as an xdg-open line in the captured output.
        Assert.Contains("xdg-open https://localhost:5511", output);
        var response = await server.Client.GetAsync("/robots.txt");
        Assert.Contains("storefront-local-store-name=loja-teste", string.Join(";", response.Headers.GetValues("Set-Cookie")));
    }

    [Fact]
    public void SavedTokenIsUsedByLaterStart()
    {
        // The saved config lives next to the executable. finally deletes it so that later starts,
        // such as the token-not-found case, see none.
        var config = Path.Combine(Path.GetDirectoryName(Run.Storefront)!, "storefront.config");
        try
        {
            // The using block kills this process before the config is read back.
            using (var save = new Run(Run.Storefront, $"--token {Token} --save -d {server.Theme} -p 5521"))
            {
                Assert.Contains("[INFO] Configuration saved.", save.WaitFor("Press Ctrl+C").Output);
            }

            var saved = JsonDocument.Parse(File.ReadAllText(config)).RootElement;
            Assert.Equal((Token, 5521), (saved.GetProperty("Token").GetString(), saved.GetProperty("Port").GetInt32()));
            // No --token is given here, so this start only works with the saved token.
            using var start = new Run(Run.Storefront, $"-d {server.Theme} -p 5522");
            start.WaitFor("[INFO] Starting server at: https://localhost:5522");
        }
        finally
        {
            File.Delete(config);
        }
    }

    /// <summary>
    /// Each row's {0} takes the theme path, and {0}/Pages is a folder without the core directories.
    /// Every case must exit and print the help with its error.
    /// </summary>
    [Theory]
    [InlineData("-d {0}", "Token not found.")]
    [InlineData("-t tcs_abc_123 -d {0}", "Token is in invalid format")]
    [InlineData("-t " + Token + " -d {0}/Pages", "The specified directory is missing core directories.")]
    [InlineData("--bogus", "Option 'bogus' is unknown.")]
    public void InvalidStartShowsHelp(string arguments, string error)
    {
        using var run = new Run(Run.Storefront, string.Format(arguments, server.Theme));
        var output = run.Exit();
        Assert.Contains("bravono.storefront", output);
        Assert.Contains(error, output);
        Assert.DoesNotContain("[INFO] Starting server", output);
    }

    /// <summary>
    /// The bundle joins the files named in paths for the given type; the js row expects app and
    /// wake_lib together in one minified body.
    /// </summary>
    [Theory]
    [InlineData("/localstatic/bundle?type=js&paths=app,wake_lib", "application/javascript", "function soma(n,t){return n+t}\nconsole.log(\"wake lib\")")]
    [InlineData("/localstatic/bundle?type=css&paths=app", "text/css", "body{color:#f00}")]
    [InlineData("/localstatic/img/Logo.svg", "image/svg+xml", "<svg")]
    [InlineData("/localstatic/fonts/icons.woff2", "font/woff2", "font")]
    public async Task StaticFilesAreServed(string path, string contentType, string content)
    {
        var (response, body) = await server.Send(path);
        Assert.Equal(contentType, response.Content.Headers.ContentType!.MediaType);
        Assert.Contains(content, body);
    }

    /// <summary>
    /// An unknown bundle type and a path with // both give 400, and a missing image gives 404.
    /// </summary>
    [Theory]
    [InlineData("/localstatic/bundle?type=xml&paths=app", 400)]
    [InlineData("/localstatic/img/nada.png", 404)]
    [InlineData("/localstatic/img//etc/passwd", 400)]
    public async Task StaticErrors(string path, int status)
    {
        Assert.Equal(status, (int)(await server.Send(path)).Response.StatusCode);
    }

    /// <summary>
    /// Pixels are read at x 5 and x 35 on row 20, as #AARRGGBB strings. Equal sides mean one color,
    /// alpha 00 means fully transparent, and the upper-case name still gets two colors.
    /// </summary>
    [Theory]
    [InlineData("azul-marinho", "#ff0000ff", "#ff0000ff")]
    [InlineData("BANDEIRA", "#ffff0000", "#ff00ff00")]
    [InlineData("roxo", "#00000000", "#00000000")]
    public async Task ColorHandlerDrawsTheMatchingColor(string name, string left, string right)
    {
        var response = await server.Client.GetAsync($"/colorhandler?cor={name}");
        Assert.Equal("image/png", response.Content.Headers.ContentType!.MediaType);
        using var image = SkiaSharp.SKBitmap.Decode(await response.Content.ReadAsByteArrayAsync());
        Assert.Equal((left, right), (image.GetPixel(5, 20).ToString(), image.GetPixel(35, 20).ToString()));
    }
}
