/*
 * Enumerates 42 product fields, from vendor number and name through prices, stock, descriptions,
 * variant master data, ten reserved fields, meta description, barcode and location; values run
 * from 0 to 41 in declaration order, so inserting a member shifts every later value.
 */
namespace TelraLia.Config
{
    public enum ProductField
    {
        VendorNumber,
        ProductName,
        ProductCategoryNumber,
        ProdType,
        CostPrice,
        Weight,
        PictureLink,
        PictureBigLink,
        PDFLink,
        StockCount,
        StockLimit,
        DeliverTime,
        DeliverTimeNotInStock,
        ShortDescription,
        LongDescription,
        LongDescription2,
        KeyWords,
        UnitNumber,
        Hidden,
        FrontPage,
        News,
        NewsPeriod,
        SortOrder,
        MinBuyAmount,
        MinBuyAmountB2B,
        RetailPrice,
        EDBPrices,
        IsVariantMaster,
        MasterProdNumber,
        ReservedField1,
        ReservedField2,
        ReservedField3,
        ReservedField4,
        ReservedField5,
        ReservedField6,
        ReservedField7,
        ReservedField8,
        ReservedField9,
        ReservedField10,
        MetaDescription,
        BarcodeNumber,
        LocationNumber
    }
}
