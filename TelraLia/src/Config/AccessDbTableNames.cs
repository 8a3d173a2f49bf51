/*
 * Builds the database table names once, at construction, by appending each Table member's name to
 * the prefix. It serves them through one property per table or through Find. The Table member
 * names are the text that ends up in the names. OBRODEXConfig also writes the same names, without
 * the prefix, into the name attributes of the settings file, so renaming a member changes both.
 * Every name is fixed after construction, because only the constructor sets the private setters.
 */
namespace TelraLia.Config
{
    /// <summary>
    /// Maps each table to its name in the database, with the configured prefix put in front. For
    /// example, prefix "x_" gives "x_OBRODEXPrice".
    /// </summary>
    public class AccessDbTableNames
    {
        /// <summary>
        /// Member names are used as text through ToString, so their spelling, not their numeric
        /// value, decides the table name.
        /// </summary>
        public enum Table
        {
            DWIB2BGroup,
            OBRODEXCustomer,
            OBRODEXCustomerGroup,
            OBRODEXPrice,
            OBRODEXProduct,
            OBRODEXProductGroup,
            OBRODEXProductGroupRelation,
            OBRODEXProductGroupSegments,
            OBRODEXProductRelated,
            OBRODEXProductSegments,
            OBRODEXProductVariant,
            OBRODEXProductVariantGroup,
            OBRODEXProductVariantGroupRelation,
            OBRODEXStock,
            OBRODEXVariantRelation,
            OBRODEXOrderHead,
            OBRODEXProductMedia,
            OBRODEXProductFee
        }

        /// <summary>
        /// Never null once the constructor has run, since the Prefix setter turns null into an
        /// empty string.
        /// </summary>
        private string prefix;

        public AccessDbTableNames(string pTablePrefix)
        {
            // Set first because every line below reads Prefix; with null passed in, Prefix becomes
            // empty and Product comes out as "OBRODEXProduct".
            Prefix = pTablePrefix;

            // Each concatenation calls ToString on the enum value, which gives its member name, so
            // prefix "x_" with Table.OBRODEXStock gives "x_OBRODEXStock".
            B2BGroup = Prefix + Table.DWIB2BGroup;
            Customer = Prefix + Table.OBRODEXCustomer;
            CustomerGroup = Prefix + Table.OBRODEXCustomerGroup;
            Price = Prefix + Table.OBRODEXPrice;
            Product = Prefix + Table.OBRODEXProduct;
            ProductGroup = Prefix + Table.OBRODEXProductGroup;
            ProductGroupRelation = Prefix + Table.OBRODEXProductGroupRelation;
            ProductGroupSegments = Prefix + Table.OBRODEXProductGroupSegments;
            ProductRelated = Prefix + Table.OBRODEXProductRelated;
            ProductSegments = Prefix + Table.OBRODEXProductSegments;
            ProductVariant = Prefix + Table.OBRODEXProductVariant;
            ProductVariantGroup = Prefix + Table.OBRODEXProductVariantGroup;
            ProductVariantGroupRelation = Prefix + Table.OBRODEXProductVariantGroupRelation;
            Stock = Prefix + Table.OBRODEXStock;
            VariantRelation = Prefix + Table.OBRODEXVariantRelation;
            OrderHead = Prefix + Table.OBRODEXOrderHead;
            ProductMedia = Prefix + Table.OBRODEXProductMedia;
            ProductFee = Prefix + Table.OBRODEXProductFee;
        }

        public string Prefix
        {
            get { return prefix; }
            // Null is stored as an empty string, so Find's IsNullOrEmpty check only ever meets the
            // empty case.
            private set { prefix = value ?? string.Empty; }
        }

        public string B2BGroup { get; private set; }
        public string Customer { get; private set; }
        public string CustomerGroup { get; private set; }
        public string Price { get; private set; }
        public string Product { get; private set; }
        public string ProductGroup { get; private set; }
        public string ProductMedia { get; private set; }
        public string ProductFee { get; private set; }
        public string ProductGroupRelation { get; private set; }
        public string ProductGroupSegments { get; private set; }
        public string ProductRelated { get; private set; }
        public string ProductSegments { get; private set; }
        public string ProductVariant { get; private set; }
        public string ProductVariantGroup { get; private set; }
        public string ProductVariantGroupRelation { get; private set; }
        public string Stock { get; private set; }
        public string VariantRelation { get; private set; }
        public string OrderHead { get; private set; }

        /// <summary>
        /// Returns the name for one table. A new Table member also needs a constructor line, a
        /// property and an arm here; otherwise, with a non-empty prefix, it reaches the throwing
        /// arm.
        /// </summary>
        public string Find(Table pTable)
        {

            // With an empty prefix the stored name equals the member name, so the switch is
            // skipped and ToString is returned directly. Only with a prefix can a value outside
            // the listed members, such as one cast from an int, reach the NotSupportedException.
            return string.IsNullOrEmpty(Prefix) 
                ? pTable.ToString()
                : pTable switch
                {
                    Table.DWIB2BGroup => B2BGroup,
                    Table.OBRODEXCustomer => Customer,
                    Table.OBRODEXCustomerGroup => CustomerGroup,
                    Table.OBRODEXPrice => Price,
                    Table.OBRODEXProduct => Product,
                    Table.OBRODEXProductGroup => ProductGroup,
                    Table.OBRODEXProductGroupRelation => ProductGroupRelation,
                    Table.OBRODEXProductGroupSegments => ProductGroupSegments,
                    Table.OBRODEXProductRelated => ProductRelated,
                    Table.OBRODEXProductSegments => ProductSegments,
                    Table.OBRODEXProductVariant => ProductVariant,
                    Table.OBRODEXProductVariantGroup => ProductVariantGroup,
                    Table.OBRODEXProductVariantGroupRelation => ProductVariantGroupRelation,
                    Table.OBRODEXStock => Stock,
                    Table.OBRODEXVariantRelation => VariantRelation,
                    Table.OBRODEXOrderHead => OrderHead,
                    Table.OBRODEXProductMedia => ProductMedia,
                    Table.OBRODEXProductFee => ProductFee,
                    _ => throw new System.NotSupportedException(string.Format("Table {0} is not supported.", pTable))
                };
        }
    }
}
