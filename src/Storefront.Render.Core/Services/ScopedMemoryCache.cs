/*
 * Caches values per key in a plain dictionary, calling the factory only for keys not yet stored;
 * if the factory throws, nothing is stored and the next call retries.
 */
using Storefront.Render.Core.Interfaces;

namespace Storefront.Render.Core.Services;

public class ScopedMemoryCache : IScopedMemoryCache
{
    private readonly Dictionary<string, object?> _entries = new();

    public T GetOrCreate<T>(string key, Func<T> factory)
    {
        if (!_entries.TryGetValue(key, out var entry))
        {
            _entries[key] = entry = factory();
        }

        // A key must always be read with the same T, or this cast throws.
        return (T)entry!;
    }
}
