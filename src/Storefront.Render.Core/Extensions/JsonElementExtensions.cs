/*
 * Recursively converts a JsonElement to plain values: objects become Dictionary<string, object?>
 * with snake_case keys, arrays become lists, strings and booleans stay as they are, and JSON null
 * becomes null.
 */
using System.Text.Json;

namespace Storefront.Render.Core.Extensions;

public static class JsonElementExtensions
{
    public static object? ToDictionary(this JsonElement element) => element.ValueKind switch
    {
        JsonValueKind.Object => element.EnumerateObject().ToDictionary(p => JsonNamingPolicy.SnakeCaseLower.ConvertName(p.Name), p => p.Value.ToDictionary()),
        JsonValueKind.Array => element.EnumerateArray().Select(e => e.ToDictionary()).ToList(),
        JsonValueKind.String => element.GetString(),
        JsonValueKind.Number => element.TryGetInt64(out var number) ? (object)number : element.GetDecimal(),
        JsonValueKind.True => true,
        JsonValueKind.False => false,
        _ => null
    };
}
