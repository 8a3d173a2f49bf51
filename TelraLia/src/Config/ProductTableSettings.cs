/*
 * Holds boolean switches, one per product column, read and written through the base class's
 * update-field helpers. Every property pair passes ProductField as the type argument and the
 * matching member as key, so the values live in TableSettingsBase rather than in this class. The
 * XML node reaches the base constructor untouched, and since each property reads and writes only
 * its own key, the order of the properties carries no meaning.
 */
using System.Xml;

namespace TelraLia.Config
{
    /// <summary>
    /// To add a column switch, copy a property pair and change both enum references together; a
    /// getter and setter naming different members would write one column's flag and read another's.
    /// </summary>
    public class ProductTableSettings : TableSettingsBase
    {
        /// <summary>
        /// Only forwards the node; any reading of it happens in TableSettingsBase.
        /// </summary>
        public ProductTableSettings( XmlNode pNode )
            : base( pNode )
        {}
        /// <summary>
        /// None of the getters here has a fallback or default of its own, so the base helper alone
        /// decides what a switch that was never set returns.
        /// </summary>
        public bool UpdateVendorNumber
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.VendorNumber ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.VendorNumber, value ); }
        }
        /// <summary>
        /// ProductName is a single key; renaming its enum member without changing both lines here
        /// breaks compilation rather than silently pointing at another column.
        /// </summary>
        public bool UpdateProductName
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.ProductName ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.ProductName, value ); }
        }
        /// <summary>
        /// ProductCategoryNumber is a ProductField member, distinct from anything in
        /// ProductGroupField, even though it names a category.
        /// </summary>
        public bool UpdateProductCategoryNumber
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.ProductCategoryNumber ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.ProductCategoryNumber, value ); }
        }
        public bool UpdateProdType
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.ProdType ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.ProdType, value ); }
        }
        /// <summary>
        /// CostPrice and RetailPrice are switched in this class, while unit and special offer
        /// prices are switched on PriceTableSettings; enabling one here leaves those untouched.
        /// </summary>
        public bool UpdateCostPrice
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.CostPrice ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.CostPrice, value ); }
        }
        public bool UpdateWeight
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.Weight ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.Weight, value ); }
        }
        /// <summary>
        /// The three link switches (picture, big picture, PDF) are separate keys, so enabling one
        /// does not enable the others.
        /// </summary>
        public bool UpdatePictureLink
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.PictureLink ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.PictureLink, value ); }
        }
        public bool UpdatePictureBigLink
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.PictureBigLink ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.PictureBigLink, value ); }
        }
        public bool UpdatePDFLink
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.PDFLink ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.PDFLink, value ); }
        }
        /// <summary>
        /// StockCount and StockLimit are separate members; a caller that wants both stock columns
        /// covered must set both.
        /// </summary>
        public bool UpdateStockCount
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.StockCount ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.StockCount, value ); }
        }
        public bool UpdateStockLimit
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.StockLimit ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.StockLimit, value ); }
        }
        /// <summary>
        /// DeliverTime and DeliverTimeNotInStock are likewise independent keys.
        /// </summary>
        public bool UpdateDeliverTime
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.DeliverTime ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.DeliverTime, value ); }
        }
        public bool UpdateDeliverTimeNotInStock
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.DeliverTimeNotInStock ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.DeliverTimeNotInStock, value ); }
        }
        /// <summary>
        /// Short, long and second long description each have their own key; LongDescription2 is not
        /// implied by LongDescription.
        /// </summary>
        public bool UpdateShortDescription
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.ShortDescription ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.ShortDescription, value ); }
        }
        public bool UpdateLongDescription
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.LongDescription ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.LongDescription, value ); }
        }
        public bool UpdateLongDescription2
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.LongDescription2 ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.LongDescription2, value ); }
        }
        /// <summary>
        /// KeyWords and UnitNumber are plain switches with no tie to the description or price keys
        /// around them.
        /// </summary>
        public bool UpdateKeyWords
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.KeyWords ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.KeyWords, value ); }
        }
        public bool UpdateUnitNumber
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.UnitNumber ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.UnitNumber, value ); }
        }
        /// <summary>
        /// UpdateHidden and UpdateSortOrder also exist on the group settings but with
        /// ProductGroupField keys, so the two classes never share these switches.
        /// </summary>
        public bool UpdateHidden
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.Hidden ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.Hidden, value ); }
        }
        public bool UpdateFrontPage
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.FrontPage ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.FrontPage, value ); }
        }
        /// <summary>
        /// News and NewsPeriod are toggled separately; turning on one leaves the other at whatever
        /// the base holds.
        /// </summary>
        public bool UpdateNews
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.News ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.News, value ); }
        }
        public bool UpdateNewsPeriod
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.NewsPeriod ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.NewsPeriod, value ); }
        }
        public bool UpdateSortOrder
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.SortOrder ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.SortOrder, value ); }
        }
        /// <summary>
        /// The plain and B2B minimum buy amounts are two members, so they are switched one at a
        /// time.
        /// </summary>
        public bool UpdateMinBuyAmount
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.MinBuyAmount ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.MinBuyAmount, value ); }
        }
        public bool UpdateMinBuyAmountB2B
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.MinBuyAmountB2B ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.MinBuyAmountB2B, value ); }
        }
        public bool UpdateRetailPrice
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.RetailPrice ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.RetailPrice, value ); }
        }
        /// <summary>
        /// EDBPrices is kept as the enum member name as it stands and is switched like any other
        /// column.
        /// </summary>
        public bool UpdateEDBPrices
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.EDBPrices ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.EDBPrices, value ); }
        }
        /// <summary>
        /// IsVariantMaster and MasterProdNumber are separate keys and nothing here ties them
        /// together, so a caller who needs both changed sets both.
        /// </summary>
        public bool UpdateIsVariantMaster
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.IsVariantMaster ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.IsVariantMaster, value ); }
        }
        public bool UpdateMasterProdNumber
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.MasterProdNumber ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.MasterProdNumber, value ); }
        }
        /// <summary>
        /// Ten reserved-field switches follow, ReservedField1 to ReservedField10, twice as many as
        /// the customer settings expose; each maps to the member with the same number.
        /// </summary>
        public bool UpdateReservedField1
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.ReservedField1 ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.ReservedField1, value ); }
        }
        public bool UpdateReservedField2
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.ReservedField2 ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.ReservedField2, value ); }
        }
        public bool UpdateReservedField3
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.ReservedField3 ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.ReservedField3, value ); }
        }
        public bool UpdateReservedField4
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.ReservedField4 ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.ReservedField4, value ); }
        }
        public bool UpdateReservedField5
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.ReservedField5 ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.ReservedField5, value ); }
        }
        public bool UpdateReservedField6
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.ReservedField6 ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.ReservedField6, value ); }
        }
        public bool UpdateReservedField7
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.ReservedField7 ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.ReservedField7, value ); }
        }
        public bool UpdateReservedField8
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.ReservedField8 ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.ReservedField8, value ); }
        }
        public bool UpdateReservedField9
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.ReservedField9 ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.ReservedField9, value ); }
        }
        public bool UpdateReservedField10
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.ReservedField10 ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.ReservedField10, value ); }
        }
        /// <summary>
        /// MetaDescription is separate from the short and long description keys above.
        /// </summary>
        public bool UpdateMetaDescription
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.MetaDescription ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.MetaDescription, value ); }
        }
        /// <summary>
        /// BarcodeNumber and LocationNumber are the last two switches; as everywhere in the class,
        /// each getter and setter pair names one member only.
        /// </summary>
        public bool UpdateBarcodeNumber
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.BarcodeNumber ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.BarcodeNumber, value ); }
        }
        public bool UpdateLocationNumber
        {
            get{ return GetUpdateFieldValue<ProductField>( ProductField.LocationNumber ); }
            set{ SetUpdateFieldValue<ProductField>( ProductField.LocationNumber, value ); }
        }
    }
}
