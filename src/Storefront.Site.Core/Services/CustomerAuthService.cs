using Storefront.Site.Core.Interfaces.Repositories;

namespace Storefront.Site.Core.Services;

public class CustomerAuthService(ICustomerAuthRepository customerAuthRepository)
{
    /// <summary>
    /// Ordered from weakest to strongest, so the index of a level is its rank.
    /// </summary>
    private static readonly string[] Levels = ["None", "New", "Authenticated"];

    public async Task<bool> HasAuthLevel(HttpContext context, string authLevel)
    {
        var level = context.Request.Cookies.TryGetValue("sf_customer_access_token", out var token) ? (await customerAuthRepository.GetAuthLevel(token)).Content : null;
        // No cookie or a failed lookup counts as None. New against Authenticated gives 1 >= 2,
        // which is false, and a required level that is not in the list ranks -1 and always passes.
        return Array.IndexOf(Levels, level ?? "None") >= Array.IndexOf(Levels, authLevel);
    }
}
