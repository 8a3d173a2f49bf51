/*
 * Loads the settings file for one numbered service directory, adds elements that older files lack,
 * and hands its database and log sections to DatabaseSettings and LogSettings. The constructor
 * tries the file first. On any exception it builds a default document in memory, writes it over
 * the path, and builds the settings from that instead. EnsureNewNodes adds missing elements and
 * saves only when it added one. LoadDefaults builds the complete default document through the
 * Append helpers. The settings objects are built from nodes of configFile, and SaveConfig writes
 * that document back to the same path.
 */
using System;

namespace TelraLia
{
    /// <summary>
    /// Owns the service's XML settings file under services\&lt;number&gt;\obrodex.config, and exposes
    /// its database and log sections as typed settings objects.
    /// </summary>
    public class OBRODEXConfig
    {
        /// <summary>
        /// Assigned in the finally block, so it is set whichever path the constructor takes.
        /// </summary>
        private readonly int directoryNum;
        /// <summary>
        /// Replaced as a whole by LoadDefaults, so any node taken from it before then belongs to
        /// the old document.
        /// </summary>
        private System.Xml.XmlDocument configFile;

        /// <summary>
        /// Set by the constructor's first step; every save, including those on the fallback path,
        /// writes to this path.
        /// </summary>
        private readonly string configfilePath = String.Empty;

        /// <summary>
        /// installedItems picks the directory: 3, for example, gives the application base directory
        /// followed by services\3\obrodex.config.
        /// </summary>
        public OBRODEXConfig(int installedItems)
        {
            try
            {
                // ReSharper disable AssignNullToNotNullAttribute
                configfilePath = AppDomain.CurrentDomain.BaseDirectory + @"services\" + installedItems + @"\obrodex.config";
                // ReSharper restore AssignNullToNotNullAttribute
                                          
                configFile = new System.Xml.XmlDocument();
                    // Throws for a missing file or XML that is not well formed, which sends
                    // control to the catch block and so to defaults.
                    configFile.Load(configfilePath);
                var rootNode = configFile.DocumentElement;
                // Runs before the settings objects are built so they see any added nodes; it saves
                // the file itself when it changed anything.
                EnsureNewNodes(rootNode);
                // After a fallback to defaults, the catch below builds both from the default
                // document instead.
                Database = new Config.DatabaseSettings(rootNode.SelectSingleNode("database"));
                Log = new Config.LogSettings(rootNode.SelectSingleNode("log"));
            }
            catch
            {
                // The catch takes any exception from the try block, so a file that exists but
                // fails to load is overwritten with defaults by the next line, and its contents
                // are lost.
                LoadDefaults();
                SaveConfig();
                // Reads configFile again rather than rootNode, because LoadDefaults has replaced
                // the document.
                Database = new Config.DatabaseSettings(configFile.DocumentElement.SelectSingleNode("database"));
                Log = new Config.LogSettings(configFile.DocumentElement.SelectSingleNode("log"));
            }
            finally
            {
                directoryNum = installedItems;
            }
        }

        // This method is added here to ensure new nodes in the config file of existing installations
        // without having to remove/install the service, or use the config app and save 
        // no changes
        private void EnsureNewNodes(System.Xml.XmlNode rootNode)
        {
            // Set only after an element is appended, so the finally block saves only when the
            // document changed. Because the save sits in finally, a change made before a later
            // exception is still written.
            var hasChanges = false;
            try
            {
                // Ensure database/update/table[@name='OBRODEXProduct']/field[@name='DeliverTimeNotInStock']
                var dwiprodNode = rootNode.SelectSingleNode(String.Format("descendant::database/update/table[@name='{0}']", Config.AccessDbTableNames.Table.OBRODEXProduct));
                // Null when the file has no OBRODEXProduct table element under database/update,
                // and then no field is added. The lookup uses the enum name without the table
                // prefix, as the settings file does.
                if (dwiprodNode != null)
                {
                    var node = dwiprodNode.SelectSingleNode(String.Format("descendant::field[@name='{0}']", Config.ProductField.DeliverTimeNotInStock));
                    if (node == null)
                    {
                        // Elements and attributes are created by configFile, the document that
                        // owns rootNode, because nodes made by another document cannot be appended
                        // to it.
                        node = configFile.CreateElement(fieldStr);
                        var attr = configFile.CreateAttribute(nameStr);
                        // Gives the new field the same name and checked="true" layout that
                        // AppendFieldNode writes, so TableSettingsBase finds it like any other
                        // field.
                        attr.Value = Config.ProductField.DeliverTimeNotInStock.ToString();
                        node.Attributes.Append(attr);
                        attr = configFile.CreateAttribute(checkedStr);
                        attr.Value = trueStr;
                        node.Attributes.Append(attr);
                        dwiprodNode.AppendChild(node);
                        hasChanges = true;
                    }
                }

                // Add fileMaxSize in Log node, if it is missing
                var logNode = rootNode.SelectSingleNode("log");
                if (logNode != null)
                {
                    var node = logNode.SelectSingleNode("fileMaxSize");
                    if (node == null)
                    {
                        node = configFile.CreateElement("fileMaxSize");
                        // Same value that LoadDefaults writes for a new file.
                        node.InnerText = "0";
                        logNode.AppendChild(node);
                        hasChanges = true;
                    }
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                if (hasChanges)
                {
                    SaveConfig();
                }
            }
        }

        /// <summary>
        /// Saves the current document. If the save fails, one more save is tried; only a document
        /// left without a root is replaced by defaults first. A second failure is ignored, so a
        /// failed save never throws.
        /// </summary>
        public void SaveConfig()
        {
            try
            {
                configFile.Save(configfilePath);
            }
            catch
            {
                // The edits in memory, which Database and Log point at, are kept for the retry.
                if (configFile.DocumentElement == null)
                {
                    LoadDefaults();
                }
                try
                {
                    configFile.Save(configfilePath);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Builds a complete default document into a new configFile. Every helper below creates
        /// nodes through configFile, which is why the new document is assigned before anything
        /// else.
        /// </summary>
        private void LoadDefaults()
        {
            try
            {
                configFile = new System.Xml.XmlDocument();

                var root = configFile.CreateElement("configuration");

                // Default database section: one child element per setting, with its value as inner
                // text.
                var database = configFile.CreateElement("database");
                var node = configFile.CreateElement("tablePrefix");
                node.InnerText = String.Empty;
                database.AppendChild(node);
                node = configFile.CreateElement("maxItemsPerJob");
                node.InnerText = "250";
                database.AppendChild(node);
                node = configFile.CreateElement("decimalDelimiter");
                node.InnerText = ".";
                database.AppendChild(node);

                node = configFile.CreateElement("connString");
                node.InnerText = "obrodexAccess";
                database.AppendChild(node);
                node = configFile.CreateElement("dateTimeFormat");
                node.InnerText = "dd-mm-yyyy hh:mi:ss";
                database.AppendChild(node);
                node = configFile.CreateElement("booleanAsInteger");
                node.InnerText = "false";
                database.AppendChild(node);

                node = configFile.CreateElement("mssqlEnabled");
                node.InnerText = "false";
                database.AppendChild(node);
                node = configFile.CreateElement("mssqlConnString");
                node.InnerText = @"server=;uid=;pwd=;database=";
                database.AppendChild(node);

                var noneMSDBMS = configFile.CreateElement("noneMSDBMS");
                node = configFile.CreateElement("enabled");
                node.InnerText = "false";
                noneMSDBMS.AppendChild(node);
                node = configFile.CreateElement("delimiterIdentifierStart");
                node.InnerText = "[";
                noneMSDBMS.AppendChild(node);
                node = configFile.CreateElement("delimiterIdentifierEnd");
                node.InnerText = "]";
                noneMSDBMS.AppendChild(node);
                node = configFile.CreateElement("selectIdentifier");
                node.InnerText = @"TOP";
                noneMSDBMS.AppendChild(node);

                database.AppendChild(noneMSDBMS);

                var update = configFile.CreateElement("update");
                AppendAttribute(update, "autoDeleteNotUpdatedRows", "false");

                // Obrodex.Product.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXProduct.ToString(),
                    Config.ProductField.VendorNumber.ToString() ,
                    Config.ProductField.ProductName.ToString(),
                    Config.ProductField.ProductCategoryNumber.ToString(),
                    Config.ProductField.ProdType.ToString(),
                    Config.ProductField.CostPrice.ToString(),
                    Config.ProductField.Weight.ToString(),
                    Config.ProductField.PictureLink.ToString(),
                    Config.ProductField.PictureBigLink.ToString(),
                    Config.ProductField.PDFLink.ToString(),
                    Config.ProductField.StockCount.ToString(),
                    Config.ProductField.StockLimit.ToString(),
                    Config.ProductField.DeliverTime.ToString(),
                    Config.ProductField.DeliverTimeNotInStock.ToString(),
                    Config.ProductField.ShortDescription.ToString(),
                    Config.ProductField.LongDescription.ToString(),
                    Config.ProductField.LongDescription2.ToString(),
                    Config.ProductField.KeyWords.ToString(),
                    Config.ProductField.UnitNumber.ToString(),
                    Config.ProductField.Hidden.ToString(),
                    Config.ProductField.FrontPage.ToString(),
                    Config.ProductField.News.ToString(),
                    Config.ProductField.NewsPeriod.ToString(),
                    Config.ProductField.SortOrder.ToString(),
                    Config.ProductField.MinBuyAmount.ToString(),
                    Config.ProductField.MinBuyAmountB2B.ToString(),
                    Config.ProductField.RetailPrice.ToString(),
                    Config.ProductField.EDBPrices.ToString(),
                    Config.ProductField.IsVariantMaster.ToString(),
                    Config.ProductField.MasterProdNumber.ToString(),
                    Config.ProductField.ReservedField1.ToString(),
                    Config.ProductField.ReservedField2.ToString(),
                    Config.ProductField.ReservedField3.ToString(),
                    Config.ProductField.ReservedField4.ToString(),
                    Config.ProductField.ReservedField5.ToString(),
                    Config.ProductField.ReservedField6.ToString(),
                    Config.ProductField.ReservedField7.ToString(),
                    Config.ProductField.ReservedField8.ToString(),
                    Config.ProductField.ReservedField9.ToString(),
                    Config.ProductField.ReservedField10.ToString(),
                    Config.ProductField.BarcodeNumber.ToString(),
                    Config.ProductField.LocationNumber.ToString());

                // Obrodex.Price.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXPrice.ToString(),
                    Config.PriceField.UnitPrice.ToString(),
                    Config.PriceField.Avance.ToString(),
                    Config.PriceField.SpecialOfferPeriodID.ToString(),
                    Config.PriceField.SpecialOfferPrice.ToString());

                // Obrodex.Stock.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXStock.ToString());

                // Obrodex.ProductGroup.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXProductGroup.ToString(),
                    Config.ProductGroupField.ProductCatName.ToString(),
                    Config.ProductGroupField.Hidden.ToString(),
                    Config.ProductGroupField.SortOrder.ToString(),
                    Config.ProductGroupField.ProductCatLink.ToString(),
                    Config.ProductGroupField.ProductCatDescription.ToString(),
                    Config.ProductGroupField.ParentCategoryNumber.ToString());

                // Obrodex.B2BGroup.
                AppendTableNode(update, Config.AccessDbTableNames.Table.DWIB2BGroup.ToString(),
                    Config.B2BGroupField.B2BGroupName.ToString(),
                    Config.B2BGroupField.B2BGroupDescription.ToString());

                // Obrodex.OrderHead.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXOrderHead.ToString());

                // Obrodex.ProductSegments.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXProductSegments.ToString());

                // Obrodex.ProductGroupSegments.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXProductGroupSegments.ToString());

                // Obrodex.Customer.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXCustomer.ToString(),
                    Config.CustomerField.Company.ToString(),
                    Config.CustomerField.Name.ToString(),
                    Config.CustomerField.Address.ToString(),
                    Config.CustomerField.Address2.ToString(),
                    Config.CustomerField.ZipCode.ToString(),
                    Config.CustomerField.City.ToString(),
                    Config.CustomerField.CountryID.ToString(),
                    Config.CustomerField.Phone.ToString(),
                    Config.CustomerField.Fax.ToString(),
                    Config.CustomerField.Email.ToString(),
                    Config.CustomerField.VATRegnum.ToString(),
                    Config.CustomerField.ReservedField1.ToString(),
                    Config.CustomerField.ReservedField2.ToString(),
                    Config.CustomerField.ReservedField3.ToString(),
                    Config.CustomerField.ReservedField4.ToString(),
                    Config.CustomerField.ReservedField5.ToString(),
                    Config.CustomerField.IsB2BCustomer.ToString(),
                    Config.CustomerField.B2BGroupNumber.ToString(),
                    Config.CustomerField.B2BUsername.ToString(),
                    Config.CustomerField.B2BPassword.ToString(),
                    Config.CustomerField.EAN.ToString(),
                    Config.CustomerField.TypeID.ToString(),
                    Config.CustomerField.GroupNumber.ToString(),
                    Config.CustomerField.LanguageID.ToString(),
                    Config.CustomerField.DiscountTriggerPurchaseAmount.ToString(),
                    Config.CustomerField.DiscountAmount.ToString(),
                    Config.CustomerField.DiscountEnableFreeShipping.ToString(),
                    Config.CustomerField.State.ToString());

                // Obrodex.CustomerGroup.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXCustomerGroup.ToString(),
                    Config.CustomerGroupField.GroupName.ToString(),
                    Config.CustomerGroupField.IsDefault.ToString());

                // Obrodex.VariantRelation.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXVariantRelation.ToString());

                //Obrodex.ProductVariantGroup.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXProductVariantGroup.ToString(),
                    Config.VariantGroupField.FreeTextVariant.ToString(),
                    Config.VariantGroupField.SortOrder.ToString(),
                    Config.VariantGroupField.SelectText.ToString(),
                    Config.VariantGroupField.FreetextDefaultValue.ToString(),
                    Config.VariantGroupField.FreetextMinValue.ToString(),
                    Config.VariantGroupField.FreetextMaxValue.ToString(),
                    Config.VariantGroupField.FreetextRegExValPattern.ToString(),
                    Config.VariantGroupField.FreetextValFailedText.ToString(),
                    Config.VariantGroupField.FreetextReadOnly.ToString(),
                    Config.VariantGroupField.IsProductConfigurator.ToString());

                 //Obrodex.ProductVariant.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXProductVariant.ToString());

                //Obrodex.ProductRelated.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXProductRelated.ToString());

                // Obrodex.ProductVariantGroupRelation.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXProductVariantGroupRelation.ToString());

                // Obrodex.ProductMedia and Obrodex.ProductFee, which DatabaseSettings reads too.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXProductMedia.ToString());
                // Like ProductMedia, this table gets no field elements, so its field flags read
                // true through TableSettingsBase and setting them does nothing.
                AppendTableNode(update, Config.AccessDbTableNames.Table.OBRODEXProductFee.ToString());

                // update now holds one table element per AppendTableNode call above, seventeen in
                // all, each checked="true". Their names are bare Table member names and their
                // fields are field enum names, which TableSettingsBase matches later.
                database.AppendChild(update);

                root.AppendChild(database);


                // Default log section; fileMaxSize matches what EnsureNewNodes adds to older
                // files.
                var log = configFile.CreateElement("log");
                node = configFile.CreateElement("logAllErrors");
                node.InnerText = "false";
                log.AppendChild(node);
                node = configFile.CreateElement("filePath");
                node.InnerText = String.Empty;
                log.AppendChild(node);
                node = configFile.CreateElement("fileMaxSize");
                node.InnerText = "0";
                log.AppendChild(node);
                root.AppendChild(log);

                // The root is attached only here, at the end. If any step above throws, the empty
                // catch leaves configFile as a document with no DocumentElement rather than a
                // half-built one, which is the case SaveConfig checks for.
                configFile.AppendChild(root);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates the attribute through configFile, so pNode must belong to the current document;
        /// setting InnerText on an attribute sets its value.
        /// </summary>
        private void AppendAttribute(System.Xml.XmlNode pNode, string pAttributeName, string pAttributeValue)
        {
            var attr = configFile.CreateAttribute(pAttributeName);
            attr.InnerText = pAttributeValue;
            pNode.Attributes.Append(attr);   
        }

        /// <summary>
        /// Writes a table element with name and checked="true", then one checked field child per
        /// name in argument order. With no field names, params passes an empty array and the
        /// element stays empty. The element is appended to pNode only once complete.
        /// </summary>
        private void AppendTableNode(System.Xml.XmlNode pNode, string pTableName, params string[] pFieldNames)
        {
            var node = configFile.CreateElement(tableStr);
            AppendAttribute(node, nameStr, pTableName);
            AppendAttribute(node, checkedStr, trueStr);
            // Null only when a caller passes null explicitly; no call in this class does.
            if (pFieldNames != null)
            {
                foreach (var fieldName in pFieldNames)
                {
                    AppendFieldNode(node, fieldName);
                }
            }
            pNode.AppendChild(node);
        }

        /// <summary>
        /// Every default field starts with checked="true", so TableSettingsBase reads its flag as
        /// set until it is cleared.
        /// </summary>
        private void AppendFieldNode(System.Xml.XmlNode pNode, string pNameAttibuteValue)
        {
            var node = configFile.CreateElement(fieldStr);
            AppendAttribute(node, nameStr, pNameAttibuteValue);
            AppendAttribute(node, checkedStr, trueStr);
            pNode.AppendChild(node);
        }

        /// <summary>
        /// These names are shared by the defaults and by EnsureNewNodes; "field" and "name" must
        /// also match the XPath in TableSettingsBase.
        /// </summary>
        private const string tableStr = "table";
        private const string fieldStr = "field";
        private const string nameStr = "name";
        private const string checkedStr = "checked";
        private const string trueStr = "true";

        /// <summary>
        /// The installedItems value the constructor received, assigned even when loading fell back
        /// to defaults.
        /// </summary>
        public int DirectoryNum
        {
            get { return directoryNum; }
        }

        /// <summary>
        /// Built from the database section of whichever document the constructor ended up with; set
        /// only in the constructor.
        /// </summary>
        public Config.DatabaseSettings Database { get; private set; }

        public Config.LogSettings Log { get; private set; }
    }
}
