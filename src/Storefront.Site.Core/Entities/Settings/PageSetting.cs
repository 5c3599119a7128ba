/*
 * One page entry read from JSON. PageService picks entries by Type, and hotsites use the Customs
 * entry whose Subtype matches. Checkout matching combines Url with the Url of each Routes entry
 * and checks AuthLevel.
 */
using System.Text.Json.Serialization;

namespace Storefront.Site.Core.Entities.Settings;

public class PageSetting
{
    [JsonPropertyName("type")] public string? Type { get; set; }
    [JsonPropertyName("subtype")] public string? Subtype { get; set; }
    [JsonPropertyName("url")] public string? Url { get; set; }
    [JsonPropertyName("path")] public string Path { get; set; } = "";
    [JsonPropertyName("query")] public string? Query { get; set; }
    [JsonPropertyName("customs")] public List<PageSetting>? Customs { get; set; }
    [JsonPropertyName("routes")] public List<PageSetting>? Routes { get; set; }
    [JsonPropertyName("authLevel")] public string? AuthLevel { get; set; }
    [JsonPropertyName("authFallback")] public string? AuthFallback { get; set; }
}
