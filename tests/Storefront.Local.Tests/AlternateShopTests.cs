namespace Storefront.Local.Tests;

public class AlternateShop() : Server(5512, 5598, Prepare())
{
    private static string Prepare()
    {
        var root = Directory.CreateTempSubdirectory("standin").FullName;
        foreach (var file in new[] { "schema.graphql", "data.json", "version.txt" })
        {
            File.Copy(Path.Combine(Run.Root, "stubs", "StorefrontApi", file), Path.Combine(root, file));
        }

        var data = Path.Combine(root, "data.json");
        // Every "value": "1" in the copied data.json becomes "2", and this fixture's server starts
        // on that copy.
        File.WriteAllText(data, File.ReadAllText(data).Replace("\"value\": \"1\"", "\"value\": \"2\""));
        return root;
    }
}

[Collection("server")]
public class AlternateShopTests(AlternateShop shop) : IClassFixture<AlternateShop>
{
    [Fact]
    public async Task ProductUrlModeTwoServesProductsAtRoot()
    {
        var (response, _) = await shop.Send("/produto/camiseta-azul?x=1");
        Assert.Equal((301, "/camiseta-azul?x=1"), ((int)response.StatusCode, response.Headers.Location!.OriginalString));
        Assert.Contains("<h1>Camiseta Azul</h1>", (await shop.Send("/camiseta-azul")).Body);
    }

    [Fact]
    public void NewerVersionStopsStartAndWarnsInHelp()
    {
        File.WriteAllText(Path.Combine(shop.StandInRoot, "version.txt"), "1.1");
        using var start = new Run(Run.Storefront, $"--token tcs_abc_0123456789abcdef0123456789abcdef -d {shop.Theme} -p 5523", 5598);
        var output = start.Exit();
        Assert.Contains("[ERROR] You're running an outdated version", output);
        Assert.DoesNotContain("[INFO] Starting server", output);
        using var help = new Run(Run.Storefront, "--bogus", 5598);
        Assert.Contains("WARNING(S):", help.Exit());
    }
}
