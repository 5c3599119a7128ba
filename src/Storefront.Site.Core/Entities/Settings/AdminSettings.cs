/*
 * Store admin options, in which the product URL mode defaults to Produto.
 */
using Storefront.Site.Core.Enums;

namespace Storefront.Site.Core.Entities.Settings;

public class AdminSettings
{
    public ProductUrlMode ProductUrlMode { get; set; } = ProductUrlMode.Produto;
}
