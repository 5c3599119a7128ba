/*
 * Asks the GraphQL API for the auth level of a customer access token and passes any client error
 * through as an error result.
 */
using Storefront.Shared.Models;
using Storefront.Site.Core.Interfaces.Clients;
using Storefront.Site.Core.Interfaces.Repositories;

namespace Storefront.Site.Infrastructure.Repositories;

public class CustomerAuthGraphRepository(IGraphQlClient graphQlClient) : ICustomerAuthRepository
{
    public async Task<Result<string>> GetAuthLevel(string customerAccessToken)
    {
        var result = await graphQlClient.SendAsync("query($token: String!) { customerAccessTokenDetails(customerAccessToken: $token) { authLevel } }", new { token = customerAccessToken });
        // If customerAccessTokenDetails is JSON null or any other non-object, the result is the
        // string "None" instead of an error, while a missing field makes GetProperty throw.
        return result.IsFailed ? Result.Error<string>(result.ErrorMessage!) : result.Content.GetProperty("customerAccessTokenDetails") is { ValueKind: System.Text.Json.JsonValueKind.Object } details ? details.GetProperty("authLevel").GetString()! : "None";
    }
}
