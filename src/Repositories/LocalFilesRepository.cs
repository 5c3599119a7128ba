/*
 * Serves assets, queries, root files and configuration from the local theme folder, each read from
 * its own subfolder through ResolveFilePath. Text files whose names start with wake_ are
 * downloaded from the components service instead, at the version set in Configs/settings.json. A
 * file that cannot be found comes back as an error Result.
 */
using System.Text.Json;
using Storefront.Shared;
using Storefront.Shared.Models;
using Storefront.Site.Core.Interfaces.Entities;
using Storefront.Site.Core.Interfaces.Repositories;

namespace Storefront.Site.Local.Repositories;

public class LocalFilesRepository : LocalBaseRepository, IFilesRepository
{
    /// <summary>
    /// One static client is shared by every instance and reused across requests.
    /// </summary>
    private static readonly HttpClient HttpClient = new HttpClient();

    public LocalFilesRepository(IStore store) : base(store)
    {
    }

    public async Task<Result<string>> GetAsset(string path)
    {
        return await GetTextFile(Path.Combine("Assets", path));
    }

    public async Task<Result<string>> GetQuery(string path)
    {
        return await GetTextFile(Path.Combine("Queries", path));
    }

    public async Task<Result<(byte[] Bytes, string ContentType)>> GetRoot(string path)
    {
        return await GetFile(Path.Combine("Root", path));
    }

    /// <summary>
    /// Fetches a shared component file filtered by the given theme, and returns the body unchanged
    /// on any success status.
    /// </summary>
    public async Task<Result<string?>> GetWakeFile(string path, string? theme)
    {
        using var response = await HttpClient.GetAsync(VendorUrl.Of($"https://components.vendor.example/components?filtro={theme}&busca={path}"));

        if (!response.IsSuccessStatusCode)
        {
            return Result.Error<string?>("Error getting file from wake-components");
        }
        
        var fileContent = await response.Content.ReadAsStringAsync();
        return fileContent;
    }

    /// <summary>
    /// Deserializes a JSON file under Configs into T; a missing file yields an error Result, while
    /// malformed JSON throws from the deserializer.
    /// </summary>
    public async Task<Result<T?>> GetSettings<T>(string path, bool useCache = true)
    {
        var checkedPath = Path.Combine("Configs", path);
        var filePathResult = ResolveFilePath(checkedPath);
        if (filePathResult.IsFailed)
        {
            return Result.Error<T?>(filePathResult.ErrorMessage);
        }
        
        var file = await File.ReadAllTextAsync(filePathResult.Content);
        var settings = JsonSerializer.Deserialize<T>(file);
        return settings;
    }

    public async Task<Result<(byte[] Bytes, string ContentType)>> GetFile(string path)
    {
        var resolvedPath = ResolveFilePath(path);
        if (resolvedPath.IsFailed)
        {
            return Result.Error<(byte[] Bytes, string ContentType)>(resolvedPath.ErrorMessage);
        }
        
        var file = await File.ReadAllBytesAsync(resolvedPath.Content);
        // The content type comes from the file extension, so logo.png gives image/png.
        return (file, MimeMapping.MimeUtility.GetMimeMapping(resolvedPath.Content));
    }

    public async Task<Result<string?>> GetWakeTextFile(string path, string? theme)
    {
        // The components version comes from wake_components_version in Configs/settings.json; when
        // the file, the property or its value is missing or empty, latest is used.
        string? version = null;
        var settingsPathResult = ResolveFilePath(Path.Combine("Configs", "settings.json"));
        if (settingsPathResult.IsSuccess)
        {
            var settingsContent = await File.ReadAllTextAsync(settingsPathResult.Content);
            var jsonDocument = System.Text.Json.JsonDocument.Parse(settingsContent);
            if (jsonDocument.RootElement.TryGetProperty("wake_components_version", out var jsonContent))
            {
                version = jsonContent.GetString();
            }
        }

        if (string.IsNullOrEmpty(version))
        {
            version = "latest";
        }
        
        using var request = new HttpRequestMessage(HttpMethod.Get, VendorUrl.Of($"https://components.vendor.example/components?filtro={version}&busca={path}"));
        using var response = HttpClient.Send(request);

        if (!response.IsSuccessStatusCode)
        {
            return Result.Error<string?>("Error getting file from wake-components");
        }

        await using var resultStream = await response.Content.ReadAsStreamAsync();
        using var streamReader = new StreamReader(resultStream);
        var fileContent = await streamReader.ReadToEndAsync();
        return Result.Success(fileContent);
    }
    
    /// <summary>
    /// Names starting with wake_ bypass the local folder; the path keeps its Assets or Queries
    /// prefix, so Queries/wake_menu.graphql is requested exactly like that.
    /// </summary>
    private async Task<Result<string?>> GetTextFile(string path) 
    {
        var fileName = Path.GetFileName(path);

        if (fileName.StartsWith("wake_"))
        {
            return await GetWakeTextFile(path, null);
        }
        
        var resolvedPath = ResolveFilePath(path);
        if (resolvedPath.IsSuccess)
        {
            var file = await File.ReadAllTextAsync(resolvedPath.Content);
            return Result.Success(file);
        }

        return Result.Error<string?>($"[File] - {path} file not found");
    }

    /// <summary>
    /// Local folders carry no commit history, so this always returns an error.
    /// </summary>
    public Task<Result<DateTime>> GetLastCommitDate()
    {
        return Task.FromResult(Result.Error<DateTime>("[File] - last commit date is not available for local files"));
    }
}
