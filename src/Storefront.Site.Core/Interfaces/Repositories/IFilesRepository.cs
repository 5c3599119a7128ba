/*
 * Reads query text, raw files with their content type, and typed settings files by path, with
 * settings optionally cached.
 */
using Storefront.Shared.Models;

namespace Storefront.Site.Core.Interfaces.Repositories;

public interface IFilesRepository
{
    Task<Result<string>> GetQuery(string path);
    Task<Result<(byte[] Bytes, string ContentType)>> GetRoot(string path);
    Task<Result<T?>> GetSettings<T>(string path, bool useCache = true);
}
