/*
 * Enumerates eight product fee fields, numbered 0 to 7 in declaration order.
 */
namespace TelraLia.Config
{
    public enum ProductFeeField
    {
        B2BGroupId,
        FeeName,
        FeeNumber,
        Amount,
        IsPercent,
        AddVat,
        RelatedCountryId,
        RelatedProductNumber
    }
}
