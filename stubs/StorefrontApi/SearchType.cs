// Stand-in for the vendor's Storefront API: the products of a search, filtered, sorted and paged.
using GraphQL;

[GraphQLMetadata("Search")]
public class SearchType
{
    public object Products(IResolveFieldContext context)
    {
        var term = (string?)((Dictionary<string, object?>)context.Source!).GetValueOrDefault("query");
        var filters = context.GetArgument<List<Dictionary<string, object?>>>("filters") ?? [];
        var (minPrice, maxPrice) = (context.GetArgument<double?>("minPrice"), context.GetArgument<double?>("maxPrice"));
        var products = Query.All("products")
            .Where(product => term == null || ((string)product["name"]!).Contains(term, StringComparison.OrdinalIgnoreCase))
            .Where(product => filters.All(filter => ((IEnumerable<object?>)filter["values"]!).Contains(product.GetValueOrDefault((string)filter["field"]!))))
            .Where(product => Convert.ToDouble(product["price"]) >= (minPrice ?? 0) && Convert.ToDouble(product["price"]) <= (maxPrice ?? double.MaxValue))
            .OrderBy(product => context.GetArgument("sortKey", "NAME") == "PRICE" ? product["price"] : product["name"])
            .ToList();
        if (context.GetArgument<string>("sortDirection") == "DESC")
        {
            products.Reverse();
        }

        var pageSize = context.GetArgument("pageSize", 24);
        var nodes = products.Skip((context.GetArgument("page", 1) - 1) * pageSize).Take(pageSize);
        return new Dictionary<string, object?> { ["totalCount"] = products.Count, ["nodes"] = nodes.ToList() };
    }
}
