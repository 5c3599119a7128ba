/*
 * A named setting value; GetIntValue returns null when Value is missing or is not an integer.
 */
namespace Storefront.Site.Core.Entities.Settings;

public class ShopSetting
{
    public string Name { get; set; } = "";
    public string? Value { get; set; }

    public int? GetIntValue() => int.TryParse(Value, out var value) ? value : null;
}
