/*
 * Wraps one XML settings element and exposes its database options as properties that read and
 * write that element on every access, so nothing is cached and every edit lands in the same
 * document. The constructor requires the element and builds the NoneMSDB section from its
 * noneMSDBMS child. It then builds one table-settings object per table from the update/table
 * element, found anywhere below the settings element, whose name attribute matches that table.
 * Scalar properties go through ObrodexConfigHelper, so a missing element yields the property's
 * default and a setter aimed at a missing element changes nothing. The table objects are assigned
 * once in the constructor and are only read afterwards.
 */
using System;
using System.Xml;

namespace TelraLia.Config
{
    public class DatabaseSettings
    {
        /// <summary>
        /// The table value's string form fills the name test, and the descendant axis lets the
        /// update element sit at any depth below the settings element.
        /// </summary>
        private const String TableXPathFormatStr = "descendant::update/table[@name='{0}']";

        /// <summary>
        /// Kept for the property accessors, which query it on each call instead of caching values.
        /// </summary>
        private readonly XmlNode settings = null;


        public DatabaseSettings(XmlNode settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            this.settings = settings;

            // NoneMSDBSettings throws when the noneMSDBMS child is missing, so such a settings
            // element fails construction here, before any table is read.
            NoneMSDB = new NoneMSDBSettings(settings.SelectSingleNode("noneMSDBMS"));

            // Both readers use the same helper on disjoint properties; the two calls only group
            // the tables and could run in either order.
            ReadTableSettingsWithSelectableFields();
            ReadTableSettingsWithoutSelectableFields();
        }


        public String TablePrefix
        {
            get
            {
                // A missing tablePrefix element yields an empty string, since no default is
                // passed.
                return ObrodexConfigHelper.GetStringValue(settings, "tablePrefix");
            }
            set
            {
                ObrodexConfigHelper.SetStringValue(settings, "tablePrefix", value);
            }
        }

        public Decimal MaxItemsPerJob
        {
            get
            {
                // A missing element gives 250, while unparsable text parses to 0 and is raised to
                // 1 below; a stored 9000 is cut to 5000, so callers see values from 1 to 5000
                // only.
                var value = ObrodexConfigHelper.GetDecimalValue(settings, "maxItemsPerJob", 250M);
                if (value < 1M)
                {
                    value = 1;
                }
                else if (value > 5000M)
                {
                    value = 5000;
                }
                return value;
            }
            set
            {
                // Clamping before the write keeps the stored value in the same 1 to 5000 range the
                // getter enforces; for example, 0 is saved as 1.
                if (value < 1M)
                {
                    value = 1;
                }
                else if (value > 5000M)
                {
                    value = 5000;
                }
                ObrodexConfigHelper.SetDecimalValue(settings, "maxItemsPerJob", value);
            }
        }

        public String DecimalDelimiter
        {
            get
            {
                // The default applies only when the element is missing; an empty element returns
                // an empty string.
                return ObrodexConfigHelper.GetStringValue(settings, "decimalDelimiter", ".");
            }
            set
            {
                ObrodexConfigHelper.SetStringValue(settings, "decimalDelimiter", value);
            }
        }

        public String ConnString
        {
            get
            {
                // A missing connString element yields an empty string.
                return ObrodexConfigHelper.GetStringValue(settings, "connString");
            }
            set
            {
                ObrodexConfigHelper.SetStringValue(settings, "connString", value);
            }
        }

        public String DateTimeFormat
        {
            get
            {
                return ObrodexConfigHelper.GetStringValue(settings, "dateTimeFormat", "dd-mm-yyyy hh:mi:ss");
            }
            set
            {
                ObrodexConfigHelper.SetStringValue(settings, "dateTimeFormat", value);
            }
        }

        public Boolean BooleanAsInteger
        {
            get
            {
                // Text other than true or false, in any letter case, reads as false, and so does a
                // missing element.
                return ObrodexConfigHelper.GetBooleanValue(settings, "booleanAsInteger", false);
            }
            set
            {
                ObrodexConfigHelper.SetBooleanValue(settings, "booleanAsInteger", value);
            }
        }

        public Boolean MsSqlEnabled
        {
            get
            {
                return ObrodexConfigHelper.GetBooleanValue(settings, "mssqlEnabled", false);
            }
            set
            {
                ObrodexConfigHelper.SetBooleanValue(settings, "mssqlEnabled", value);
            }
        }

        public String MsSqlConnString
        {
            get
            {
                // Without the element, a connection-string template with blank values is returned
                // instead of an empty string.
                return ObrodexConfigHelper.GetStringValue(settings, "mssqlConnString", "Data Source=;Initial Catalog=;User Id=;Password=;");
            }
            set
            {
                ObrodexConfigHelper.SetStringValue(settings, "mssqlConnString", value);
            }
        }


        public Boolean AutoDeleteNotUpdatedRows
        {
            get
            {
                // Reads an attribute of the direct update child, not the descendant search used
                // for tables; without that child the helper is handed null and throws, and a
                // missing attribute reads as false.
                return ObrodexConfigHelper.GetAttributeBooleanValue(settings.SelectSingleNode("update"), "autoDeleteNotUpdatedRows");
            }
            set
            {
                // Only changes an attribute that already exists; no attribute is created.
                ObrodexConfigHelper.SetAttributeBooleanValue(settings.SelectSingleNode("update"), "autoDeleteNotUpdatedRows", value);
            }
        }


        public NoneMSDBSettings NoneMSDB
        {
            get;
            private set;
        }


        /// <summary>
        /// Like the other table settings, this is assigned once by the constructor and wraps the
        /// matching update/table element.
        /// </summary>
        public B2BGroupTableSettings B2BGroup
        {
            get;
            private set;
        }

        public CustomerTableSettings Customer
        {
            get;
            private set;
        }

        public CustomerGroupTableSettings CustomerGroup
        {
            get;
            private set;
        }

        public PriceTableSettings Price
        {
            get;
            private set;
        }

        public ProductTableSettings Product
        {
            get;
            private set;
        }

        public ProductGroupTableSettings ProductGroup
        {
            get;
            private set;
        }


        public ProductMediaTableSettings ProductMedia
        {
            get;
            private set;
        }

        public ProductFeeTableSettings ProductFee
        {
            get;
            private set;
        }

        public VariantGroupTableSettings VariantGroup
        {
            get;
            private set;
        }

        public StockTableSettings Stock
        {
            get;
            private set;
        }

        public OrderTableSettings Order
        {
            get;
            private set;
        }


        public ProductSegmentTableSettings ProductSegment
        {
            get;
            private set;
        }

        public ProductGroupSegmentTableSettings ProductGroupSegment
        {
            get;
            private set;
        }

        public VariantRelationTableSettings VariantRelation
        {
            get;
            private set;
        }

        public ProductVariantTableSettings ProductVariant
        {
            get;
            private set;
        }

        public ProductRelatedTableSettings ProductRelated
        {
            get;
            private set;
        }

        public ProductVariantGroupRelationTableSettings ProductVariantGroupRelation
        {
            get;
            private set;
        }


        private void ReadTableSettingsWithSelectableFields()
        {
            B2BGroup = this.InitializeTableSettings<B2BGroupTableSettings>(AccessDbTableNames.Table.DWIB2BGroup);

            Customer = this.InitializeTableSettings<CustomerTableSettings>(AccessDbTableNames.Table.OBRODEXCustomer);

            CustomerGroup = this.InitializeTableSettings<CustomerGroupTableSettings>(AccessDbTableNames.Table.OBRODEXCustomerGroup);

            Price = this.InitializeTableSettings<PriceTableSettings>(AccessDbTableNames.Table.OBRODEXPrice);

            Product = this.InitializeTableSettings<ProductTableSettings>(AccessDbTableNames.Table.OBRODEXProduct);


            ProductMedia = this.InitializeTableSettings<ProductMediaTableSettings>(AccessDbTableNames.Table.OBRODEXProductMedia);

            ProductFee = this.InitializeTableSettings<ProductFeeTableSettings>(AccessDbTableNames.Table.OBRODEXProductFee);

            ProductGroup = this.InitializeTableSettings<ProductGroupTableSettings>(AccessDbTableNames.Table.OBRODEXProductGroup);

            VariantGroup = this.InitializeTableSettings<VariantGroupTableSettings>(AccessDbTableNames.Table.OBRODEXProductVariantGroup);
        }

        private void ReadTableSettingsWithoutSelectableFields()
        {
            Stock = this.InitializeTableSettings<StockTableSettings>(AccessDbTableNames.Table.OBRODEXStock);

            // The order settings come from the element named for the order head table.
            Order = this.InitializeTableSettings<OrderTableSettings>(AccessDbTableNames.Table.OBRODEXOrderHead);


            ProductSegment = this.InitializeTableSettings<ProductSegmentTableSettings>(AccessDbTableNames.Table.OBRODEXProductSegments);

            ProductGroupSegment = this.InitializeTableSettings<ProductGroupSegmentTableSettings>(AccessDbTableNames.Table.OBRODEXProductGroupSegments);

            VariantRelation = this.InitializeTableSettings<VariantRelationTableSettings>(AccessDbTableNames.Table.OBRODEXVariantRelation);

            ProductVariant = this.InitializeTableSettings<ProductVariantTableSettings>(AccessDbTableNames.Table.OBRODEXProductVariant);

            ProductRelated = this.InitializeTableSettings<ProductRelatedTableSettings>(AccessDbTableNames.Table.OBRODEXProductRelated);

            ProductVariantGroupRelation = this.InitializeTableSettings<ProductVariantGroupRelationTableSettings>(AccessDbTableNames.Table.OBRODEXProductVariantGroupRelation);
        }


        /// <summary>
        /// T needs a public constructor that accepts one XmlNode argument, or Activator throws.
        /// When no table element matches, SelectSingleNode returns null and that null is passed to
        /// T's constructor.
        /// </summary>
        private T InitializeTableSettings<T>(AccessDbTableNames.Table table) where T : TableSettingsBase
        {
            var table_node = settings.SelectSingleNode(String.Format(TableXPathFormatStr, table));
            // The as cast does not yield null here, because CreateInstance either builds a T or
            // throws.
            return Activator.CreateInstance(typeof(T), new Object[] { table_node }) as T;
        }
    }
}
