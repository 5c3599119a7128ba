/*
 * Builds image bytes from request query values; ColorService returns a PNG swatch.
 */
namespace Storefront.Site.Core.Interfaces.Services;

public interface IColorService
{
    Task<byte[]> GetImage(IQueryCollection query);
}
