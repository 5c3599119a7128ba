/*
 * Two product URL modes, numbered 1 and 2; zero has no name.
 */
namespace Storefront.Site.Core.Enums;

public enum ProductUrlMode
{
    Produto = 1,
    Root = 2
}
