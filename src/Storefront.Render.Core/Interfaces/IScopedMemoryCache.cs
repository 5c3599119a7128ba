/*
 * Contract for a keyed cache that builds a missing value with a factory.
 */
namespace Storefront.Render.Core.Interfaces;

public interface IScopedMemoryCache
{
    T GetOrCreate<T>(string key, Func<T> factory);
}
