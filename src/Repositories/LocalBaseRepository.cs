/*
 * Base for repositories that read files from the store's local folder. A relative path is resolved
 * against IStore.LocalPath, with OS-specific separators and case-insensitive file name matching.
 */
using Storefront.Shared.Models;
using Storefront.Site.Core.Interfaces.Entities;

namespace Storefront.Site.Local.Repositories;

public class LocalBaseRepository
{
    private static readonly EnumerationOptions Options = new EnumerationOptions()
    {
        MatchCasing = MatchCasing.CaseInsensitive
    };
    
    private readonly IStore _store;
    public LocalBaseRepository(IStore store)
    {
        _store = store;
    }
    
    protected IStore Store => _store;
    
    protected Result<string> ResolveFilePath(string path)
    {
        var directory = Path.GetDirectoryName(Path.Combine(ConvertToOSPath(_store.LocalPath), ConvertToOSPath(path)));
        // The directory is checked first because GetFiles throws on a missing one; the relative
        // path then serves as the search pattern, and the first match wins.
        var result = Directory.Exists(directory) ? Directory.GetFiles(ConvertToOSPath(_store.LocalPath), ConvertToOSPath(path), Options).FirstOrDefault() : null;
        return string.IsNullOrEmpty(result) ? Result.Error<string>($"[File] - {path} file not found") : result;
    }
    
    /// <summary>
    /// Normalizes separators for the current OS: on Linux, Configs\pages.json becomes
    /// Configs/pages.json, and on Windows the reverse happens; other paths are returned unchanged.
    /// </summary>
    protected string ConvertToOSPath(string path)
    {
        return Path.DirectorySeparatorChar switch
        {
            '/' when path.Contains('\\') => path.Replace('\\', '/'),
            '\\' when path.Contains('/') => path.Replace('/', '\\'),
            _ => path
        };
    }
}
