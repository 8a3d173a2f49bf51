/*
 * Enumerates four price fields, numbered 0 to 3 in declaration order.
 */
namespace TelraLia.Config
{
    public enum PriceField
    {
        UnitPrice,
        Avance,
        SpecialOfferPeriodID,
        SpecialOfferPrice
    }
}
