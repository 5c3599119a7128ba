/*
 * Draws a 40 by 40 PNG swatch for the color named by the cor query value. It uses the first
 * colors.json entry whose name matches case-insensitively or whose alias patterns match. The
 * entry's hex list is drawn as equal vertical stripes from left to right, and no match or a failed
 * settings read gives a fully transparent image.
 */
using System.Text.Json;
using SkiaSharp;
using Storefront.Site.Core.Interfaces.Repositories;
using Storefront.Site.Core.Interfaces.Services;

namespace Storefront.Site.Core.Services;

public class ColorService(IFilesRepository filesRepository) : IColorService
{
    private const int Size = 40;

    public async Task<byte[]> GetImage(IQueryCollection query)
    {
        var name = query["cor"].ToString();
        var colors = await filesRepository.GetSettings<JsonElement>("colors.json");
        var color = colors.IsSuccess ? colors.Content.EnumerateArray().FirstOrDefault(c => Matches(c, name)) : default;
        var hexes = color.ValueKind == JsonValueKind.Object ? color.GetProperty("hex").EnumerateArray().Select(h => h.GetString()!).ToArray() : [];

        using var bitmap = new SKBitmap(Size, Size);
        using var canvas = new SKCanvas(bitmap);
        canvas.Clear(SKColors.Transparent);
        for (var i = 0; i < hexes.Length; i++)
        {
            using var paint = new SKPaint { Color = SKColor.Parse(hexes[i]) };
            // With three colors, the stripes span 0 to 13.33, 13.33 to 26.67 and 26.67 to 40
            // pixels.
            canvas.DrawRect(new SKRect(Size * i / (float)hexes.Length, 0, Size * (i + 1) / (float)hexes.Length, Size), paint);
        }

        return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
    }

    private static bool Matches(JsonElement color, string name) =>
        string.Equals(color.GetProperty("name").GetString(), name, StringComparison.OrdinalIgnoreCase) ||
        (color.TryGetProperty("alias", out var alias) && (alias.GetString() ?? "").Split('|').Any(pattern => Like(name, pattern)));

    /// <summary>
    /// A star at either end acts as a wildcard and all comparisons ignore case: *azul matches names
    /// ending in azul, azul* matches names starting with it, and *azul* matches any name containing
    /// it. A lone * matches everything.
    /// </summary>
    private static bool Like(string name, string pattern)
    {
        var text = pattern.Trim('*');
        const StringComparison ignoreCase = StringComparison.OrdinalIgnoreCase;
        return (pattern.StartsWith('*'), pattern.EndsWith('*')) switch
        {
            (true, true) => name.Contains(text, ignoreCase),
            (true, false) => name.EndsWith(text, ignoreCase),
            (false, true) => name.StartsWith(text, ignoreCase),
            _ => name.Equals(text, ignoreCase)
        };
    }
}
