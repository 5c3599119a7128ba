/*
 * Holds listing query options and turns them into the filter, price-range and attribute-selection
 * values that are passed on as query variables.
 */
using System.Globalization;

namespace Storefront.Site.Core.DTOs.Uris;

public class NavigationInput
{
    public int Pagina { get; set; } = 1;
    public int? Tamanho { get; set; }
    public string Ordenacao { get; set; } = "NAME:ASC";
    public List<string> Filtro { get; set; } = [];
    public string? PrecoPor { get; set; }
    public string? Redirect { get; set; }

    /// <summary>
    /// Groups pairs by field, so color__red, color__blue and size__M give color [red, blue] and
    /// size [M].
    /// </summary>
    public List<object> BuildFilters() =>
        Pairs().GroupBy(p => p[0]).Select(g => (object)new { field = g.Key, values = g.Select(p => p[1]).ToList() }).ToList();

    public (decimal? min, decimal? max) BuildPriceFilter()
    {
        // "10;20.5" gives (10, 20.5) and "10" gives (10, null); an unparsable or missing part
        // gives null, and the dot is the decimal separator.
        var prices = (PrecoPor ?? "").Split(';');
        return (Price(prices[0]), prices.Length > 1 ? Price(prices[1]) : null);
    }

    public List<object> BuildAttributeSelection() => Pairs().Select(p => (object)new { attribute = p[0], value = p[1] }).ToList();

    /// <summary>
    /// Splits only at the first double underscore, so a__b__c gives a and b__c; entries without a
    /// double underscore are dropped.
    /// </summary>
    private IEnumerable<string[]> Pairs() => Filtro.Select(f => f.Split("__", 2)).Where(p => p.Length == 2);

    private static decimal? Price(string text) => decimal.TryParse(text, CultureInfo.InvariantCulture, out var price) ? price : null;
}
