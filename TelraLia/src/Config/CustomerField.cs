/*
 * Enumerates 28 customer fields, from company and address data through B2B login, discount and
 * state settings; values run from 0 to 27 in declaration order, so inserting a member renumbers
 * every later one.
 */
namespace TelraLia.Config
{
    public enum CustomerField
    {
        Company,
        Name,
        Address,
        Address2,
        ZipCode,
        City,
        CountryID,
        Phone,
        Fax,
        Email,
        VATRegnum,
        ReservedField1,
        ReservedField2,
        ReservedField3,
        ReservedField4,
        ReservedField5,
        IsB2BCustomer,
        B2BGroupNumber,
        B2BUsername,
        B2BPassword,
        EAN,
        TypeID,
        GroupNumber,
        LanguageID,
        DiscountTriggerPurchaseAmount,
        DiscountAmount,
        DiscountEnableFreeShipping,
        State
    }
}
