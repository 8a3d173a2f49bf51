/*
 * Enumerates six product group fields, numbered 0 to 5 in declaration order.
 */
namespace TelraLia.Config
{
    public enum ProductGroupField
    {
        ProductCatName,
        Hidden,
        SortOrder,
        ProductCatLink,
        ProductCatDescription,
        ParentCategoryNumber
    }
}
