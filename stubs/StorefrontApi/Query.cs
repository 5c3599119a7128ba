// Stand-in for the vendor's Storefront API: the root fields, each a lookup in data.json.
using System.Text.Json;

public class Query
{
    public static Dictionary<string, object?> Data = [];

    public static IEnumerable<Dictionary<string, object?>> All(string name) => ((List<object?>)Data[name]!).Cast<Dictionary<string, object?>>();

    private static object? Find(string name, string key, object? value) => All(name).FirstOrDefault(item => Equals(item.GetValueOrDefault(key), value));

    public static object? ToObject(JsonElement element) => element.ValueKind switch
    {
        JsonValueKind.Object => element.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value)),
        JsonValueKind.Array => element.EnumerateArray().Select(ToObject).ToList(),
        JsonValueKind.String => element.GetString(),
        JsonValueKind.Number => element.TryGetInt32(out var number) ? (object)number : element.GetDouble(),
        JsonValueKind.True => true,
        JsonValueKind.False => false,
        _ => null
    };

    public object? Shop() => Data["shop"];

    public object ShopSettings(List<string>? settingNames) => All("shopSettings").Where(setting => settingNames?.Contains((string)setting["name"]!) != false);

    public object? Uri(string url) => Find("uris", "url", url);

    public object Search(string? query) => Find("searches", "query", query) ?? new Dictionary<string, object?> { ["query"] = query };

    public object? Partner(string? partnerAlias, string? partnerAccessToken) =>
        partnerAlias != null ? Find("partners", "partnerAlias", partnerAlias) : Find("partners", "partnerAccessToken", partnerAccessToken);

    public object? CustomerAccessTokenDetails(string customerAccessToken) => Find("customers", "customerAccessToken", customerAccessToken);

    public object? Checkout(string checkoutId) => Find("checkouts", "checkoutId", checkoutId);

    public object? Product(string alias) => Find("products", "alias", alias);

    public object? Hotsite(string url) => Find("hotsites", "url", url);

    public object? BuyList(string url) => Find("buyLists", "url", url);
}
