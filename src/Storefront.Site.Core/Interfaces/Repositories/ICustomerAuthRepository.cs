/*
 * Looks up the auth level string for a customer access token.
 */
using Storefront.Shared.Models;

namespace Storefront.Site.Core.Interfaces.Repositories;

public interface ICustomerAuthRepository
{
    Task<Result<string>> GetAuthLevel(string customerAccessToken);
}
