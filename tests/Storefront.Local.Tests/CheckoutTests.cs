namespace Storefront.Local.Tests;

[Collection("server")]
public class CheckoutTests(Server server)
{
    [Theory]
    [InlineData("/checkout", "sf_checkout_id=aberto")]
    [InlineData("/checkout/cart", "sf_checkout_id=aberto")]
    [InlineData("/checkout/complete", "sf_checkout_id=aberto;sf_customer_access_token=cliente-new")]
    public async Task CheckoutRendersTheOpenCheckout(string path, string cookies)
    {
        var (response, body) = await server.Send(path, cookies);
        Assert.Equal(200, (int)response.StatusCode);
        Assert.Contains("<h1>Checkout aberto</h1>", body);
        // A valid checkout leaves its cookie alone, so no Set-Cookie header is sent.
        Assert.False(response.Headers.Contains("Set-Cookie"));
    }

    [Fact]
    public async Task CheckoutBelowTheRouteAuthLevelGoesToFallback()
    {
        // cliente-none is below the auth level that /checkout/complete asks for, while cliente-new
        // in the theory above passes.
        var (response, _) = await server.Send("/checkout/complete", "sf_checkout_id=aberto;sf_customer_access_token=cliente-none");
        Assert.Equal((302, "/login"), ((int)response.StatusCode, response.Headers.Location!.OriginalString));
    }

    [Theory]
    [InlineData("fechado")]
    [InlineData("desconhecido")]
    public async Task InvalidCheckoutCookieIsDeleted(string checkoutId)
    {
        var (response, body) = await server.Send("/checkout", $"sf_checkout_id={checkoutId}");
        // The cookie is deleted by an expiry at the Unix epoch; closed and unknown ids both get
        // it, and then the empty checkout renders.
        Assert.StartsWith("sf_checkout_id=; expires=Thu, 01 Jan 1970", response.Headers.GetValues("Set-Cookie").Single());
        Assert.Contains("<h1>Checkout vazio</h1>", body);
    }

    [Fact]
    public async Task OtherPathsGoOnToTheControllers()
    {
        // Paths outside the checkout pages go on to the controllers, and here that gives the
        // not-found page.
        var (response, body) = await server.Send("/checkout/outro", "sf_checkout_id=aberto");
        Assert.Equal(404, (int)response.StatusCode);
        Assert.Contains("<h1>Not found</h1>", body);
    }
}
