/*
 * Page kinds serialized as strings by member name, except BUY_LIST and NOT_FOUND for the last two.
 */
using System.Text.Json.Serialization;

namespace Storefront.Site.Core.Entities.Uris;

[JsonConverter(typeof(JsonStringEnumConverter<PageKind>))]
public enum PageKind
{
    File,
    Partner,
    Hotsite,
    Product,
    Redirect,
    [JsonStringEnumMemberName("BUY_LIST")] Buylist,
    [JsonStringEnumMemberName("NOT_FOUND")] NotFound
}
