/*
 * Supplies template text, JSON configs and locale dictionaries to the site renderer. Each file is
 * read from disk through ResolveFilePath, inherited from LocalBaseRepository, or downloaded over
 * HTTP when the store name or file-name prefix marks it as a remote component. Each public getter
 * maps a template kind to an area folder and delegates to GetString or GetObject. Those methods
 * prefix the area to the path and choose the source. Remote downloads read the component version
 * from Configs/settings.json on every call. Failures come back as Result errors with code 500.
 */
using Microsoft.AspNetCore.Http;
using Storefront.Render.Core.Extensions;
using Storefront.Render.Core.Interfaces;
using Storefront.Shared;
using Storefront.Shared.Models;
using Storefront.Site.Core.Interfaces.Entities;
using System.Text.Json;

namespace Storefront.Site.Local.Repositories
{
    public partial class LocalTemplateRepository : LocalBaseRepository, ITemplateRepository
    {
        public LocalTemplateRepository(IStore store) : base(store)
        {
        }

        /// <summary>
        /// A single static HttpClient is shared by every instance for the remote downloads.
        /// </summary>
        private static readonly HttpClient HttpClient = new();

        public Result<string> GetCustomComponent(string store, string theme, string path, bool useFileServer)
        {
            return GetString(store, "Components", theme, path, useFileServer);
        }

        public Result<string> GetEmailTemplate(string store, string theme, string path, bool useFileServer)
        {
            return GetString(store, "Emails", theme, path, useFileServer);
        }

        public Result<string> GetIncludeTemplate(string store, string theme, string path, bool useFileServer)
        {
            return GetString(store, "Includes", theme, path, useFileServer);
        }

        public Result<string> GetPageTemplate(string store, string theme, string path, bool useFileServer)
        {
            return GetString(store, "Pages", theme, path, useFileServer);
        }

        public Result<T> GetTemplateConfig<T>(string store, string theme, string path, bool useFileServer)
        {
            // Config files are looked up under the Configs area.
            var result = GetObject<T>(store, "Configs", theme, path, useFileServer);

            // GetObject's failure is copied into a fresh Result<T> carrying its message and
            // exception, with code 500.
            if (!result.IsSuccess)
                return Result.Error<T>(result.ErrorMessage, result.Exception, 500);

            return Result.Success(result.Content);
        }

        public Result<string> GetSnippetTemplate(string store, string theme, string path, bool useFileServer)
        {
            return GetString(store, "Snippets", theme, path, useFileServer);
        }

        public Result<object> GetLanguageTemplate(string store, string theme, string filename, bool useFileServer)
        {
            // Locale files sit under Configs/Locales. For example, filename "en" becomes
            // Locales/en.json here, and GetObject then prepends Configs.
            var jsonPath = Path.Combine("Locales", filename + ".json");
            var result = GetObject<JsonElement>(store, "Configs", theme, jsonPath, useFileServer);

            if (!result.IsSuccess)
                return Result.Error<object>(result.ErrorMessage, result.Exception, 500);

            // The parsed JsonElement goes through the ToDictionary extension and is boxed to
            // object to fit the return type.
            return Result.Success((object)result.Content.ToDictionary());
        }

        private Result<string> GetString(string store, string area, string theme, string path, bool useFileServer)
        {
            // The area comes before the path, so "Pages" and "home.html" give Pages/home.html with
            // the platform separator.
            var storePath = Path.Combine(area, path);
            // The store name is matched case-insensitively. The file-name prefix check is
            // case-sensitive and only looks at the last path segment.
            var isWake = store.Equals("wake-components", StringComparison.InvariantCultureIgnoreCase);
            var isWakeFile = Path.GetFileName(path).StartsWith("wake_");

            if (isWake || isWakeFile)
            {
                return GetWakeTextFile(storePath);
            }

            // Any other file is mapped to a local file by the base class, and its error message is
            // passed on unchanged.
            var pathResult = ResolveFilePath(storePath);

            if (pathResult.IsFailed)
            {
                return Result.Error<string>(pathResult.ErrorMessage, 500);
            }

            var text = System.IO.File.ReadAllText(pathResult.Content);

            return Result.Success(text);
        }

        private Result<T> GetObject<T>(string store, string area, string theme, string path, bool useFileServer)
        {
            // These checks match GetString, so text and JSON files choose their source in the same
            // way.
            var isWake = store.Equals("wake-components", StringComparison.InvariantCultureIgnoreCase);
            var isWakeFile = Path.GetFileName(path).StartsWith("wake_");

            var storePath = Path.Combine(area, path);

            string text;
            if (isWake || isWakeFile)
            {
                var result = GetWakeTextFile(storePath);
                if (result.IsFailed)
                {
                    // Any remote failure is reported as a not-found error for the store path.
                    return Result.Error<T>($"[File] [{storePath}] - file not found!", 500);
                }

                text = result.Content;
            }
            else
            {
                var pathResult = ResolveFilePath(storePath);

                if (pathResult.IsFailed)
                {
                    return Result.Error<T>(pathResult.ErrorMessage, 500);
                }

                text = System.IO.File.ReadAllText(pathResult.Content);
            }

            T? success;
            try
            {
                // Malformed JSON throws here and is turned into an error that names the store
                // path.
                success = JsonSerializer.Deserialize<T>(text);
            }
            catch (Exception e)
            {
                return Result.Error<T>($"[File] [{storePath}] - Deserialize error - " + e.Message, 500);
            }

            // For reference types, a JSON literal null deserializes to null and is rejected
            // instead of returned as success.
            if (success == null)
                return Result.Error<T>($"[File] [{storePath}] - Deserialize result is null", 500);

            return Result.Success(success);
        }

        private Result<string> GetWakeTextFile(string path)
        {
            string? wakeComponentsVersion = null;
            // The version is re-read from the local settings file on each download; nothing is
            // cached.
            var filePathResult = ResolveFilePath(Path.Combine("Configs", "settings.json"));
            if (filePathResult.IsSuccess)
            {
                var text = System.IO.File.ReadAllText(filePathResult.Content);
                var json = JsonDocument.Parse(text);

                if (
                    json.RootElement.TryGetProperty("wake_components_version", out var wakeVersionElement)
                )
                {
                    wakeComponentsVersion = wakeVersionElement.GetString();
                }
            }

            // A missing settings file, a missing property, or a null or empty value all fall back
            // to "latest".
            if (string.IsNullOrEmpty(wakeComponentsVersion))
            {
                wakeComponentsVersion = "latest";
            }

            // The version and the full store path, including its area folder, go into the query
            // string.
            using var requestMessage = new HttpRequestMessage(
                HttpMethod.Get,
                VendorUrl.Of($"https://components-cdn.example/wake-components?filtro={wakeComponentsVersion}&busca={path}")
            );

            // The synchronous Send blocks the calling thread until the response arrives.
            using var response = HttpClient.Send(requestMessage);

            // A non-success status becomes a generic error without the HTTP status code.
            if (!response.IsSuccessStatusCode)
            {
                return Result.Error<string>(
                    $"Error getting file from wake-components",
                    500
                );
            }

            using var stream = response.Content.ReadAsStream();
            using var sr = new StreamReader(stream);
            // The whole response body is returned as the file text.
            var content = sr.ReadToEnd();

            return Result.Success(content);
        }
    }
}
