/*
 * Runs as a Windows service that moves data between an ERP database and a web shop web service on
 * a timer. OnStart reads the license file and an XML config into switch fields, initializes
 * logging, checks the license, fetches the job interval, and always starts the timer with a
 * one-second first tick. Each tick calls DoDataExchange, which opens the ODBC connection held in
 * m_dbConn and creates the proxy held in _obrodexWebService. On the first exchange it replaces the
 * language, currency, country and unit tables, then runs the Set methods in a fixed order; each
 * reads at most maxItemsPerJob queued rows, sends them, and deletes the rows the service reports
 * as handled. Finally orders are pulled from the service, inserted into the order head and line
 * tables one transaction per order, and the stored order IDs are reported back, while the Val
 * helpers turn values into SQL literal text and SetStatus writes progress to a status file.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Timers;
using System.Xml;
using System.Globalization;
using System.ComponentModel;
using System.Configuration;
using BrataNo.ObrodexWeb;

namespace BrataNo
{
	/// <summary>
	/// This class dealts with synchronization, goes through queues and sends data to the ERP and vice versa
	/// </summary>
	public class BrataNo : System.ServiceProcess.ServiceBase
	{
		/// <summary>
		/// Starts true, so the first exchange that reaches the web service also rebuilds the
		/// reference tables. DoDataExchange clears it right after that block even when the Get
		/// methods logged errors, because they catch their own exceptions, so a failed refill is
		/// not retried until the service restarts.
		/// </summary>
		private bool _doInitCalls = true;
		private const bool updateProductMedia = true;
		private const bool updateProductFee = true;

		/// <summary>
		/// Holds the IDs of orders that GetOrdersTA committed, for reporting back to the service.
		/// It lives across ticks and is replaced only after a report goes through, so a failed
		/// report is resent at the start of the next GetOrdersTA call. GetOrders declares a local
		/// of the same name and never touches this field.
		/// </summary>
		private DataSet dsRecivedOrders = new DataSet();
		/// <summary>
		/// Shared by every statement builder in the class, including BuildOrderHeadSQL and
		/// BuildOrderLineSQL, which run on the SqlClient path as well as the ODBC one.
		/// </summary>
		private string sqlServerUnicodePrefix;
		/// <summary>
		/// Each table is named as start delimiter, tablePrefix, table name and end delimiter, so
		/// with the defaults the prefixed name is wrapped in square brackets; with empty delimiters
		/// it appears bare.
		/// </summary>
		private string delimiterIdentifierStart = "[";
		private string delimiterIdentifierEnd = "]";
		/// <summary>
		/// Written right after SELECT and followed by the batch size, so the default gives SELECT
		/// TOP 250 ...; any replacement from the config must also take a row count in that spot.
		/// </summary>
		private string selectIdentifier = "TOP";
		/// <summary>The license key used to verify the service against the web service</summary>
		private string _LicenseKey;
		/// <summary>The countdown interval until next exchange</summary>
		private int _jobInterval;
		/// <summary>
		/// The update flags below come from the checked attributes in the config's update section.
		/// A table flag decides whether DoDataExchange calls that table's Set method at all. A
		/// column flag decides whether the column is appended to the SELECT, so an unchecked column
		/// is neither read from the ERP nor sent to the service.
		/// </summary>
		private bool updateProduct = true;
		private bool updateProduct_VendorNumber = true;
		private bool updateProduct_ProductName = true;
		private bool updateProduct_ProductCategoryNumber = true;
		private bool updateProduct_ProdType = true;
		private bool updateProduct_CostPrice = true;
		private bool updateProduct_Weight  = true;
		private bool updateProduct_PictureLink = true;
		private bool updateProduct_PictureBigLink = true;
		private bool updateProduct_PDFLink = true;
		private bool updateProduct_StockCount = true;
		private bool updateProduct_StockLimit = true;
		private bool updateProduct_DeliverTime = true;
		private bool updateProduct_ShortDescription = true;
		private bool updateProduct_LongDescription = true;
		private bool updateProduct_LongDescription2 = true;
		private bool updateProduct_KeyWords = true;
		private bool updateProduct_UnitNumber = true;
		private bool updateProduct_Hidden = true;
		private bool updateProduct_FrontPage = true;
		private bool updateProduct_News = true;
		private bool updateProduct_NewsPeriod = true;
		private bool updateProduct_SortOrder = true; 
		private bool updateProduct_MinBuyAmount = true;
		private bool updateProduct_MinBuyAmountB2B = true;
		private bool updateProduct_RetailPrice = true;
		private bool updateProduct_EDBPrices = true;
		private bool updateProduct_IsVariantMaster = true;
		private bool updateProduct_MasterProdNumber = true;
		private bool updateProduct_ReservedField1 = true;
		private bool updateProduct_ReservedField2 = true;
		private bool updateProduct_ReservedField3 = true;
		private bool updateProduct_ReservedField4 = true;
		private bool updateProduct_ReservedField5 = true;
		private bool updateProduct_ReservedField6 = true;
		private bool updateProduct_ReservedField7 = true;
		private bool updateProduct_ReservedField8 = true;
		private bool updateProduct_ReservedField9 = true;
		private bool updateProduct_ReservedField10 = true;
		private bool updateProduct_MetaDescription = true;
		private bool updateProduct_DeliverTimeNotInStock = true;
		private bool updateProductBarcodeNumber = true;
		private bool updateProductLocationNumber = true;

		/// <summary>
		/// Price flags. The key columns ProductNumber, CurrencyID, B2BGroupNumber and Amount are
		/// always selected because the delete after the reply matches on all four, so only the four
		/// value columns below can be switched off.
		/// </summary>
		private bool updatePrice = true;
		private bool updatePrice_UnitPrice = true;
		private bool updatePrice_Avance = true;
		private bool updatePrice_SpecialOfferPeriodID = true;
		private bool updatePrice_SpecialOfferPrice = true;

		/// <summary>
		/// Stock has only a table switch; SetStock always sends ProductNumber and StockCount.
		/// </summary>
		private bool updateStock = true;

		/// <summary>
		/// Product group flags. LanguageID and ProductCategoryNumber are always selected by
		/// SetProductGroup because its delete matches on both.
		/// </summary>
		private bool updateProductGroup = true;
		private bool updateProductGroup_ProductCatName = true;
		private bool updateProductGroup_Hidden = true;
		private bool updateProductGroup_SortOrder = true;
		private bool updateProductGroup_ProductCatLink = true;
		private bool updateProductGroup_ProductCatDescription = true;
		private bool updateProductGroup_ParentCategoryNumber = true;

		/// <summary>
		/// Column switches for the media queue. SetProductMedia always selects JobAction, Url,
		/// ProductNumber, SortOrder and LanguageId, which are the fields its delete and its log
		/// lines use.
		/// </summary>
		private bool updateProductMedia_ThumbUrl = true;
		private bool updateProductMedia_Link = true;
		private bool updateProductMedia_AltText = true;

		/// <summary>
		/// Column switches for the fee queue. Id and LanguageId are always selected because the
		/// delete after the reply matches on them.
		/// </summary>
		private bool updateProductFee_B2BGroupId = true;
		private bool updateProductFee_FeeName = true;
		private bool updateProductFee_FeeNumber = true;
		private bool updateProductFee_Amount = true;
		private bool updateProductFee_IsPercent = true;
		private bool updateProductFee_AddVat = true;
		private bool updateProductFee_RelatedCountryId = true;
		private bool updateProductFee_RelatedProductNumber = true;

		/// <summary>
		/// B2B group flags. B2BGroupID is always selected, since the delete matches on the ID the
		/// service returns.
		/// </summary>
		private bool updateB2BGroup = true;
		private bool updateB2BGroup_B2BGroupName = true;
		private bool updateB2BGroup_B2BGroupDescription = true;

		/// <summary>
		/// Read only in DoDataExchange, where it decides whether GetOrdersTA or GetOrders runs at
		/// all.
		/// </summary>
		private bool updateOrder = true;

		/// <summary>
		/// Table switch for the product segment queue. Neither segment queue has column switches,
		/// so SetProductSegments and SetProductCatSegments always select the same columns.
		/// </summary>
		private bool updateProductSegment = true;

		private bool updateProductGroupSegment = true;

		/// <summary>
		/// Customer column switches. Number and JobAction are always selected, and Number is what
		/// the delete matches on after the reply.
		/// </summary>
		private bool updateCustomer = true;
		private bool updateCustomer_Company = true;
		private bool updateCustomer_Name = true;
		private bool updateCustomer_Address = true;
		private bool updateCustomer_Address2 = true;
		private bool updateCustomer_ZipCode = true;
		private bool updateCustomer_City = true;
		private bool updateCustomer_CountryID = true;
		private bool updateCustomer_Phone = true;
		private bool updateCustomer_Fax = true;
		private bool updateCustomer_Email = true;
		private bool updateCustomer_VATRegnum = true;
		private bool updateCustomer_ReservedField1 = true;
		private bool updateCustomer_ReservedField2 = true;
		private bool updateCustomer_ReservedField3 = true;
		private bool updateCustomer_ReservedField4 = true;
		private bool updateCustomer_ReservedField5 = true;
		private bool updateCustomer_IsB2BCustomer = true;
		private bool updateCustomer_B2BGroupNumber = true;
		private bool updateCustomer_B2BUsername = true;
		private bool updateCustomer_B2BPassword = true;
		private bool updateCustomer_EAN = true;
		private bool updateCustomer_TypeID = true;
		private bool updateCustomer_GroupNumber = true;
		private bool updateCustomer_LanguageID = true;
		private bool updateCustomer_DiscountTriggerPurchaseAmount = true;
		private bool updateCustomer_DiscountAmount = true;
		private bool updateCustomer_DiscountEnableFreeShipping = true;
		private bool updateCustomer_State = true;

		/// <summary>
		/// Customer group flags. GroupNumber and LanguageID are always selected because the delete
		/// matches on both.
		/// </summary>
		private bool updateCustomerGroup = true;
		private bool updateCustomerGroup_GroupName = true;
		private bool updateCustomerGroup_IsDefault = true;

		/// <summary>
		/// Unlike the flags above, this one and the other variant and related-product flags have no
		/// initializer, so they start false. OnStart sets them only when their table node exists in
		/// the config, so a config without these tables never synchronizes them.
		/// </summary>
		private bool updateVariantRelation;

		/// <summary>
		/// Variant group flags. When the table node exists, each missing field node defaults to
		/// true, the same as for products; without it all of them stay false.
		/// </summary>
		private bool updateVariantGroup;
		private bool updateVariantGroup_FreeTextVariant;
		private bool updateVariantGroup_SortOrder;
		private bool updateVariantGroup_SelectText;
		private bool updateVariantGroup_FreetextDefaultValue;
		private bool updateVariantGroup_FreetextMinValue;
		private bool updateVariantGroup_FreetextMaxValue;
		private bool updateVariantGroup_FreetextRegExValPattern;
		private bool updateVariantGroup_FreetextValFailedText;
		private bool updateVariantGroup_FreetextReadOnly;
		private bool updateVariantGroup_IsProductConfigurator;

		private bool updateProductVariant;

		/// <summary>
		/// Read only in DoDataExchange, where it decides whether SetProductRelated runs; it stays
		/// false unless the config has its table node.
		/// </summary>
		private bool updateProductRelated;

		/// <summary>
		/// Read only in DoDataExchange, where it gates SetProductVariantGroupRelation; it has the
		/// same false default as the other variant flags.
		/// </summary>
		private bool updateProductVariantGroupRelation;

		/// <summary>Whether or not errors should be logged to the event log or not</summary>
		private bool logAllErrors;
		/// <summary>
		/// Set when OnStart begins and again at the end of every tick; SetStatus copies it into the
		/// status file as the last start time.
		/// </summary>
		private DateTime lastStarted;
		private DateTime nextStart;
		/// <summary>The tableprefix used in the ERP system</summary>
		private string tablePrefix;
		/// <summary>The delimiter used between decimals</summary>
		private string decimalDelimiter;
		/// <summary>The connection string to the access database</summary>
		private string connString;
		/// <summary>The dateformat used by the ERP</summary>
		private string dateTimeFormat;
		/// <summary>Connection string to the MS SQL Server</summary>
		private string mssqlConnString;
		/// <summary>The maximum number of items handled at a time (the limit of the web service)</summary>
		private int maxItemsPerJob;
		/// <summary>The synchronization should handle boolean as integers instead of strings "1"/"0" or strings "-1"/"0"</summary>
		private bool booleanAsInteger;
		/// <summary>Whether or not to use a MS SQL Server Database</summary>
		private bool mssqlEnabled;
		/// <summary>
		/// True only when the config's noneMSDBMS/enabled element reads true. It gates reading the
		/// two identifier delimiters and the row-limit keyword; without it the bracket and TOP
		/// defaults stay.
		/// </summary>
		private bool noneMsDbEnabled;
		/// <summary>Whether or not non updated rows with a ID should be automatically deleted</summary>
		private bool autoDeleteNotUpdatedRows;
		/// <summary>The windows service status</summary>
		private ServiceStatus serviceStatus;
		/// <summary>The database connection used to connect to the ERP</summary>
		private OdbcConnection m_dbConn;
		/// <summary>The size in bytes the log file must reach before it is backed up and a new file is created</summary>
		private Int32 m_fileMaxSize;
		/// <summary>The path of the location where the windows service exists</summary>
		private string filePath = string.Empty;
		/// <summary>The proxy class responsible for communicating with the webservice</summary>
		private ObrodexWebService _obrodexWebService;

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Its Elapsed handler, wired in InitializeComponent, does the whole exchange. The handler
		/// disables the timer on entry and re-enables it in a finally block, so ticks do not pile
		/// up while a slow exchange runs.
		/// </summary>
		private System.Timers.Timer obrodexScheduler;
		/// <summary>Used to prevent 2 threads operating with the connection to the ERP system</summary>
		private bool _ERPConnInUse;

		/// <summary>
		/// Only builds the timer. It stays disabled until the finally block of OnStart enables it.
		/// </summary>
		public BrataNo()
		{
			// This call is required by the Windows.Forms Designer.
			this.InitializeComponent();
		}

        /// <summary>
        /// The method that is called when the service is started
        /// </summary>
        /// <param name="args">Command line arguments, not used by this service</param>
		protected override void OnStart(string[] args)
		{
			// Everything up to the license check runs inside one try. A missing file, a missing
			// required element or a failing web call ends the block early. The finally still
			// starts the timer, and because _jobInterval is then still 0, the tick handler retries
			// the license check and the interval fetch.
			try
			{
				// Record start datetime.
				lastStarted = DateTime.Now;
				// Logger has no settings yet at this point, so the variant that needs no
				// initialization is used.
				Logger.WriteToEventLogWithoutInitialization("Service is started. Loading config information.", false);
				SetStatus("Starting the service", "Loading config information.");

				// Resolved from the application base directory rather than the process's current
				// directory, so the license file must sit beside the service executable.
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "obrodex-license.lic");
				XmlDocument doc = new XmlDocument();
				doc.Load(path);
				XmlNode root = doc.DocumentElement;

				// SelectSingleNode returns null when the element is absent, and reading InnerText
				// from null throws. The catch below then logs the failure, and the key stays null.
				_LicenseKey = root.SelectSingleNode("OBRODEXLicenseKey").InnerText;

				// Open configfile
				path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "obrodex.config");
				doc = new XmlDocument();
				// The same directory rule applies as for the license file. A missing or malformed
				// config throws here and leaves every setting at its field default.
				doc.Load(path);
				root = doc.DocumentElement;

				// Read the database settings to allow access to the erp system
				XmlNode databaseNode = root.SelectSingleNode("database");
				// Placed between the opening delimiter and each table name; for example, prefix
				// erp with the default delimiters gives [erp followed by the table name].
				tablePrefix = GetStringValue(databaseNode, "tablePrefix", string.Empty);
				int maxItems = GetIntegerValue(databaseNode, "maxItemsPerJob", 250);
				// Clamps the configured batch size to the range 0..5000. A missing node gives 250,
				// and a value that does not parse gives 0, because int.TryParse overwrites the
				// default on failure. For example 8000 becomes 5000 and -3 becomes 0.
				maxItemsPerJob = maxItems < 0 ? 0 : maxItems > 5000 ? 5000 : maxItems;
				// Only ValMoney reads this. A value of "," makes it emit money as quoted text; any
				// other value replaces the comma in the normalized number.
				decimalDelimiter = GetStringValue(databaseNode, "decimalDelimiter", ".");
				// Used as the ODBC DSN name in GetConnectionString and as the prefix of several
				// log lines. The default applies only when the element is missing, not when it is
				// present but empty.
				connString = GetStringValue(databaseNode, "connString", "obrodexAccess");
				// Interpreted by ValDate(DateTime). The format is lowercased, then the tokens dd,
				// mm, yyyy, yy, hh, mi and ss are replaced, so any other text in it is kept as
				// written.
				dateTimeFormat = GetStringValue(databaseNode, "dateTimeFormat", "dd-mm-yyyy hh:mi:ss");
				// Affects only the three flag columns of the order head, which then receive 1 or 0
				// instead of True or False.
				booleanAsInteger = GetBooleanValue(databaseNode, "booleanAsInteger", false);
				mssqlEnabled = GetBooleanValue(databaseNode, "mssqlEnabled", false);
				// On SQL Server every string literal gets an N prefix so it is sent as Unicode.
				// Other databases get no prefix. Every insert and delete below places this value
				// right before an opening quote.
				sqlServerUnicodePrefix = mssqlEnabled ? "N" : string.Empty;
				// Used in two places: GetOrdersTA opens a SqlConnection with it for each order,
				// and GetConnectionString takes the user id and password from it for the ODBC
				// connection.
				mssqlConnString =
					GetStringValue(
						databaseNode,
						"mssqlConnString",
						"Data Source=;Initial Catalog=;User Id=;Password=;");
				// The delimiter and TOP overrides are read only when this flag is true. Otherwise
				// the SQL Server style "[", "]" and "TOP" stay in force for every generated
				// statement.
				noneMsDbEnabled = GetBooleanValue(databaseNode, "descendant::noneMSDBMS/enabled", false);
				if (noneMsDbEnabled)
				{
					// The XPath is relative to the database node and searches any depth, so the
					// noneMSDBMS element may sit anywhere beneath it.
					delimiterIdentifierStart =
						GetStringValue(databaseNode, "descendant::noneMSDBMS/delimiterIdentifierStart", "[");
					delimiterIdentifierEnd = GetStringValue(databaseNode, "descendant::noneMSDBMS/delimiterIdentifierEnd", "]");
					selectIdentifier = GetStringValue(databaseNode, "descendant::noneMSDBMS/selectIdentifier", "TOP");
				}

				// Get general node update config
				autoDeleteNotUpdatedRows = GetBooleanAttributeValue(root.SelectSingleNode("descendant::database/update"), "autoDeleteNotUpdatedRows", false);

				// Product node updating
				XmlNode dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXProduct']");
				// A table missing from the config keeps the field defaults. The table switch
				// itself defaults to true, so a missing table is synchronized with all its fields.
				if (dataNode != null)
				{
					// The table's own checked attribute. A missing attribute keeps true, while a
					// value that is neither true nor false gives false.
					updateProduct = GetBooleanAttributeValue(dataNode, "checked", true);
					// Each field is looked up by its name attribute anywhere beneath the table
					// node, and a field missing from the config counts as checked.
					updateProduct_VendorNumber = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='VendorNumber']"), "checked", true);
					updateProduct_ProductName = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ProductName']"), "checked", true);
					updateProduct_ProductCategoryNumber = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ProductCategoryNumber']"), "checked", true);
					updateProduct_ProdType = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ProdType']"), "checked", true);
					updateProduct_CostPrice = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='CostPrice']"), "checked", true);
					updateProduct_Weight = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='Weight']"), "checked", true);
					updateProduct_PictureLink = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='PictureLink']"), "checked", true);
					updateProduct_PictureBigLink = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='PictureBigLink']"), "checked", true);
					updateProduct_PDFLink = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='PDFLink']"), "checked", true);
					updateProduct_StockCount = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='StockCount']"), "checked", true);
					updateProduct_StockLimit = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='StockLimit']"), "checked", true);
					updateProduct_DeliverTime = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='DeliverTime']"), "checked", true);
					updateProduct_ShortDescription = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ShortDescription']"), "checked", true);
					updateProduct_LongDescription = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='LongDescription']"), "checked", true);
					updateProduct_LongDescription2 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='LongDescription2']"), "checked", true);
					updateProduct_KeyWords = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='KeyWords']"), "checked", true);
					updateProduct_UnitNumber = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='UnitNumber']"), "checked", true);
					updateProduct_Hidden = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='Hidden']"), "checked", true);
					updateProduct_FrontPage = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='FrontPage']"), "checked", true);
					updateProduct_News = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='News']"), "checked", true);
					updateProduct_NewsPeriod = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='NewsPeriod']"), "checked", true);
					updateProduct_SortOrder = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='SortOrder']"), "checked", true);
					updateProduct_MinBuyAmount = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='MinBuyAmount']"), "checked", true);
					updateProduct_MinBuyAmountB2B = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='MinBuyAmountB2B']"), "checked", true);
					updateProduct_RetailPrice = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='RetailPrice']"), "checked", true);
					updateProduct_EDBPrices = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='EDBPrices']"), "checked", true);
					updateProduct_IsVariantMaster = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='IsVariantMaster']"), "checked", true);
					updateProduct_MasterProdNumber = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='MasterProdNumber']"), "checked", true);
					updateProduct_ReservedField1 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField1']"), "checked", true);
					updateProduct_ReservedField2 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField2']"), "checked", true);
					updateProduct_ReservedField3 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField3']"), "checked", true);
					updateProduct_ReservedField4 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField4']"), "checked", true);
					updateProduct_ReservedField5 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField5']"), "checked", true);
					updateProduct_ReservedField6 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField6']"), "checked", true);
					updateProduct_ReservedField7 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField7']"), "checked", true);
					updateProduct_ReservedField8 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField8']"), "checked", true);
					updateProduct_ReservedField9 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField9']"), "checked", true);
					updateProduct_ReservedField10 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField10']"), "checked", true);
					updateProduct_MetaDescription = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='MetaDescription']"), "checked", true);
					updateProduct_DeliverTimeNotInStock = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='DeliverTimeNotInStock']"), "checked", true);
					updateProductBarcodeNumber = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='BarcodeNumber']"), "checked", true);
					updateProductLocationNumber = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='LocationNumber']"), "checked", true);
				}

				// Price node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXPrice']");
				// Same pattern for the price queue: the table switch, then one switch for each
				// optional column.
				if (dataNode != null)
				{
					updatePrice = GetBooleanAttributeValue(dataNode, "checked", true);
					updatePrice_UnitPrice = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='UnitPrice']"), "checked", true);
					updatePrice_Avance = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='Avance']"), "checked", true);
					updatePrice_SpecialOfferPeriodID = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='SpecialOfferPeriodID']"), "checked", true);
					updatePrice_SpecialOfferPrice = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='SpecialOfferPrice']"), "checked", true);
				}

				// Stock node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXStock']");
				// Stock has only a table switch, so this one attribute turns SetStock on or off.
				if (dataNode != null)
				{
					updateStock = GetBooleanAttributeValue(dataNode, "checked", true);
				}

				// ProductGroup node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXProductGroup']");
				if (dataNode != null)
				{
					updateProductGroup = GetBooleanAttributeValue(dataNode, "checked", true);
					updateProductGroup_ProductCatName = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ProductCatName']"), "checked", true);
					updateProductGroup_Hidden = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='Hidden']"), "checked", true);
					updateProductGroup_SortOrder = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='SortOrder']"), "checked", true);
					updateProductGroup_ProductCatLink = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ProductCatLink']"), "checked", true);
					updateProductGroup_ProductCatDescription = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ProductCatDescription']"), "checked", true);
					updateProductGroup_ParentCategoryNumber = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ParentCategoryNumber']"), "checked", true);
				}

				// B2BGroup node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='DWIB2BGroup']");
				// This table is looked up under its own name, without the prefix the other queue
				// tables share, and SetB2BGroup reads the same name.
				if (dataNode != null)
				{
					updateB2BGroup = GetBooleanAttributeValue(dataNode, "checked", true);
					updateB2BGroup_B2BGroupName = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='B2BGroupName']"), "checked", true);
					updateB2BGroup_B2BGroupDescription = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='B2BGroupDescription']"), "checked", true);
				}

				// Orders node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXOrderHead']");
				// Looked up under the order head table's name, although the flag governs whether
				// new orders are downloaded, not whether that table is read.
				if (dataNode != null)
				{
					updateOrder = GetBooleanAttributeValue(dataNode, "checked", true);
				}

				// Product segments node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXProductSegments']");
				// Only a table switch; the segment queues have no column switches.
				if (dataNode != null)
				{
					updateProductSegment = GetBooleanAttributeValue(dataNode, "checked", true);
				}

				// Product group segments node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXProductGroupSegments']");
				if (dataNode != null)
				{
					updateProductGroupSegment = GetBooleanAttributeValue(dataNode, "checked", true);
				}

				// Customer node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXCustomer']");
				// Same lookup for the customer queue. Each of the 28 field switches defaults to
				// true when its field node is missing.
				if (dataNode != null)
				{
					updateCustomer = GetBooleanAttributeValue(dataNode, "checked", true);
					updateCustomer_Company = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='Company']"), "checked", true);
					updateCustomer_Name = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='Name']"), "checked", true);
					updateCustomer_Address = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='Address']"), "checked", true);
					updateCustomer_Address2 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='Address2']"), "checked", true);
					updateCustomer_ZipCode = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ZipCode']"), "checked", true);
					updateCustomer_City = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='City']"), "checked", true);
					updateCustomer_CountryID = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='CountryID']"), "checked", true);
					updateCustomer_Phone = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='Phone']"), "checked", true);
					updateCustomer_Fax = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='Fax']"), "checked", true);
					updateCustomer_Email = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='Email']"), "checked", true);
					updateCustomer_VATRegnum = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='VATRegnum']"), "checked", true);
					updateCustomer_ReservedField1 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField1']"), "checked", true);
					updateCustomer_ReservedField2 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField2']"), "checked", true);
					updateCustomer_ReservedField3 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField3']"), "checked", true);
					updateCustomer_ReservedField4 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField4']"), "checked", true);
					updateCustomer_ReservedField5 = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ReservedField5']"), "checked", true);
					updateCustomer_IsB2BCustomer = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='IsB2BCustomer']"), "checked", true);
					updateCustomer_B2BGroupNumber = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='B2BGroupNumber']"), "checked", true);
					updateCustomer_B2BUsername = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='B2BUsername']"), "checked", true);
					updateCustomer_B2BPassword = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='B2BPassword']"), "checked", true);
					updateCustomer_EAN = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='EAN']"), "checked", true);
					updateCustomer_TypeID = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='TypeID']"), "checked", true);
					updateCustomer_GroupNumber = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='GroupNumber']"), "checked", true);
					updateCustomer_LanguageID = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='LanguageID']"), "checked", true);
					updateCustomer_DiscountTriggerPurchaseAmount = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='DiscountTriggerPurchaseAmount']"), "checked", true);
					updateCustomer_DiscountAmount = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='DiscountAmount']"), "checked", true);
					updateCustomer_DiscountEnableFreeShipping = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='DiscountEnableFreeShipping']"), "checked", true);
					updateCustomer_State = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='State']"), "checked", true);
				}

				// Customer Group node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXCustomerGroup']");
				// Customer groups have a table switch and two optional columns.
				if (dataNode != null)
				{
					updateCustomerGroup = GetBooleanAttributeValue(dataNode, "checked", true);
					updateCustomerGroup_GroupName = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='GroupName']"), "checked", true);
					updateCustomerGroup_IsDefault = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='IsDefault']"), "checked", true);
				}

				// Variant Relation node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXVariantRelation']");
				if (dataNode != null)
				{
					// Reached only when the table node exists; otherwise this flag keeps its false
					// field default.
					updateVariantRelation = GetBooleanAttributeValue(dataNode, "checked", true);
				}

				// Variant Group node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXProductVariantGroup']");
				if (dataNode != null)
				{
					// The variant group flags are set only here, so without the table node all
					// eleven stay false.
					updateVariantGroup = GetBooleanAttributeValue(dataNode, "checked", true);
					updateVariantGroup_FreeTextVariant = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='FreeTextVariant']"), "checked", true);
					updateVariantGroup_SortOrder = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='SortOrder']"), "checked", true);
					updateVariantGroup_SelectText = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='SelectText']"), "checked", true);
					updateVariantGroup_FreetextDefaultValue = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='FreetextDefaultValue']"), "checked", true);
					updateVariantGroup_FreetextMinValue = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='FreetextMinValue']"), "checked", true);
					updateVariantGroup_FreetextMaxValue = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='FreetextMaxValue']"), "checked", true);
					updateVariantGroup_FreetextRegExValPattern = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='FreetextRegExValPattern']"), "checked", true);
					updateVariantGroup_FreetextValFailedText = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='FreetextValFailedText']"), "checked", true);
					updateVariantGroup_FreetextReadOnly = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='FreetextReadOnly']"), "checked", true);
					updateVariantGroup_IsProductConfigurator = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='IsProductConfigurator']"), "checked", true);
				}

				// Product variant node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXProductVariant']");
				if (dataNode != null)
				{
					// Like the other variant flags, this stays false without its table node.
					updateProductVariant = GetBooleanAttributeValue(dataNode, "checked", true);
				}

				// Related product node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXProductRelated']");
				if (dataNode != null)
				{
					updateProductRelated = GetBooleanAttributeValue(dataNode, "checked", true);
				}

				// Product variant group relation node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXProductVariantGroupRelation']");
				if (dataNode != null)
				{
					updateProductVariantGroupRelation = GetBooleanAttributeValue(dataNode, "checked", true);
				}

				// Product media node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXProductMedia']");
				// Media and fee rows are always sent, whatever the config says. Only their
				// optional columns can be switched off here.
				if (dataNode != null)
				{
					// A missing field node leaves its column selected; a missing table node leaves
					// all three selected.
					updateProductMedia_ThumbUrl = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='ThumbUrl']"), "checked", true);
					updateProductMedia_Link = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='Link']"), "checked", true);
					updateProductMedia_AltText = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='AltText']"), "checked", true);
				}

				// Product fee node updating
				dataNode = root.SelectSingleNode("descendant::database/update/table[@name='OBRODEXProductFee']");
				if (dataNode != null)
				{
					updateProductFee_B2BGroupId = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='B2BGroupId']"), "checked", true);
					updateProductFee_FeeName = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='FeeName']"), "checked", true);
					updateProductFee_FeeNumber = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='FeeNumber']"), "checked", true);
					updateProductFee_Amount = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='Amount']"), "checked", true);
					updateProductFee_IsPercent = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='IsPercent']"), "checked", true);
					updateProductFee_AddVat = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='AddVat']"), "checked", true);
					updateProductFee_RelatedCountryId = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='RelatedCountryId']"), "checked", true);
					updateProductFee_RelatedProductNumber = GetBooleanAttributeValue(dataNode.SelectSingleNode("descendant::field[@name='RelatedProductNumber']"), "checked", true);
				}

				// Read the log configuration
				logAllErrors = GetBooleanValue(root, "descendant::log/logAllErrors", false);
				filePath = GetStringValue(root, "descendant::log/filePath", string.Empty);
				// A missing or unparsable size gives 0. Logger decides what a size of 0 means.
				m_fileMaxSize = GetIntegerValue(root, "descendant::log/fileMaxSize", 0);

				// Set and initialize the log
				LogSettings m_LogSettings = new LogSettings(filePath);
				// Event log output follows logAllErrors; the file log settings come from filePath
				// and the size limit.
				m_LogSettings.EnableEventLogLogging = logAllErrors;
				// The ODBC DSN name doubles as the service name in the log, so several installs
				// can be told apart.
				m_LogSettings.ServiceName = connString;
				m_LogSettings.MaxFileSize = m_fileMaxSize;

				// From here on WriteToEventLog can be used. The catch below chooses between the
				// two logging calls by checking connString.
				Logger.Initialize(m_LogSettings);
				
				Logger.WriteToEventLog("Config information is loaded.", false);
				SetStatus("Starting the service", "Config information loaded.");

				// Only attempt access if licencse key is present
				if (!string.IsNullOrEmpty(_LicenseKey))
				{
					// instansiate the service
					using (_obrodexWebService = InitializeWebServiceProxy())
					{
						// check license key
						_obrodexWebService.CheckLicensKey();

						// Get the settings stored in the web service (and the database its connected to)
						DataSet dsCustomSettings = _obrodexWebService.GetCustomSettings();
						// Get the jobinterval
						_jobInterval = Convert.ToInt32(dsCustomSettings.Tables["CustomSettings"].Rows[0]["JobInterval"].ToString());
						// Runs only when both the license check and the settings call returned.
						// Any exception jumps to the catch with _jobInterval still 0, and that
						// makes the first tick retry both calls.
						LogServiceReadyStatus();
					}
				}
				else
				{
					// With no key the interval stays 0, so every tick goes back through the
					// license and interval fetch in obrodexScheduler_Elapsed.
					Logger.WriteToEventLog("The license key is not supplied.", true);
				}
			}
			catch (Exception e)
			{
				// An empty connString means the config failed to load before Logger.Initialize
				// ran. In that case only the logging path that needs no initialization can be
				// used.
				if (!string.IsNullOrEmpty(connString))
				{
					// The full exception text, stack trace included, goes to the event log as an
					// error.
					Logger.WriteToEventLog("Exception occurred during the startup: " + e, true);
				}
				else
				{
					Logger.WriteToEventLogWithoutInitialization("Exception occurred during the startup: " + e, true);
				}
			}
			finally
			{
				// Start the scheduler
				obrodexScheduler.Interval = 1000;
				// The first tick therefore comes one second after start, whether or not the
				// startup above succeeded; the tick handler then sets the real interval.
				obrodexScheduler.Enabled = true;
			}
		}

		/// <summary>
		/// Cleanup after the service has stopped by closing the connection to the ERP and setting the connection
		/// to null to prepare it for a garbage collection
		/// </summary>
		protected override void OnStop()
		{
			// Disabled first, so no further tick starts an exchange while the connection is being
			// closed.
			obrodexScheduler.Enabled = false;
			if (m_dbConn != null)
			{
				// Close runs only on an open connection; Dispose below releases it either way.
				if (m_dbConn.State == ConnectionState.Open)
				{
					m_dbConn.Close();
				}
				m_dbConn.Dispose();
			}

			// Dropping the status object means a later SetStatus call would create a fresh one.
			serviceStatus = null;
			// Removes the status file so that a stopped service shows no stale status.
			if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ServiceStatus.fileName)))
			{
				try
				{
					// Any error while deleting the status file is ignored, so stopping the service
					// never fails because of it.
					File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ServiceStatus.fileName));
				}
				catch { }
			}

			// Logged to the file with the DSN name as prefix, then to the event log by the call
			// that needs no initialized settings.
			Logger.WriteToFile(connString + ": Service is stopped.");
			Logger.WriteToEventLogWithoutInitialization("Service is stopped.", false);
		}

		/// <summary>
		/// Timer elapsed: Check the ERP connection and exchange the data, afterwards set the timer based on the
		/// jobinterval given by the webservice
		/// </summary>
		/// <param name="sender">The sending object (not used in this service)</param>
		/// <param name="e">The elapsedeventargs (not used in this service)</param>
		private void obrodexScheduler_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Stop the scheduler while checking the webservice for data
			obrodexScheduler.Enabled = false;
			// Do processing
			try
			{
				// Get Timer Interval
				if (_jobInterval == 0)
				{
					// A job interval of 0 means the startup fetch failed or never happened, so it
					// is fetched again here before any data moves.
					using (_obrodexWebService = InitializeWebServiceProxy())
					{
						// Any failure here lands in the catch below: the license check, the
						// settings call, or a settings table without a first row.
						try
						{
							// check license key
							_obrodexWebService.CheckLicensKey();

							// Try to get a valid interval from the webservice
							DataSet dsCustomSettings = _obrodexWebService.GetCustomSettings();
							// The interval is in minutes. A value of 0 from the service keeps this
							// branch running on every tick.
							_jobInterval = Convert.ToInt32(dsCustomSettings.Tables["CustomSettings"].Rows[0]["JobInterval"].ToString());
							LogServiceReadyStatus();
						}
						catch
						{
							// Unabled to connect - retry in 60 seconds
							obrodexScheduler.Interval = 60 * 1000;
							// The 60-second interval set above takes effect when the finally block
							// re-enables the timer.
							Logger.WriteToEventLog("Unable to validate license key.", true);
							SetStatus("Starting the service", "Unable to validate license key.");
							// Leaves before the interval line and DoDataExchange. The finally
							// block still runs, re-enabling the timer and writing the idle status.
							return;
						}
					}
				}

				// Converts minutes to milliseconds, for example 5 minutes gives 5 * 1000 * 60 =
				// 300000 ms.
				obrodexScheduler.Interval = _jobInterval * 1000 * 60;

				// Writes the default idle status with the new interval before the exchange starts.
				SetStatus();

				// Runs synchronously on the timer thread while the timer is disabled, so the next
				// tick is counted from the end of this exchange, not from its start.
				DoDataExchange();
			}
			catch (Exception ex)
			{
				// Only exceptions that escape DoDataExchange reach here; the individual Set and
				// Get methods catch their own.
				Logger.WriteToEventLog("Timer elapsed with error: " + ex, true);
			}
			finally
			{
				// Restart scheduler
				obrodexScheduler.Enabled = true;
				// Taken after the exchange has finished, so the time saved to the status file
				// marks the end of the last run.
				lastStarted = DateTime.Now;
				// Interval is in milliseconds but is added here as minutes. SetStatus computes the
				// next start separately from the interval.
				nextStart = lastStarted.AddMinutes(obrodexScheduler.Interval);
				// Leaves an idle status behind after every tick, whether it succeeded or failed.
				SetStatus("Service is idle", "N/A");
			}
		}

		/// <summary>
		/// Connects to the ERP and the webservice to perform the dataexchange
		/// </summary>
		private void DoDataExchange()
		{
			// Reused for each log and status message in this method.
			string statusMsg;

			// Start the database connection if not in use
			if (!_ERPConnInUse)
			{
				// Each exchange creates a new OdbcConnection and stores it in the field; the
				// previous exchange's finally block closed the old one.
				try
				{
					statusMsg = "Openning connection to the database.";
					Logger.WriteToFile(statusMsg);
					Logger.WriteToEventLog(statusMsg, false);
					SetStatus("Data exchange", statusMsg);

					// GetConnectionString builds the text from the DSN name plus the user and
					// password, which may be empty.
					m_dbConn = new OdbcConnection(GetConnectionString());
					m_dbConn.Open();
					// Set only after Open succeeds; the finally block at the end of the exchange
					// clears it again.
					_ERPConnInUse = true;
				}
				catch (Exception ex)
				{
					// The full exception text is logged, and the code falls through to the state
					// check below instead of returning.
					statusMsg = "Failed while connecting to the database: " + ex;
					Logger.WriteToFile(statusMsg);
					Logger.WriteToEventLog(statusMsg, true);
				}
			}
			// If the open above failed, m_dbConn may still be the closed connection from an
			// earlier run, or null on the first run.
			if (m_dbConn.State == ConnectionState.Open)
			{
				try
				{
					// A new proxy for each exchange, held in the field so every Set and Get method
					// below calls through it; the using block disposes it when the exchange ends.
					using (_obrodexWebService = InitializeWebServiceProxy())
					{
						statusMsg = "Preparing to transfer the data.";
						Logger.WriteToFile(statusMsg);
						Logger.WriteToEventLog(statusMsg, false);
						SetStatus("Data exchange", statusMsg);
						
						// check that the web service responds
						try
						{
							// A WebException ends the exchange before any queue is read. The
							// finally block still closes the ERP connection.
							_obrodexWebService.IsAlive(null);
						}
						catch (System.Net.WebException ex)
						{
							// Only a WebException from the ping is handled here and logged to both
							// sinks; other exception types go to the outer catch instead.
							string errorMessage = "Failed while trying to connect to the web service: " + ex;
							Logger.WriteToFile(errorMessage);
							Logger.WriteToEventLog(errorMessage, true);
							return;
						}

						// Reference tables are copied only on the first successful exchange after
						// start. After that the flag stays false until the service restarts.
						if (_doInitCalls)
						{
							// OperationInit is sent before the four reference tables are replaced.
							// Each Get method then deletes its ERP table and refills it from the
							// service.
							_obrodexWebService.OperationInit();
							GetLanguage();
							GetCurrency();
							GetCountry();
							GetUnit();
							_doInitCalls = false;
						}

						// Send data to webservice
						if (updateProductGroup)
						{
							// The Set calls run in this fixed order: product groups, products,
							// stock, media, fees, B2B groups, prices, customer groups, customers,
							// variant groups, variants, product group relations, variant group
							// relations, variant relations, related products, then the two segment
							// tables. Each catches its own errors, so one failing table does not
							// stop the ones after it.
							SetProductGroup();
						}
						if (updateProduct)
						{
							SetProduct();
						}
						if (updateStock)
						{
							SetStock();
						}
						SetProductMedia();
						SetProductFee();
						if (updateB2BGroup)
						{
							SetB2BGroup();
						}
						if (updatePrice)
						{
							SetPrice();
						}
						if (updateCustomerGroup)
						{
							SetCustomerGroup();
						}
						if (updateCustomer)
						{
							SetCustomer();
						}
						if (updateVariantGroup)
						{
							SetProductVariantGroup();
						}
						if (updateProductVariant)
						{
							SetProductVariant();
						}
						// Product group relations have no config switch and are sent on every
						// exchange.
						SetProductGroupRelation();
						if (updateProductVariantGroupRelation)
						{
							SetProductVariantGroupRelation();
						}
						if (updateVariantRelation)
						{
							SetVariantRelation();
						}
						if (updateProductRelated)
						{
							SetProductRelated();
						}
						if (updateProductSegment)
						{
							SetProductSegments();
						}
						if (updateProductGroupSegment)
						{
							SetProductCatSegments();
						}

						// Order state updates are always sent, whatever the OBRODEXOrderHead switch
						// says. The switch controls only the download of new orders.
						SetOrders();

						if (updateOrder)
						{
							// Both paths write each order in its own transaction: the SQL Server
							// path through SqlClient, the ODBC path on the ERP connection.
							if (mssqlEnabled)
							{
								// Uses per-order SqlClient transactions on mssqlConnString, over a
								// connection separate from m_dbConn.
								GetOrdersTA();
							}
							else
							{
								// Uses per-order ODBC transactions on m_dbConn.
								GetOrders();
							}
						}

						statusMsg = "Data transfer is complete";
						Logger.WriteToFile(statusMsg);
						Logger.WriteToEventLog(statusMsg, false);
						SetStatus("Data exchange", statusMsg);

						// Reached only when no exception escaped the steps above. The individual
						// Set methods catch their own errors, so it still runs after they fail.
						_obrodexWebService.OperationCompleted();
						// Done transfer data
					}
				}
				catch (Exception ex)
				{
					// Catches what escapes the steps above, such as a failure in OperationInit or
					// OperationCompleted; the ERP connection is still closed below.
					statusMsg = "Failed while transfering the data: " + ex;
					Logger.WriteToFile(statusMsg);
					Logger.WriteToEventLog(statusMsg, true);
				}
				finally
				{
					// The connection is closed but not disposed; the next exchange replaces it
					// with a new object.
					if (m_dbConn.State == ConnectionState.Open)
					{
						// Close the connection to the ERP database
						m_dbConn.Close();
					}
					_ERPConnInUse = false;
				}
			}
		}

		#region Sync methods

		/// <summary>
		/// Method to syncroinze product category group tabel
		/// Items chosen from database are set in DataSet and send to the webservice for synchronization.
		/// </summary>
		private void SetProductGroup()
		{
			// Reads one batch from the queue, sends it, and deletes each queued row the service
			// reports as handled. Every other Set method in this region follows the same three
			// steps with its own table, columns and delete key. Any exception while reading or
			// sending is logged here, so the caller always moves on to the next table.
			try
			{
				SetStatus("Processing product groups", "Reading item from the database");
				// The column list grows with the switches, so the DataSet sent to the service
				// holds only the checked columns.
				StringBuilder tmpQuery = new StringBuilder();
                // selectIdentifier and the batch size limit each read to maxItemsPerJob rows, for
                // example "SELECT TOP 250 ...". The rest of the queue is read on later runs.
                tmpQuery.AppendFormat("SELECT {0} {1} JobAction, ProductCategoryNumber", selectIdentifier, maxItemsPerJob);
				if (updateProductGroup_ProductCatName)
				{
					tmpQuery.Append(", ProductCatName");
				}
				if (updateProductGroup_Hidden)
				{
					tmpQuery.Append(", Hidden");
				}
				if (updateProductGroup_SortOrder)
				{
					tmpQuery.Append(", SortOrder");
				}
				if (updateProductGroup_ProductCatLink)
				{
					tmpQuery.Append(", ProductCatLink");
				}
				if (updateProductGroup_ProductCatDescription)
				{
					tmpQuery.Append(", ProductCatDescription");
				}
				if (updateProductGroup_ParentCategoryNumber)
				{
					tmpQuery.Append(", ParentCategoryNumber");
				}
				// LanguageID is always selected because the delete below needs it to find the row.
				tmpQuery.AppendFormat(", LanguageID FROM {0}{1}OBRODEXProductGroup{2}", delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);

				string sql_statement = tmpQuery.ToString();

				using (DataSet ds = new DataSet())
				{
					// The adapter uses the connection DoDataExchange opened, which stays open for
					// the deletes further down.
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						// The table name given here is the one the row count below looks up. Fill
						// adds one row per queued record, up to maxItemsPerJob.
						da.Fill(ds, "OBRODEXProductGroup");
					}

					int countItems = ds.Tables["OBRODEXProductGroup"].Rows.Count;
					Logger.WriteToFile("SetProductGroup", "Product groups selected, count: " + countItems);
					// An empty queue skips the web call entirely.
					if (countItems > 0)
					{
						SetStatus("Processing product groups", "Recieving response from the web service", ds);
						// The service answers with a Result table that has one row per processed
						// item. Each row carries an ACTION value, the item's key in ID, and any
						// extra key columns the delete needs, such as LanguageID here.
						using (DataSet responseDs = _obrodexWebService.SetProductGroup(ds))
						{
							// If the reply has no Result table, the lookup gives null and reading
							// Rows throws. The outer catch logs it, and no queue row is deleted.
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetProductGroup", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								// The reply count may differ from the number of rows sent, and
								// only rows named in the reply are considered for deletion.
								SetStatus("Processing product groups", "Deleting items from the database", responseDs);
								int succeeded = 0;
								// failed starts at the total and is lowered for each accepted row,
								// so it counts every result whose ACTION is not INSERT, UPDATED or
								// DELETED.
								int failed = countItems;
								// One command object serves every delete in the loop; only its
								// text changes.
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										// Only these three ACTION values count as accepted. Any
										// other value is left for the auto-delete setting to
										// decide.
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												// The service's ID column carries the category
												// number. The delete matches on language too, so
												// other languages of the same category stay queued.
												const string deleteCmd = "DELETE FROM {0}{1}OBRODEXProductGroup{2} WHERE LanguageID = {3} AND ProductCategoryNumber = {5}'{4}'";
												// For ID A1 and LanguageID 2 on SQL Server, the
												// WHERE clause reads LanguageID = 2 AND
												// ProductCategoryNumber = N'A1'. A missing
												// LanguageID in the reply makes ValNumber throw, and
												// the catch below logs it.
												sql_statement = string.Format(deleteCmd, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd, ValNumber(row["LanguageID"]), ValString(row["ID"].ToString()), sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												// A failed delete leaves the row queued, so it is
												// read and sent again on a later exchange.
												Logger.WriteToFile
													("SetProductGroup",
													 "Failed to delete product category: " + ex.Message);
											}
										}
									}
								}
								// The failed count covers replies the service did not accept;
								// failed deletes are logged separately above and not counted here.
								Logger.WriteToFile
									("SetProductGroup",
									 string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				// The file gets only the message, while the event log gets the whole exception
				// with its stack trace.
				Logger.WriteToFile("SetProductGroup", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			// Runs even after an exception, so the status always moves on.
			SetStatus("Processing product groups", "Transfer complete");
		}
		/// <summary>
		/// Method to syncroinze product tabel
		/// </summary>
		private void SetProduct()
		{
			// Same read, send and delete cycle as SetProductGroup, here for the product queue,
			// with up to 42 optional columns behind the product switches.
			try
			{
				SetStatus("Processing products", "Reading items from the database");
				StringBuilder tmpQuery = new StringBuilder();
				// These key and price columns are always selected, whatever the field switches
				// say.
				tmpQuery.AppendFormat("SELECT {0} {1} JobAction, ProductNumber, LanguageID, CurrencyID, Amount, UnitPrice, Avance", selectIdentifier, maxItemsPerJob);
				if (updateProduct_VendorNumber)
				{
					tmpQuery.Append(", VendorNumber");
				}
				if (updateProduct_ProductName)
				{
					tmpQuery.Append(", ProductName");
				}
				if (updateProduct_ProductCategoryNumber)
				{
					tmpQuery.Append(", ProductCategoryNumber");
				}
				if (updateProduct_ProdType)
				{
					tmpQuery.Append(", ProdType");
				}
				if (updateProduct_CostPrice)
				{
					tmpQuery.Append(", CostPrice");
				}
				if (updateProduct_Weight)
				{
					tmpQuery.Append(", Weight");
				}
				if (updateProduct_PictureLink)
				{
					tmpQuery.Append(", PictureLink");
				}
				if (updateProduct_PictureBigLink)
				{
					tmpQuery.Append(", PictureBigLink");
				}
				if (updateProduct_PDFLink)
				{
					tmpQuery.Append(", PDFLink");
				}
				if (updateProduct_StockCount)
				{
					tmpQuery.Append(", StockCount");
				}
				if (updateProduct_StockLimit)
				{
					tmpQuery.Append(", StockLimit");
				}
				if (updateProduct_DeliverTime)
				{
					tmpQuery.Append(", DeliverTime");
				}
				if (updateProduct_ShortDescription)
				{
					tmpQuery.Append(", ShortDescription");
				}
				if (updateProduct_LongDescription)
				{
					tmpQuery.Append(", LongDescription");
				}
				if (updateProduct_LongDescription2)
				{
					tmpQuery.Append(", LongDescription2");
				}
				if (updateProduct_KeyWords)
				{
					tmpQuery.Append(", KeyWords");
				}
				if (updateProduct_UnitNumber)
				{
					tmpQuery.Append(", UnitNumber");
				}
				if (updateProduct_Hidden)
				{
					tmpQuery.Append(", Hidden");
				}
				if (updateProduct_FrontPage)
				{
					tmpQuery.Append(", FrontPage");
				}
				if (updateProduct_News)
				{
					tmpQuery.Append(", News");
				}
				if (updateProduct_NewsPeriod)
				{
					tmpQuery.Append(", NewsPeriod");
				}
				if (updateProduct_SortOrder)
				{
					tmpQuery.Append(", SortOrder");
				}
				if (updateProduct_MinBuyAmount)
				{
					tmpQuery.Append(", MinBuyAmount");
				}
				if (updateProduct_MinBuyAmountB2B)
				{
					tmpQuery.Append(", MinBuyAmountB2B");
				}
				if (updateProduct_RetailPrice)
				{
					tmpQuery.Append(", RetailPrice");
				}
				if (updateProduct_EDBPrices)
				{
					tmpQuery.Append(", EDBPrices");
				}
				if (updateProduct_IsVariantMaster)
				{
					tmpQuery.Append(", IsVariantMaster");
				}
				if (updateProduct_MasterProdNumber)
				{
					tmpQuery.Append(", MasterProdNumber");
				}
				if (updateProduct_ReservedField1)
				{
					tmpQuery.Append(", ReservedField1");
				}
				if (updateProduct_ReservedField2)
				{
					tmpQuery.Append(", ReservedField2");
				}
				if (updateProduct_ReservedField3)
				{
					tmpQuery.Append(", ReservedField3");
				}
				if (updateProduct_ReservedField4)
				{
					tmpQuery.Append(", ReservedField4");
				}
				if (updateProduct_ReservedField5)
				{
					tmpQuery.Append(", ReservedField5");
				}
				if (updateProduct_ReservedField6)
				{
					tmpQuery.Append(", ReservedField6");
				}
				if (updateProduct_ReservedField7)
				{
					tmpQuery.Append(", ReservedField7");
				}
				if (updateProduct_ReservedField8)
				{
					tmpQuery.Append(", ReservedField8");
				}
				if (updateProduct_ReservedField9)
				{
					tmpQuery.Append(", ReservedField9");
				}
				if (updateProduct_ReservedField10)
				{
					tmpQuery.Append(", ReservedField10");
				}
				if (updateProduct_MetaDescription)
				{
					tmpQuery.Append(", MetaDescription");
				}
				if (updateProduct_DeliverTimeNotInStock)
				{
					tmpQuery.Append(", DeliverTimeNotInStock");
				}
				if (updateProductBarcodeNumber)
				{
					tmpQuery.Append(", BarcodeNumber");
				}
				if (updateProductLocationNumber)
				{
					tmpQuery.Append(", LocationNumber");
				}
				// The FROM clause is appended after every optional column, so the column list
				// always closes before it.
				tmpQuery.AppendFormat(" FROM {0}{1}OBRODEXProduct{2}", delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);
				string sql_statement = tmpQuery.ToString();

				using (DataSet ds = new DataSet())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						// create dataset
						da.Fill(ds, "OBRODEXProduct");
					}

					// Counts the rows Fill returned, which is never more than the batch size in
					// the SELECT.
					int countItems = ds.Tables["OBRODEXProduct"].Rows.Count;
					Logger.WriteToFile("SetProduct", "Products selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing products", "Recieving response from the web service", ds);
						// The call blocks for up to the proxy's 180-second timeout; a timeout
						// throws, the catch below logs it, and every row stays queued.
						using (DataSet responseDs = _obrodexWebService.SetProduct(ds))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetProduct", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing products", "Deleting items from the database", responseDs);
								int succeeded = 0;
								// For a reply of 10 rows with 7 accepted, the log line below reads
								// succeeded: 7, failed: 3.
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												// Matches on product number and language only, so
												// every queued row for that pair is removed, even
												// rows queued after this batch was read.
												const string deleteCmd = "DELETE FROM {0}{1}OBRODEXProduct{2} WHERE ProductNumber = {5}'{3}' AND LanguageID = {4}";
												// For ID P-100 and LanguageID 1 on SQL Server, the
												// WHERE clause reads ProductNumber = N'P-100' AND
												// LanguageID = 1. A number with a quote, such as
												// O'Neil, becomes N'O''Neil'.
												sql_statement = string.Format(deleteCmd, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd, ValString(row["ID"].ToString()), ValNumber(row["LanguageID"]), sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetProduct", "Failed to delete product: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile("SetProduct", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetProduct", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing products", "Transfer complete");
		}
		/// <summary>
		/// Method to syncroinze customer tabel 
		/// </summary>
		private void SetCustomer()
		{
			// Same cycle for the customer queue. Number is the only key, and up to 28 columns
			// follow from the customer switches.
			try
			{
				SetStatus("Processing customers", "Reading items from the database");
				StringBuilder tmpQuery = new StringBuilder();
				tmpQuery.AppendFormat("SELECT {0} {1} JobAction, Number", selectIdentifier, maxItemsPerJob);
				if (updateCustomer_Company)
				{
					tmpQuery.Append(", Company");
				}
				if (updateCustomer_Name)
				{
					tmpQuery.Append(", Name");
				}
				if (updateCustomer_Address)
				{
					tmpQuery.Append(", Address");
				}
				if (updateCustomer_Address2)
				{
					tmpQuery.Append(", Address2");
				}
				if (updateCustomer_ZipCode)
				{
					tmpQuery.Append(", ZipCode");
				}
				if (updateCustomer_City)
				{
					tmpQuery.Append(", City");
				}
				if (updateCustomer_CountryID)
				{
					tmpQuery.Append(", CountryID");
				}
				if (updateCustomer_Phone)
				{
					tmpQuery.Append(", Phone");
				}
				if (updateCustomer_Fax)
				{
					tmpQuery.Append(", Fax");
				}
				if (updateCustomer_Email)
				{
					tmpQuery.Append(", Email");
				}
				if (updateCustomer_VATRegnum)
				{
					tmpQuery.Append(", VATRegnum");
				}
				if (updateCustomer_ReservedField1)
				{
					tmpQuery.Append(", ReservedField1");
				}
				if (updateCustomer_ReservedField2)
				{
					tmpQuery.Append(", ReservedField2");
				}
				if (updateCustomer_ReservedField3)
				{
					tmpQuery.Append(", ReservedField3");
				}
				if (updateCustomer_ReservedField4)
				{
					tmpQuery.Append(", ReservedField4");
				}
				if (updateCustomer_ReservedField5)
				{
					tmpQuery.Append(", ReservedField5");
				}
				if (updateCustomer_IsB2BCustomer)
				{
					tmpQuery.Append(", IsB2BCustomer");
				}
				if (updateCustomer_B2BGroupNumber)
				{
					tmpQuery.Append(", B2BGroupNumber");
				}
				if (updateCustomer_B2BUsername)
				{
					tmpQuery.Append(", B2BUsername");
				}
				if (updateCustomer_B2BPassword)
				{
					tmpQuery.Append(", B2BPassword");
				}
				if (updateCustomer_EAN)
				{
					tmpQuery.Append(", EAN");
				}
				if (updateCustomer_TypeID)
				{
					tmpQuery.Append(", TypeID");
				}
				if (updateCustomer_GroupNumber)
				{
					tmpQuery.Append(", GroupNumber");
				}
				// LanguageID is optional here, unlike in the group tables, because the customer
				// delete matches on Number alone.
				if (updateCustomer_LanguageID)
				{
					tmpQuery.Append(", LanguageID");
				}
				if (updateCustomer_DiscountTriggerPurchaseAmount)
				{
					tmpQuery.Append(", DiscountTriggerPurchaseAmount");
				}
				if (updateCustomer_DiscountAmount)
				{
					tmpQuery.Append(", DiscountAmount");
				}
				if (updateCustomer_DiscountEnableFreeShipping)
				{
					tmpQuery.Append(", DiscountEnableFreeShipping");
				}
				if (updateCustomer_State)
				{
					tmpQuery.Append(", State");
				}
				tmpQuery.AppendFormat(" FROM {0}{1}OBRODEXCustomer{2}", delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);
				string sql_statement = tmpQuery.ToString();

				using (DataSet customerDs = new DataSet())
				{
					using (OdbcDataAdapter customerDa = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						customerDa.Fill(customerDs, "OBRODEXCustomer");
					}

					int countItems = customerDs.Tables["OBRODEXCustomer"].Rows.Count;
					Logger.WriteToFile("SetCustomer", "Customers selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing customers", "Receiving response from the web service", customerDs);
						// The whole selected batch, at most maxItemsPerJob customers, goes in one
						// call.
						using (DataSet responseDs = _obrodexWebService.SetCustomer(customerDs))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetCustomer", "Received response for web service, count: " + countItems);

							if (countItems > 0)
							{
								SetStatus("Processing customers", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												// The customer Number comes back in the result's ID
												// column.
												const string deleteCmd = "DELETE FROM {0}{1}OBRODEXCustomer{2} WHERE Number = {4}'{3}'";
												// For ID 10025 the WHERE clause reads Number =
												// N'10025' on SQL Server or Number = '10025'
												// elsewhere, so the number is compared as text in
												// both cases.
												sql_statement = string.Format(deleteCmd, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd, ValString(row["ID"].ToString()), sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetCustomer", "Failed to delete customer: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile("SetCustomer", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetCustomer", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing customers", "Transfer complete");
		}
		/// <summary>
		/// Method to syncroinze price tabel
		/// </summary>
		private void SetPrice()
		{
			// Same cycle for the price queue. Its rows are identified by four columns rather than
			// one.
			try
			{
				SetStatus("Processing prices", "Reading items from the database");
				StringBuilder tmpQuery = new StringBuilder();
				tmpQuery.AppendFormat("SELECT {0} {1} JobAction, ProductNumber, CurrencyID, B2BGroupNumber, Amount", selectIdentifier, maxItemsPerJob);
				if (updatePrice_UnitPrice)
				{
					tmpQuery.Append(", UnitPrice");
				}
				if (updatePrice_Avance)
				{
					tmpQuery.Append(", Avance");
				}
				if (updatePrice_SpecialOfferPeriodID)
				{
					tmpQuery.Append(", SpecialOfferPeriodID");
				}
				if (updatePrice_SpecialOfferPrice)
				{
					tmpQuery.Append(", SpecialOfferPrice");
				}			

				tmpQuery.AppendFormat(" FROM {0}{1}OBRODEXPrice{2}", delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);
				string sql_statement = tmpQuery.ToString();

				using (DataSet priceDs = new DataSet())
				{
					using (OdbcDataAdapter priceDa = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						priceDa.Fill(priceDs, "OBRODEXPrice");
					}

					int countItems = priceDs.Tables["OBRODEXPrice"].Rows.Count;
					Logger.WriteToFile("SetPrice", "Prices selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing prices", "Recieving response from the web service", priceDs);
						using (DataSet responseDs = _obrodexWebService.SetPrice(priceDs))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetPrice", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing prices", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												// A price row is keyed by product, quantity
												// (Amount), currency and B2B group. All four must
												// match, or the queued row is not removed.
												const string deleteCmd = "DELETE FROM {0}{1}OBRODEXPrice{2} WHERE ProductNumber = {7}'{3}' AND Amount = {4} AND CurrencyID = {7}'{5}' AND B2BGroupNumber = {7}'{6}'";
												// Besides ID, the reply must carry Amount,
												// CurrencyID and B2BGroupNumber. For ID P1, Amount
												// 10, CurrencyID EUR and an empty group, the clause
												// ends with B2BGroupNumber = N'' on SQL Server, so
												// only rows holding an empty group string match. An
												// empty Amount makes ValNumber throw, and the row
												// stays queued.
												sql_statement = string.Format(deleteCmd, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd, ValString(row["ID"].ToString()), ValNumber(row["Amount"]), ValString(row["CurrencyID"].ToString()), ValString(row["B2BGroupNumber"].ToString()), sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetPrice", "Failed to delete price: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile("SetPrice", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetPrice", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing prices", "Transfer complete");
		}
		/// <summary>
		/// Method to syncroinze b2b grooup tabel
		/// </summary>
		private void SetB2BGroup()
		{
			// Same cycle for the B2B group table, which is keyed by a numeric B2BGroupID.
			try
			{
				SetStatus("Processing B2B groups", "Reading items from the database");
				StringBuilder tmpQuery = new StringBuilder();
				tmpQuery.AppendFormat("SELECT {0} {1} JobAction, B2BGroupID", selectIdentifier, maxItemsPerJob);
				if (updateB2BGroup_B2BGroupName)
				{
					tmpQuery.Append(", B2BGroupName");
				}
				if (updateB2BGroup_B2BGroupDescription)
				{
					tmpQuery.Append(", B2BGroupDescription");
				}
				// This table has its own name without the shared prefix, but it is wrapped with
				// the same tablePrefix and delimiters as the others.
				tmpQuery.AppendFormat(" FROM {0}{1}DWIB2BGroup{2}", delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);
				string sql_statement = tmpQuery.ToString();

				using (DataSet ds = new DataSet())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						da.Fill(ds, "DWIB2BGroup");
					}

					int countItems = ds.Tables["DWIB2BGroup"].Rows.Count;
					Logger.WriteToFile("SetB2BGroup", "B2B groups selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing B2B groups", "Recieving response from the web service", ds);
						using (DataSet responseDs = _obrodexWebService.SetB2BGroup(ds))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetB2BGroup", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing B2B groups", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												// For ID 7 the statement ends with WHERE B2BGroupID
												// = 7.
												const string deleteCmd = "DELETE FROM {0}{1}DWIB2BGroup{2} WHERE B2BGroupID = {3}";
												// The B2B group ID is inserted unquoted, so
												// ValNumber must get a numeric value or it throws
												// before the delete runs.
												sql_statement = string.Format(deleteCmd, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd, ValNumber(row["ID"]));
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetB2BGroup", "Failed to delete B2B group: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile("SetB2BGroup", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetB2BGroup", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing B2B groups", "Transfer complete");
		}

		/// <summary>
		/// Method to syncroinze stock tabel
		/// </summary>
		private void SetStock()
		{
			try
			{
				SetStatus("Processing stock", "Reading items from the database");
				// The stock query selects no JobAction, so every queued stock row is a plain
				// update of the count.
				const string sql = @"SELECT {0} {1} ProductNumber, StockCount FROM {2}{3}OBRODEXStock{4}";
				// With the defaults and a batch size of 250, this reads SELECT TOP 250
				// ProductNumber, StockCount from the prefixed stock table.
				string sql_statement = string.Format(sql, selectIdentifier, maxItemsPerJob, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);

				using (DataSet ds = new DataSet())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						da.Fill(ds, "OBRODEXStock");
					}

					int countItems = ds.Tables["OBRODEXStock"].Rows.Count;
					Logger.WriteToFile("SetStock", "Stock selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing stock", "Recieving response from the web service", ds);
						using (DataSet responseDs = _obrodexWebService.SetStock(ds))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetStock", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing stock", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												const string deleteCmd = "DELETE FROM {0}{1}OBRODEXStock{2} WHERE ProductNumber = {4}'{3}'";
												// The reply's ID is the product number. Every queued
												// stock row for that product is deleted, including a
												// newer count queued after the read.
												sql_statement = string.Format(deleteCmd, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd, ValString(row["ID"].ToString()), sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetStock", "Failed to delete stock: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile("SetStock", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetStock", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing stock", "Transfer complete");
		}
		/// <summary>
		/// Method to syncroinze product to segment to relation tabel
		/// </summary>
		private void SetProductSegments()
		{
			// Same cycle for product-to-segment rows, which have no column switches.
			try
			{
				SetStatus("Processing product segments", "Reading items from the database");
				const string sql = @"SELECT {0} {1} JobAction, ProductNumber, ProductSegmentNumber FROM {2}{3}OBRODEXProductSegments{4}";
				string sql_statement = string.Format(sql, selectIdentifier, maxItemsPerJob, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);

				using (DataSet ds = new DataSet())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						da.Fill(ds, "OBRODEXProductSegments");
					}

					int countItems = ds.Tables["OBRODEXProductSegments"].Rows.Count;
					Logger.WriteToFile("SetProductSegments", "Segments selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing product segments", "Recieving response from the web service", ds);
						using (DataSet responseDs = _obrodexWebService.SetProductSegments(ds))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetProductSegments", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing product segments", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												// The placeholder order here differs from most
												// deletes: {0} is the prefix and {3}/{4} are the
												// delimiters.
												const string deleteCmd = "DELETE FROM {3}{0}OBRODEXProductSegments{4} WHERE ProductNumber = {5}'{1}' AND ProductSegmentNumber = {5}'{2}'";
												// The reply's ID holds the product number and its
												// SegmentNumber column holds the segment, while the
												// queue table names that column
												// ProductSegmentNumber.
												sql_statement = string.Format(deleteCmd, tablePrefix, ValString(row["ID"].ToString()), ValString(row["SegmentNumber"].ToString()), delimiterIdentifierStart, delimiterIdentifierEnd, sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetProductSegments", "Failed to delete product segment: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile("SetProductSegments", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetProductSegments", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing product segments", "Transfer complete");
		}


		/// <summary>
		/// Same cycle for category-to-segment rows; it runs only when updateProductGroupSegment is
		/// true.
		/// </summary>
		private void SetProductCatSegments()
		{
			try
			{
				SetStatus("Processing product group segments", "Reading items from the database");
				// Selects the category number and the segment number; the reply returns them as ID
				// and SegmentNumber.
				const string sql = @"SELECT {0} {1} JobAction, ProductCategoryNumber, SegmentNumber FROM {2}{3}OBRODEXProductGroupSegments{4}";
				string sql_statement = string.Format(sql, selectIdentifier, maxItemsPerJob, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);

				using (DataSet ds = new DataSet())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						da.Fill(ds, "OBRODEXProductGroupSegments");
					}

					int countItems = ds.Tables["OBRODEXProductGroupSegments"].Rows.Count;
					Logger.WriteToFile("SetProductCatSegments", "Segments selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing product group segments", "Recieving response from the web service", ds);
						using (DataSet responseDs = _obrodexWebService.SetProductCatSegments(ds))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetProductCatSegments", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing product group segments", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												const string deleteCmd = "DELETE FROM {3}{0}OBRODEXProductGroupSegments{4} WHERE ProductCategoryNumber = {5}'{1}' And SegmentNumber = {5}'{2}'";
												// For category C5 and segment S2 on SQL Server, the
												// clause reads ProductCategoryNumber = N'C5' And
												// SegmentNumber = N'S2'.
												sql_statement = string.Format(deleteCmd, tablePrefix, ValString(row["ID"].ToString()), ValString(row["SegmentNumber"].ToString()), delimiterIdentifierStart, delimiterIdentifierEnd, sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile
													("SetProductCatSegments",
													 "Failed to delete product category segment: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile
									("SetProductCatSegments",
									 string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetProductCatSegments", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing product group segments", "Transfer complete");
		}

		/// <summary>
		/// Method to syncroinze product to group to relation tabel
		/// </summary>
		private void SetProductGroupRelation()
		{
			// Same cycle for product-to-category relation rows.
			try
			{
				SetStatus("Processing product group relations", "Reading items from the database");
				const string sql = @"SELECT {0} {1} JobAction, ProductNumber, CategoryNumber FROM {2}{3}OBRODEXProductGroupRelation{4}";
				string sql_statement = string.Format(sql, selectIdentifier, maxItemsPerJob, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);

				using (DataSet ds = new DataSet())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						da.Fill(ds, "OBRODEXProductGroupRelation");
					}

					int countItems = ds.Tables["OBRODEXProductGroupRelation"].Rows.Count;
					Logger.WriteToFile("SetProductGroupRelation", "Relations selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing product group relations", "Recieving response from the web service", ds);
						using (DataSet responseDs = _obrodexWebService.SetProductGroupRelation(ds))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetProductGroupRelation", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing product group relations", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												// Matches one relation by product and category, so
												// other categories of the same product stay queued.
												const string deleteCmd = "DELETE FROM {0}{1}OBRODEXProductGroupRelation{2} WHERE ProductNumber = {5}'{3}' AND CategoryNumber = {5}'{4}'";
												// The category number comes back in the
												// ProdRelCatNumber column, not CategoryNumber.
												sql_statement = string.Format(deleteCmd, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd, ValString(row["ID"].ToString()), ValString(row["ProdRelCatNumber"].ToString()), sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetProductGroupRelation", "Failed to delete product group relation: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile("SetProductGroupRelation", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetProductGroupRelation", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing product group relations", "Transfer complete");
		}
		/// <summary>
		/// Method to syncroinze customer group tabel
		/// </summary>
		private void SetCustomerGroup()
		{
			// Same cycle for customer groups, which are stored per language.
			try
			{
				SetStatus("Processing customer groups", "Reading items from the database");
				StringBuilder tmpQuery = new StringBuilder();
				tmpQuery.AppendFormat("SELECT {0} {1} JobAction, GroupNumber", selectIdentifier, maxItemsPerJob);

				if (updateCustomerGroup_GroupName)
				{
					tmpQuery.Append(", GroupName");
				}
				if (updateCustomerGroup_IsDefault)
				{
					tmpQuery.Append(", IsDefault");
				}

				tmpQuery.AppendFormat(", LanguageID FROM {0}{1}OBRODEXCustomerGroup{2}", delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);

				string sql_statement = tmpQuery.ToString();

				using (DataSet ds = new DataSet())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						da.Fill(ds, "OBRODEXCustomerGroup");
					}

					int countItems = ds.Tables["OBRODEXCustomerGroup"].Rows.Count;
					Logger.WriteToFile("SetCustomerGroup", "Customer groups selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing customer groups", "Recieving response from the web service", ds);
						using (DataSet responseDs = _obrodexWebService.SetCustomergroup(ds))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetCustomerGroup", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing customer groups", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												const string deleteCmd = "DELETE FROM {3}{0}OBRODEXCustomerGroup{4} WHERE GroupNumber = {5}'{1}' And LanguageID = {2}";
												// Unlike most deletes, the key comes from the
												// reply's GroupNumber column, not from ID. For group
												// G1 in language 2, the clause reads GroupNumber =
												// N'G1' And LanguageID = 2.
												sql_statement = string.Format(deleteCmd, tablePrefix, ValString(row["GroupNumber"].ToString()), ValNumber(row["LanguageID"]), delimiterIdentifierStart, delimiterIdentifierEnd, sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetCustomerGroup", "Failed to delete customer group: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile("SetCustomerGroup", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetCustomerGroup", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing customer groups", "Transfer complete");
		}
		/// <summary>
		/// Method to syncroinze product variant group tabel
		/// </summary>
		private void SetProductVariantGroup()
		{
			// Same cycle for variant groups, keyed by group name and language.
			try
			{
				SetStatus("Processing product variant groups", "Reading items from the database");
				StringBuilder tmpQuery = new StringBuilder();
				// JobAction is listed twice in this select.
				tmpQuery.AppendFormat("SELECT {0} {1} JobAction, JobAction, GroupName", selectIdentifier, maxItemsPerJob);
				if (updateVariantGroup_FreeTextVariant)
				{
					tmpQuery.Append(", FreeTextVariant");
				}
				if (updateVariantGroup_SortOrder)
				{
					tmpQuery.Append(", SortOrder");
				}
				if (updateVariantGroup_SelectText)
				{
					tmpQuery.Append(", SelectText");
				}
				if (updateVariantGroup_FreetextDefaultValue)
				{
					tmpQuery.Append(", FreetextDefaultValue");
				}
				if (updateVariantGroup_FreetextMinValue)
				{
					tmpQuery.Append(", FreetextMinValue");
				}
				if (updateVariantGroup_FreetextMaxValue)
				{
					tmpQuery.Append(", FreetextMaxValue");
				}
				if (updateVariantGroup_FreetextRegExValPattern)
				{
					tmpQuery.Append(", FreetextRegExValPattern");
				}
				if (updateVariantGroup_FreetextValFailedText)
				{
					tmpQuery.Append(", FreetextValFailedText");
				}
				if (updateVariantGroup_FreetextReadOnly)
				{
					tmpQuery.Append(", FreetextReadOnly");
				}
				if (updateVariantGroup_IsProductConfigurator)
				{
					tmpQuery.Append(", IsProductConfigurator");
				}
				// LanguageID closes the column list whatever the switches say, since the delete
				// needs it.
				tmpQuery.AppendFormat(", LanguageID FROM {0}{1}OBRODEXProductVariantGroup{2}", delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);
				string sql_statement = tmpQuery.ToString();

				using (DataSet ds = new DataSet())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						da.Fill(ds, "OBRODEXProductVariantGroup");
					}

					int countItems = ds.Tables["OBRODEXProductVariantGroup"].Rows.Count;
					Logger.WriteToFile("SetProductVariantGroup", "Variant groups selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing product variant groups", "Recieving response from the web service", ds);
						using (DataSet responseDs = _obrodexWebService.SetProductVariantGroup(ds))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetProductVariantGroup", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing product variant groups", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												const string deleteCmd = "DELETE FROM {3}{0}OBRODEXProductVariantGroup{4} WHERE GroupName = {5}'{1}' AND LanguageID = {2}";
												// For group Size in language 1, the clause reads
												// GroupName = N'Size' AND LanguageID = 1.
												sql_statement = string.Format(deleteCmd, tablePrefix, ValString(row["GroupName"].ToString()), ValNumber(row["LanguageID"]), delimiterIdentifierStart, delimiterIdentifierEnd, sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetProductVariantGroup", "Failed to delete variant group: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile("SetProductVariantGroup", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetProductVariantGroup", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing product variant groups", "Transfer complete");
		}
		/// <summary>
		/// Method to syncroinze variant relation tabel
		/// </summary>
		private void SetVariantRelation()
		{
			// Same cycle for variant relation rows, which have no column switches.
			try
			{
				SetStatus("Processing variant relations", "Reading items from the database");
				// The placeholders are numbered differently from the other selects: {4} is the
				// row-limit keyword, {0} the batch size, {1} the prefix, and {2} and {3} the
				// delimiters.
				const string sql = @"SELECT {4} {0} JobAction, GroupName, VariantName, 
                        LanguageID, ProductNumber, SimpleVariant   
                        FROM {2}{1}OBRODEXVariantRelation{3}";
				string sql_statement = string.Format(sql, maxItemsPerJob, tablePrefix, delimiterIdentifierStart, delimiterIdentifierEnd, selectIdentifier);

				using (DataSet ds = new DataSet())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						da.Fill(ds, "OBRODEXVariantRelation");
					}

					int countItems = ds.Tables["OBRODEXVariantRelation"].Rows.Count;
					Logger.WriteToFile("SetVariantRelation", "Variant relations selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing variant relations", "Recieving response from web service", ds);
						using (DataSet responseDs = _obrodexWebService.SetVariantRelation(ds))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetVariantRelation", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing variant relations", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												const string deleteCmd = "DELETE FROM {5}{0}OBRODEXVariantRelation{6} WHERE GroupName = {7}'{1}' AND LanguageID = {2} AND VariantName = {7}'{3}' AND ProductNumber = {7}'{4}'";
												// The reply must return all four key parts, and a
												// row is removed only when group, language, variant
												// and product all match. A missing LanguageID in the
												// reply makes ValNumber throw, and the row stays
												// queued.
												sql_statement = string.Format(deleteCmd, tablePrefix, ValString(row["GroupName"].ToString()), ValNumber(row["LanguageID"]), ValString(row["VariantName"].ToString()), ValString(row["ProductNumber"].ToString()), delimiterIdentifierStart, delimiterIdentifierEnd, sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetVariantRelation", "Failed to delete variant relation: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile("SetVariantRelation", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetVariantRelation", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing variant relations", "Transfer complete");
		}
		/// <summary>
		/// Method to syncroinze product variant tabel
		/// </summary>
		private void SetProductVariant()
		{
			// Same cycle for product variants, keyed by group, variant name and language.
			try
			{
				SetStatus("Processing product variants", "Reading items from the database");
				// Uses the same placeholder numbering as SetVariantRelation.
				const string sql = @"SELECT {4} {0} JobAction, GroupName, VariantName, 
                    LanguageID, SortOrder, ConfiguratorProductNumber    
                    FROM {2}{1}OBRODEXProductVariant{3}";
				string sql_statement = string.Format(sql, maxItemsPerJob, tablePrefix, delimiterIdentifierStart, delimiterIdentifierEnd, selectIdentifier);

				using (DataSet ds = new DataSet())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						da.Fill(ds, "OBRODEXProductVariant");
					}

					int countItems = ds.Tables["OBRODEXProductVariant"].Rows.Count;
					Logger.WriteToFile("SetProductVariant", "Variants selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing product variants", "Recieving response from the web service", ds);
						using (DataSet responseDs = _obrodexWebService.SetProductVariant(ds))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetProductVariant", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing product variants", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												const string deleteCmd = "DELETE FROM {4}{0}OBRODEXProductVariant{5} WHERE GroupName = {6}'{1}' AND LanguageID = {2} AND VariantName = {6}'{3}'";
												// For group Size, variant XL and language 1, the
												// clause reads GroupName = N'Size' AND LanguageID =
												// 1 AND VariantName = N'XL'.
												sql_statement = string.Format(deleteCmd, tablePrefix, ValString(row["GroupName"].ToString()), ValNumber(row["LanguageID"]), ValString(row["VariantName"].ToString()), delimiterIdentifierStart, delimiterIdentifierEnd, sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetProductVariant", "Failed to delete product variant: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile("SetProductVariant", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetProductVariant", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing product variants", "Transfer complete");
		}
		/// <summary>
		/// Method to syncroinze productrelated tabel
		/// </summary>
		private void SetProductRelated()
		{
			// Same cycle for related-product pairs.
			try
			{
				SetStatus("Processing related product", "Reading items from the database");
				const string sql = @"SELECT {4} {0} JobAction, ProductNumber, RelatedProductNumber, SortOrder 
                    FROM {2}{1}OBRODEXProductRelated{3}";
				string sql_statement = string.Format(sql, maxItemsPerJob, tablePrefix, delimiterIdentifierStart, delimiterIdentifierEnd, selectIdentifier);

				using (DataSet ds = new DataSet())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						da.Fill(ds, "OBRODEXProductRelated");
					}

					int countItems = ds.Tables["OBRODEXProductRelated"].Rows.Count;
					Logger.WriteToFile("SetProductRelated", "Related products selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing related product", "Recieving response from the web service", ds);
						using (DataSet responseDs = _obrodexWebService.SetProductRelated(ds))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetProductRelated", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing related product", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												// A pair is removed only when both numbers match, so
												// other relations of the same product stay queued.
												// The first number comes from the reply's
												// ProductNumber column rather than ID, and the
												// second from its ProductRelNumber column.
												const string deleteCmd = "DELETE FROM {3}{0}OBRODEXProductRelated{4} WHERE ProductNumber = {5}'{1}' AND RelatedProductNumber = {5}'{2}'";
												// The related product number comes back in the
												// ProdRelNumber column.
												sql_statement = string.Format(deleteCmd, tablePrefix, ValString(row["ProductNumber"].ToString()), ValString(row["ProductRelNumber"].ToString()), delimiterIdentifierStart, delimiterIdentifierEnd, sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetProductRelated", "Failed to delete related product: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile("SetProductRelated", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetProductRelated", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			// The final status for this step reads Set Product Related and Finished in the status
			// file.
			SetStatus("Set Product Related", "Finished");
		}
		/// <summary>
		/// Method to syncroinze product variant group relation tabel
		/// </summary>
		private void SetProductVariantGroupRelation()
		{
			// Same cycle for rows that link a product to a variant group in one language.
			try
			{
				SetStatus("Processing variant group relations", "Reading items from the database");
				const string sql = @"SELECT {4} {0} JobAction, GroupName, LanguageID, ProductNumber FROM {2}{1}OBRODEXProductVariantGroupRelation{3}";
				string sql_statement = string.Format(sql, maxItemsPerJob, tablePrefix, delimiterIdentifierStart, delimiterIdentifierEnd, selectIdentifier);
				
				using (DataSet ds = new DataSet())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						da.Fill(ds, "OBRODEXProductVariantGroupRelation");
					}

					int countItems = ds.Tables["OBRODEXProductVariantGroupRelation"].Rows.Count;
					Logger.WriteToFile("SetProductVariantGroupRelation", "Variant group relations selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing variant group relations", "Recieving response from the web service", ds);
						using (DataSet responseDs = _obrodexWebService.SetProductVariantGroupRelation(ds))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetProductVariantGroupRelation", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing variant group relations", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												// For group Color, language 1 and product P1, the
												// clause reads GroupName = N'Color' AND LanguageID =
												// 1 AND ProductNumber = N'P1'.
												const string deleteCmd = "DELETE FROM {4}{0}OBRODEXProductVariantGroupRelation{5} WHERE GroupName = {6}'{1}' AND LanguageID = {2} AND ProductNumber = {6}'{3}'";
												sql_statement = string.Format(deleteCmd, tablePrefix, ValString(row["GroupName"].ToString()), ValNumber(row["LanguageID"]), ValString(row["ProductNumber"].ToString()), delimiterIdentifierStart, delimiterIdentifierEnd, sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetProductVariantGroupRelation", "Failed to delete variant group relation: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile("SetProductVariantGroupRelation", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetProductVariantGroupRelation", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing variant group relations", "Transfer complete");
		}
		/// <summary>
		/// Method to syncroinze orders tabel
		/// </summary>
		private void SetOrders()
		{
			// Sends order state changes queued in the ERP to the service. Unlike the other Set
			// methods, it writes its first status before the try, and the reply's ID is the
			// numeric OrderID.
			SetStatus("Processing orders", "Reading items from the database");
			try
			{
				// Order updates carry only the order ID and the new state for the shop.
				const string sql = @"SELECT {0} {1} OrderID, OrderStateID FROM {2}{3}OBRODEXOrderUpdate{4}";
				// With the defaults this reads SELECT TOP 250 OrderID, OrderStateID from the
				// prefixed order update table.
				string sql_statement = string.Format(sql, selectIdentifier, maxItemsPerJob, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);

				using (DataSet ds = new DataSet())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						da.Fill(ds, "OBRODEXOrderUpdate");
					}

					int countItems = ds.Tables["OBRODEXOrderUpdate"].Rows.Count;
					Logger.WriteToFile("SetOrders", "Orders selected, count: " + countItems);
					if (countItems > 0)
					{
						SetStatus("Processing orders", "Recieving response from the web service", ds);
						// The batch goes through UpdateOrderData, and the reply is read from its
						// Result table with ACTION and ID, as for the other calls.
						using (DataSet responseDs = _obrodexWebService.UpdateOrderData(ds))
						{
							DataRowCollection rows = responseDs.Tables["Result"].Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetOrders", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing orders", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow row in rows)
									{
										bool deleteRow;
										switch (row["ACTION"].ToString())
										{
											case "INSERT":
											case "UPDATED":
											case "DELETED":
												deleteRow = true;
												++succeeded;
												--failed;
												break;
											default:
												deleteRow = autoDeleteNotUpdatedRows;
												break;
										}
										if (deleteRow)
										{
											try
											{
												const string deleteCmd = "DELETE FROM {0}{1}OBRODEXOrderUpdate{2} WHERE OrderID = {3}";
												// OrderID is written unquoted, for example WHERE
												// OrderID = 1042, so every queued update for that
												// order goes at once, and ValNumber rejects a reply
												// ID that is not numeric.
												sql_statement = string.Format(deleteCmd, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd, ValNumber(row["ID"]));
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetOrders", "Failed to delete order: " + ex.Message);
											}
										}
									}
								}
								Logger.WriteToFile("SetOrders", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetOrders", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing orders", "Transfer complete");
		}

		/// <summary>
		/// Same cycle for product media, but using the typed ProductMediaRequest and
		/// ProductMediaResponse datasets instead of a plain DataSet.
		/// </summary>
		private void SetProductMedia()
		{
			try
			{
				SetStatus("Processing product media", "Reading item from the database");
				StringBuilder sql = new StringBuilder();
				// The batch size is formatted with the invariant culture. This makes no difference
				// for an integer without group separators.
				sql.AppendFormat("SELECT {0} {1} JobAction, Url, ProductNumber, SortOrder, LanguageId", selectIdentifier, maxItemsPerJob.ToString(CultureInfo.InvariantCulture));
				if (updateProductMedia_ThumbUrl)
				{
					sql.Append(", ThumbUrl");
				}
				if (updateProductMedia_Link)
				{
					sql.Append(", Link");
				}
				if (updateProductMedia_AltText)
				{
					sql.Append(", AltText");
				}
				sql.AppendFormat(" FROM {0}{1}OBRODEXProductMedia{2}", delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);
				string sql_statement = sql.ToString();

				// Filling a table named ProductMedia puts the rows into the request's typed table,
				// whose columns are matched to the SELECT by name.
				using (ProductMediaRequest mediaRequest = new ProductMediaRequest())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						da.Fill(mediaRequest, "ProductMedia");
					}

					int countItems = mediaRequest.ProductMedia.Rows.Count;
					Logger.WriteToFile("SetProductMedia", "Product media selected, count: " + countItems);

					if (countItems > 0)
					{
						SetStatus("Processing product media", "Recieving response from the web service", mediaRequest);
						// The reply is typed, and its ActionResult table takes the place of the
						// Result table the untyped calls read.
						using (ProductMediaResponse responseDs = _obrodexWebService.SetProductMedia(mediaRequest))
						{
							DataRowCollection rows = responseDs.ActionResult.Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetProductMedia", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing product media", "Deleting items from the database", responseDs);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow baseRow in rows)
									{
										// Each row is cast to the typed row class, so Success,
										// Url, ProductNumber, LanguageId and Message can be read
										// as properties.
										ProductMediaResponse.ActionResultRow row = (ProductMediaResponse.ActionResultRow)baseRow;
										// Media and fee results use a typed Success flag instead
										// of an ACTION string. Failed rows are never auto-deleted
										// here; they are only logged.
										if (row.Success)
										{
											++succeeded;
											--failed;
											try
											{
												const string deleteCmd = "DELETE FROM {0}{1}OBRODEXProductMedia{2} WHERE Url = {6}'{3}' AND ProductNumber = {6}'{4}' AND LanguageId = {5}";
												// For Url img/a.jpg, product P1 and language 1, the
												// clause reads Url = N'img/a.jpg' AND ProductNumber
												// = N'P1' AND LanguageId = 1, so the same URL on
												// another product or language stays queued.
												sql_statement = string.Format(deleteCmd, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd, ValString(row.Url), ValString(row.ProductNumber), ValNumber(row.LanguageId), sqlServerUnicodePrefix);
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetProductMedia", "Failed to delete product media: " + ex.Message);
											}
										}
										else
										{
											// A failed item stays in the queue and is sent again
											// on the next exchange; the service's message goes to
											// the file log.
											Logger.WriteToFile("SetProductMedia", string.Format("Operation failed for product media: url: {0}, product number: {1}, language id: {2}. Error message: {3}", row.Url, row.ProductNumber, row.LanguageId, row.Message));
										}
									}
								}
								Logger.WriteToFile("SetProductMedia", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetProductMedia", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing product media", "Transfer complete");
		}

		/// <summary>
		/// Same typed cycle for product fees, keyed by a numeric Id and LanguageId.
		/// </summary>
		private void SetProductFee()
		{
			try
			{
				SetStatus("Processing product fees", "Reading items from the database");
				StringBuilder tmpQuery = new StringBuilder();
				// Id and LanguageId are always read, and both are later written unquoted into the
				// delete.
				tmpQuery.AppendFormat("SELECT {0} {1} JobAction, Id, LanguageId", selectIdentifier, maxItemsPerJob.ToString(CultureInfo.InvariantCulture));

				if (updateProductFee_B2BGroupId)
				{
					tmpQuery.Append(", B2BGroupId");
				}

				if (updateProductFee_FeeName)
				{
					tmpQuery.Append(", FeeName");
				}

				if (updateProductFee_FeeNumber)
				{
					tmpQuery.Append(", FeeNumber");
				}

				if (updateProductFee_Amount)
				{
					tmpQuery.Append(", Amount");
				}

				if (updateProductFee_IsPercent)
				{
					tmpQuery.Append(", IsPercent");
				}

				if (updateProductFee_AddVat)
				{
					tmpQuery.Append(", AddVat");
				}

				if (updateProductFee_RelatedCountryId)
				{
					tmpQuery.Append(", RelatedCountryId");
				}

				if (updateProductFee_RelatedProductNumber)
				{
					tmpQuery.Append(", RelatedProductNumber");
				}

				tmpQuery.AppendFormat(" FROM {0}{1}OBRODEXProductFee{2}", delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);

				string sql_statement = tmpQuery.ToString();

				using (ProductFeeRequest feeRequest = new ProductFeeRequest())
				{
					using (OdbcDataAdapter da = new OdbcDataAdapter(sql_statement, m_dbConn))
					{
						da.Fill(feeRequest, "ProductFee");
					}

					int countItems = feeRequest.ProductFee.Rows.Count;
					Logger.WriteToFile("SetProductFee", "Product fees selected, count: " + countItems);

					if (countItems > 0)
					{
						SetStatus("Processing product fees", "Recieving response from the web service", feeRequest);
						using (ProductFeeResponse response = _obrodexWebService.SetProductFee(feeRequest))
						{
							DataRowCollection rows = response.ActionResult.Rows;
							countItems = rows.Count;
							Logger.WriteToFile("SetProductFee", "Recieved response for web service, count: " + countItems);
							if (countItems > 0)
							{
								SetStatus("Processing product fees", "Deleting items from the database", response);
								int succeeded = 0;
								int failed = countItems;
								using (OdbcCommand delete_command = new OdbcCommand())
								{
									delete_command.Connection = m_dbConn;
									foreach (DataRow baseRow in rows)
									{
										ProductFeeResponse.ActionResultRow row = (ProductFeeResponse.ActionResultRow)baseRow;
										if (row.Success)
										{
											++succeeded;
											--failed;
											try
											{
												const string deleteCmd = "DELETE FROM {0}{1}OBRODEXProductFee{2} WHERE Id = {3} AND LanguageId = {4}";
												// For Id 12 in language 1, the clause reads Id = 12
												// AND LanguageId = 1; a non-numeric value in either
												// makes ValNumber throw, and the fee stays queued.
												sql_statement = string.Format(deleteCmd, delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd, ValNumber(row.Id), ValNumber(row.LanguageId));
												delete_command.CommandText = sql_statement;
												delete_command.ExecuteNonQuery();
											}
											catch (Exception ex)
											{
												Logger.WriteToFile("SetProductFee", "Failed to delete product fee: " + ex.Message);
											}
										}
										else
										{
											Logger.WriteToFile("SetProductFee", string.Format("Operation failed for product fee: id: {0}, language id: {1}. Error message: {2}", row.Id, row.LanguageId, row.Message));
										}
									}
								}
								Logger.WriteToFile("SetProductFee", string.Format("Web service action result, succeeded: {0}, failed: {1}", succeeded, failed));
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("SetProductFee", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing product fees", "Transfer complete");
		}

		/// <summary>
		/// Method to get orders and order lines from the webservice and inserting them into the database
		/// Using normal inserts (slowest method)
		/// </summary>
		private void GetOrders()
		{
			// Downloads new orders with their lines and writes them through the ODBC connection,
			// one transaction per order, then tells the service which orders were stored.
			try
			{
				SetStatus("Processing orders", "Recieving response from the web service");
				// The reply is disposed when the method ends. Only its order table is used, and
				// the order lines are reached through each order row's OrderLine relation.
				using (DataSet ds = _obrodexWebService.GetOrders())
				{
					// A reply with no tables, or one without the order table, is skipped, and
					// nothing is reported to the service.
					if (ds.Tables.Count > 0)
					{
						DataTable orderTable = ds.Tables["OBRODEXOrder"];
						if (orderTable != null)
						{
							// A local set, separate from the field, so this path starts from an
							// empty list on every run.
							DataSet dsRecivedOrders = new DataSet();
							dsRecivedOrders.Tables.Add("Orders");
							dsRecivedOrders.Tables["Orders"].Columns.Add("OrderID");
							DataRowCollection rows = orderTable.Rows;
							int countItems = rows.Count;
							int succeeded = 0;
							int failed = countItems;

							SetStatus("Processing orders", "Writing items to the database", ds);
							Logger.WriteToFile("GetOrders", "Recieved response from web service, count: " + rows.Count);
							// One command is reused for every order head; its text and transaction
							// are replaced on each pass.
							using (OdbcCommand cmdOrderHead = m_dbConn.CreateCommand())
							{
								foreach (DataRow dr in rows)
								{
									// An empty DTOCountryID is stored as 0. A non-numeric value
									// throws and ends the whole batch.
									int countryId = 0;
									if (dr["DTOCountryID"].ToString().Length > 0)
									{
										// For example "45" gives 45 and an empty value gives 0;
										// the number is then formatted again with the invariant
										// culture before it reaches ValInt.
										countryId = Convert.ToInt32(dr["DTOCountryID"].ToString());
									}

									string payMethodFee = "False";
									// A bool column's ToString gives True or False, so a true
									// value sets the flag; any other text, such as 1, leaves
									// False.
									if (dr["PayMethodFeeADDVAT"].ToString().ToLower() == "true")
									{
										payMethodFee = "True";
									}

									string shippingFee = "False";
									if (dr["ShippingFeeADDVAT"].ToString().ToLower() == "true")
									{
										shippingFee = "True";
									}

									string bonusAddedToCustomer = "False";
									if (dr["BonusAddedToCustomer"].ToString().ToLower() == "true")
									{
										bonusAddedToCustomer = "True";
									}

									// Some ERP databases need 1/0 for boolean columns instead of
									// True/False.
									if (booleanAsInteger)
									{
										payMethodFee = (payMethodFee == "True" ? "1" : "0");
										shippingFee = (shippingFee == "True" ? "1" : "0");
										bonusAddedToCustomer = (bonusAddedToCustomer == "True" ? "1" : "0");
									}

									//Insert order head
									string orderhead_sql_statement = @"{0}, {60}'{1}', '{2}', {3}, {4}, {5}, {60}'{6}', {60}'{7}', {60}'{8}', {60}'{9}', {10}, {11}, {60}'{12}', {13}, {14}, {60}'{15}', {60}'{16}', {60}'{17}',
							{60}'{18}', {60}'{19}', {20}, {60}'{21}', {60}'{22}', {60}'{23}', {60}'{24}', {60}'{25}', {60}'{26}', {60}'{27}', {60}'{28}', {60}'{29}', {60}'{30}', {60}'{31}', {60}'{32}', {60}'{33}', {60}'{34}', {60}'{35}', {60}'{36}',
							{60}'{37}', {60}'{38}', {39}, {60}'{40}', {60}'{41}', {60}'{42}', {43}, {44}, {45}, {46}, {60}'{47}', {60}'{48}', {60}'{49}', {50}, {51}, {52}, {53}, {54}, {55}, {56},
                            {57}, {60}'{58}', {60}'{59}'";
									// Fills the 61 placeholders of the value list, where {60} is
									// the Unicode prefix put before each quoted text value.
									// Placeholder {3} takes a ready-made fragment holding the pay
									// method, its fee, the shipping method and its fee, so four
									// columns come from one argument. The three flags in {13},
									// {14} and {46} go in unquoted. Casting a null OrderDate
									// throws outside the per-order try, which ends the loop with
									// nothing reported back.
									orderhead_sql_statement = string.Format(
										orderhead_sql_statement,
										ValNumber(dr["OrderID"]),
										ValString(dr["ReferenceNumber"].ToString()),
										ValDate((DateTime)dr["OrderDate"]),
										string.Concat("'", ValString(dr["PayMethod"].ToString()), "',", ValMoney(dr["PayMethodFee"].ToString()), ",'", ValString(dr["ShippingMethod"].ToString()), "',", ValMoney(dr["ShippingFee"].ToString())),
										ValMoney(dr["TotalWeight"].ToString()),
										ValMoney(dr["TotalPrice"].ToString()),
										ValString(dr["CurrencyID"].ToString()),
										ValString(dr["CustomerComments"].ToString()),
										ValString(dr["TransactionNumber"].ToString()),
										ValString(dr["IpAddress"].ToString()),
										ValMoney(dr["SalesDiscount"].ToString()),
										ValNumber(dr["LanguageID"]),
										ValString(dr["VAT"].ToString()),
										payMethodFee,
										shippingFee,
										ValString(dr["CUSName"].ToString()),
										ValString(dr["CUSCompany"].ToString()),
										ValString(dr["CUSAddress"].ToString()),
										ValString(dr["CUSZipCode"].ToString()),
										ValString(dr["CUSCity"].ToString()),
										ValInt(dr["CUSCountryID"].ToString()),
										ValString(dr["CUSPhone"].ToString()),
										ValString(dr["CUSFax"].ToString()),
										ValString(dr["CUSEmail"].ToString()),
										ValString(dr["CUSVATRegnum"].ToString()),
										ValString(dr["CUSReservedField1"].ToString()),
										ValString(dr["CUSReservedField2"].ToString()),
										ValString(dr["CUSReservedField3"].ToString()),
										ValString(dr["CUSReservedField4"].ToString()),
										ValString(dr["CUSReservedField5"].ToString()),
										ValString(dr["CUSB2BGroupNumber"].ToString()),
										ValString(dr["CUSB2BPassword"].ToString()),
										ValString(dr["CUSB2BUserName"].ToString()),
										ValString(dr["CUSEAN"].ToString()),
										ValString(dr["DTOCompany"].ToString()),
										ValString(dr["DTOName"].ToString()),
										ValString(dr["DTOAddress"].ToString()),
										ValString(dr["DTOZipCode"].ToString()),
										ValString(dr["DTOCity"].ToString()),
										ValInt(countryId.ToString(CultureInfo.InvariantCulture)),
										ValString(dr["DTOPhone"].ToString()),
										ValString(dr["DTOFax"].ToString()),
										ValString(dr["DTOEmail"].ToString()),
										ValMoney(dr["BonusPercent"].ToString()),
										ValMoney(dr["BonusFactor"].ToString()),
										ValMoney(dr["BonusDiscount"].ToString()),
										bonusAddedToCustomer,
										ValString(dr["CUSAddress2"].ToString()),
										ValString(dr["DTOAddress2"].ToString()),
										ValString(dr["CUSNumber"].ToString()),
										ValInt(dr["OrderStateID"].ToString()),
										ValInt(dr["InvoiceNumber"].ToString()),
										ValDate(dr["InvoiceDate"]),
										ValInt(dr["InvoiceState"].ToString()),
										ValBit(dr["InvoicePaid"]),
										ValDate(dr["InvoiceDueDate"]),
										ValInt(dr["CreditNoteNumber"].ToString()),
										ValMoney(dr["GiftCertificateRedeemAmount"].ToString()),
										ValString(dr["GiftCertificateCardNumber"].ToString()),
										ValString(dr["CUSState"].ToString()),
										sqlServerUnicodePrefix);
									const string orderHeadInsert = @"INSERT INTO {0}{1}OBRODEXOrderHead{2} ({3}) VALUES ({4})";
									// The column list must stay in the same order as the
									// placeholders above; the \r\n\t sequences only add whitespace
									// inside the statement.
									const string orderHeadColumns = "OrderID, ReferenceNumber, OrderDate, PayMethod, PayMethodFee, ShippingMethod,\r\n\t\t\t\t\t\t\t\tShippingFee, TotalWeight, TotalPrice, CurrencyID, CustomerComments,\r\n\t\t\t\t\t\t\t\tTransactionNumber, IpAddress, SalesDiscount, LanguageID, VAT,\r\n\t\t\t\t\t\t\t\tPayMethodFeeADDVAT, ShippingFeeADDVAT, CUSName, CUSCompany, CUSAddress,\r\n\t\t\t\t\t\t\t\tCUSZipCode, CUSCity, CUSCountryID, CUSPhone, CUSFax, CUSEmail, CUSVATRegnum,\r\n\t\t\t\t\t\t\t\tCUSReservedField1, CUSReservedField2, CUSReservedField3, CUSReservedField4,\r\n\t\t\t\t\t\t\t\tCUSReservedField5, CUSB2BGroupNumber, CUSB2BPassword, CUSB2BUserName, CUSEAN,\r\n\t\t\t\t\t\t\t\tDTOCompany, DTOName, DTOAddress, DTOZipCode, DTOCity, DTOCountryID, DTOPhone,\r\n\t\t\t\t\t\t\t\tDTOFax, DTOEmail, BonusPercent, BonusFactor, BonusDiscount, BonusAddedToCustomer, CUSAddress2, DTOAddress2,\r\n\t\t\t\t\t\t\t\tCUSNumber, OrderStateID, InvoiceNumber, InvoiceDate, InvoiceState, InvoicePaid, InvoiceDueDate, CreditNoteNumber,\r\n                                GiftCertificateRedeemAmount, GiftCertificateCardNumber, CUSState";
									cmdOrderHead.CommandText = string.Format(orderHeadInsert
																			, delimiterIdentifierStart
																			, tablePrefix
																			, delimiterIdentifierEnd
																			, orderHeadColumns
																			, orderhead_sql_statement
												);
									// Starts as failed, so only a successful head insert clears
									// it.
									bool orderFailed = true;
									// Head and lines are written in one transaction, so a failed
									// order leaves nothing behind and is written whole next run.
									OdbcTransaction ta = m_dbConn.BeginTransaction();
									// An ODBC command must carry the pending transaction of its
									// connection, so the head command is tied to this order's
									// transaction before it runs.
									cmdOrderHead.Transaction = ta;
									try
									{
										cmdOrderHead.ExecuteNonQuery();
										orderFailed = false;
									}
									catch (Exception e)
									{
										string message = string.Format("Failed to insert an order: {0} Order id: {1}", e, dr["OrderID"]);
										Logger.WriteToFile("GetOrders", message);
										Logger.WriteToEventLog(message, true);
									}
									// Order lines are inserted only if the head insert succeeded.
									// A failed line marks the order as failed, and the rollback
									// below takes the head and the lines written back out.
									if (!orderFailed)
									{
										//Insert order line
										DataRow[] childrows = dr.GetChildRows("OrderLine");

										// The line count goes to the status file through the int
										// overload.
										SetStatus("Processing orders", "Writing order lines to the database", childrows.Length);
										using (OdbcCommand cmdOrderLine = m_dbConn.CreateCommand())
										{
											// The line command joins the same transaction as its
											// head.
											cmdOrderLine.Transaction = ta;
											foreach (DataRow childRow in childrows)
											{
												// Builds the same statement as BuildOrderLineSQL.
												// For example, an Amount of 2 and a UnitPrice of
												// 49,95 with decimal delimiter "." give the values 2
												// and 49.95.
												cmdOrderLine.CommandText = string.Format(
													@"INSERT INTO {0}{1}OBRODEXOrderLine{2} (OrderID, ProductNumber, ProductName, Variant, Amount, UnitPrice , TotalPrice, VAT, XMLParams) 
													VALUES({3}, {12}'{4}', {12}'{5}', {12}'{6}', {7}, {8}, {9}, {12}'{10}', {12}'{11}')",
													delimiterIdentifierStart,
													tablePrefix,
													delimiterIdentifierEnd,
													ValNumber(childRow["OrderID"]),
													ValString(childRow["ProductNumber"].ToString()),
													ValString(childRow["ProductName"].ToString()),
													ValString(childRow["Variant"].ToString()),
													ValNumber(childRow["Amount"]),
													ValMoney(childRow["UnitPrice"].ToString()),
													ValMoney(childRow["TotalPrice"].ToString()),
													ValString(childRow["VAT"].ToString()),
													ValString(childRow["XMLParams"].ToString()),
													sqlServerUnicodePrefix);
												try
												{
													cmdOrderLine.ExecuteNonQuery();
												}
												catch (Exception e)
												{
													string message = string.Format("Failed to insert an orderline: {0} Sql: {1}", e, cmdOrderLine.CommandText);
													Logger.WriteToFile("GetOrders", message);
													Logger.WriteToEventLog(message, true);
													// A failed line marks the order as failed, but the
													// loop still tries the remaining lines; all of them
													// roll back together below.
													orderFailed = true;
												}
											}
										}
									}
									// Only fully written orders are reported back to the shop as
									// received.
									if (!orderFailed)
									{
										// The commit comes before the ID is recorded, so an order
										// is reported only once it is stored.
										ta.Commit();
										DataRow newRow = dsRecivedOrders.Tables["Orders"].NewRow();
										newRow["OrderID"] = dr["OrderID"];
										dsRecivedOrders.Tables["Orders"].Rows.Add(newRow);
										++succeeded;
										--failed;
									}
									else
									{
										// The rollback removes the head and any lines of this
										// order, and its ID is not added to the report.
										ta.Rollback();
									}
								}
								SetStatus("Processing orders", "Updating the recieved orders", dsRecivedOrders);
								// Reports only the orders that were stored. The others stay
								// unreceived in the shop and are fetched again on the next run.
								_obrodexWebService.SetReceivedOrders(dsRecivedOrders);
								dsRecivedOrders.Clear();
								Logger.WriteToFile("GetOrders", string.Format("Orders inserted into database, succeeded: {0}, failed: {1}", succeeded, failed));
							}
							ds.Clear();
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("GetOrders", err.Message);
				Logger.WriteToEventLog(err.ToString(), true);
			}
			SetStatus("Processing orders", "Transfer complete");
		}

		/// <summary>
		/// Method to get orders and order lines from the webservice and inserting them into the database
		/// Using transactions (faster method)
		/// </summary>
		private void GetOrdersTA()
		{
			// Downloads new orders and stores each through SqlClient on mssqlConnString, with one
			// connection and transaction per order, then reports the stored IDs. The ID list lives
			// in the dsRecivedOrders field, so a failed report is retried on the next call.
			try
			{
				SetStatus("Processing orders", "Recieving response from the web service");
				// Confirmations left over from a run where reporting to the shop failed are sent
				// first, so the shop does not deliver those orders again.
				if (dsRecivedOrders.Tables.Count > 0)
				{
					_obrodexWebService.SetReceivedOrders(dsRecivedOrders);
					dsRecivedOrders = new DataSet();
				}
				// The reply stays undisposed here, and its order table is indexed in the next
				// lines.
				DataSet ds = _obrodexWebService.GetOrders();
				// At this point the field always holds a DataSet without tables, because any
				// earlier one was either empty or was sent and replaced just above.
				dsRecivedOrders.Tables.Add("Orders");
				dsRecivedOrders.Tables["Orders"].Columns.Add("OrderID");
				// An answer without a OBRODEXOrder table throws here, before the Tables.Count check
				// below is reached.
				DataRowCollection rows = ds.Tables["OBRODEXOrder"].Rows;
				int countItems = rows.Count;
				int succeeded = 0;
				int failed = countItems;

				SetStatus("Processing orders", "Writing items to the database", ds);
				Logger.WriteToFile("GetOrdersTA", "Recieved response from web service, count: " + rows.Count);
				if (ds.Tables.Count > 0)
				{
					SetStatus("Processing orders", "Writing items to the database", ds);
					foreach (DataRow dr in rows)
					{
						// A new connection and transaction for each order, so one bad order rolls
						// back only its own head and lines.
						using (SqlConnection cn = new SqlConnection(mssqlConnString))
						{
							// A failure to open throws out of the loop to the outer catch. The
							// remaining orders wait for the next tick, and the IDs stored so far
							// are sent at the start of the next call.
							cn.Open();
							using (SqlTransaction ta = cn.BeginTransaction())
							{
								using (SqlCommand sqlCmd = cn.CreateCommand())
								{
									// Every statement for this order runs on one command inside
									// the order's transaction.
									sqlCmd.Transaction = ta;
									// Collects the line statements for the error log, separated by
									// newlines.
									string sql = "";
									try
									{
										// BuildOrderHeadSQL produces the insert text. An exception
										// while building it, such as a rejected money value, also
										// lands in the catch, and the order is rolled back.
										sqlCmd.CommandText = BuildOrderHeadSQL(dr);
										sqlCmd.ExecuteNonQuery();

										// Lines come from the reply's OrderLine relation; an order
										// with no lines commits only its head.
										DataRow[] childrows = dr.GetChildRows("OrderLine");
										foreach (DataRow childRow in childrows)
										{
											// Keeps the line SQL for the error log. The text is
											// built a second time for the command itself.
											sql += BuildOrderLineSQL(childRow) + "\n\r\n";
											sqlCmd.CommandText = BuildOrderLineSQL(childRow);
											sqlCmd.ExecuteNonQuery();
										}

										// Pay attention: commit() or rollback() closes an open transaction
										// After that a new ta.begin() is needed.
										ta.Commit();
										// Reached only after Commit returned, so each recorded ID
										// has its head and lines stored.
										DataRow newRow = dsRecivedOrders.Tables["Orders"].NewRow();
										newRow["OrderID"] = dr["OrderID"];
										this.dsRecivedOrders.Tables["Orders"].Rows.Add(newRow);
										++succeeded;
										--failed;
									}
									catch (Exception ex)
									{
										// The rollback can itself fail, for example when the
										// connection dropped; only a SqlException from it is
										// caught here.
										try
										{
											ta.Rollback();
										}
										catch (SqlException exf)
										{
											// A null Connection means the transaction was already
											// completed or rolled back on the server. The rollback
											// error is logged only when the connection is still
											// attached.
											if (ta.Connection != null)
											{
												Logger.WriteToEventLog("An exception of type " + exf.GetType() + " was encountered while attempting to roll back the transaction.", true);
											}
										}
										Logger.WriteToEventLog("An exception of type " + ex.GetType() + "was encountered while inserting the data.", true);
										Logger.WriteToEventLog("Order id: " + dr["OrderID"] + "\n\r\n" + sql, true);
										Logger.WriteToFile("GetOrdersTA", "Failed while inserting the data: " + ex.Message);
									}
								}
							}
						}
					}
					Logger.WriteToFile("GetOrdersTA", string.Format("Orders inserted into database, succeeded: {0}, failed: {1}", succeeded, failed));
					try
					{
						SetStatus("Processing orders", "Updating recieved orders in shop", dsRecivedOrders);
						// Sends every ID stored during this call; IDs from earlier calls were
						// already sent at the start.
						_obrodexWebService.SetReceivedOrders(dsRecivedOrders);
						// The set is replaced only after a successful report. On failure it is
						// kept and sent at the start of the next call.
						dsRecivedOrders = new DataSet();
					}
					catch
					{
						// The received orders are sent again on the next interval
					}
				}
			}
			catch (Exception err)
			{
				// Errors here go only to the event log, not to the file.
				Logger.WriteToEventLog("Error in GetOrders: " + err, true);
			}
			SetStatus("Processing orders", "Transfer complete");
		}
		/// <summary>
		/// Method to get language from the webservice and inserting them into the database
		/// </summary>
		private void GetLanguage()
		{
			// Replaces the ERP language table with the service's list: delete all rows, then one
			// insert for each row. DoDataExchange calls it once per service start, before any Set
			// method.
			try
			{
				using (DataSet ds = _obrodexWebService.GetLanguage())
				{
					using (OdbcCommand cmdLanguage = m_dbConn.CreateCommand())
					{
						// Reference tables are fully replaced: every row is deleted and then each
						// row from the service is inserted. If the service returns no tables, the
						// table is left empty.
						cmdLanguage.CommandText = string.Format("DELETE FROM {0}{1}OBRODEXLanguage{2}", delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);

						try
						{
							// A failed delete is logged, and the inserts below still run against
							// the table as it stands.
							cmdLanguage.ExecuteNonQuery();
							Logger.WriteToFile("GetLanguage", "Deleted all languages.");
						}
						catch (Exception ex)
						{
							Logger.WriteToFile("GetLanguage", "Failed to delete languages: " + ex.Message);
						}
						if (ds.Tables.Count > 0)
						{
							SetStatus("Processing languages", "Writing items to the database.", ds);
							// Assumes the answer holds a Language table whenever it has any
							// tables.
							DataRowCollection rows = ds.Tables["Language"].Rows;
							int countItems = rows.Count;
							int succeeded = 0;
							int failed = countItems;

							Logger.WriteToFile("GetLanguage", "Inserting languages, count: " + countItems);
							foreach (DataRow dr in rows)
							{
								// Language 1 named English gives VALUES (1, N'English') on SQL
								// Server. This text is built outside the per-row try, so a
								// non-numeric LanguageID ends the loop for the remaining rows.
								cmdLanguage.CommandText = string.Format(@"INSERT INTO {0}{1}OBRODEXLanguage{2} (LanguageID, LanguageName) VALUES ({3}, {5}'{4}')",
									delimiterIdentifierStart,
									tablePrefix,
									delimiterIdentifierEnd,
									ValNumber(dr["LanguageID"]),
									ValString(dr["LanguageName"].ToString()),
									sqlServerUnicodePrefix
								);
								try
								{
									// Each insert stands alone, with no transaction around the
									// batch; a failure is logged and the next row is tried.
									cmdLanguage.ExecuteNonQuery();
									++succeeded;
									--failed;
								}
								catch (Exception ex)
								{
									Logger.WriteToFile("GetLanguage", "Failed to insert language: " + ex.Message);
								}
							}
							Logger.WriteToFile("GetLanguage", string.Format("Inserted languages, succeded: {0}, failed: {1}", succeeded, failed));
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("GetLanguage", err.Message);
				Logger.WriteToEventLog("GetLanguage(): " + err, true);
			}
		}
		/// <summary>
		/// Method to get currency from the webservice and inserting them into the database
		/// </summary>
		private void GetCurrency()
		{
			// Replaces the ERP currency table the same way GetLanguage replaces languages.
			try
			{
				using (DataSet ds = _obrodexWebService.GetCurrency())
				{
					using (OdbcCommand cmdCurrency = m_dbConn.CreateCommand())
					{
						cmdCurrency.CommandText = string.Format("DELETE FROM {0}{1}OBRODEXCurrency{2}", delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);

						try
						{
							cmdCurrency.ExecuteNonQuery();
							Logger.WriteToFile("GetCurrency", "Deleted all currencies.");
						}
						catch (Exception ex)
						{
							Logger.WriteToFile("GetCurrency", "Failed to delete currencies: " + ex.Message);
						}

						if (ds.Tables.Count > 0)
						{
							SetStatus("Processing currencies", "Writing items to the database.", ds);
							DataRowCollection rows = ds.Tables["Currency"].Rows;
							int countItems = rows.Count;
							int succeeded = 0;
							int failed = countItems;

							Logger.WriteToFile("GetCurrency", "Inserting currencies, count: " + countItems);
							foreach (DataRow dr in rows)
							{
								// CurrencyFactor passes through ValMoney and ISO through ValInt.
								// With decimal delimiter "," a factor of 7.45 is written as the
								// quoted text '7,45', and a non-integer ISO becomes 0. A factor
								// that ValMoney rejects throws before the per-row try and ends the
								// loop.
								cmdCurrency.CommandText = string.Format(
									@"INSERT INTO {0}{1}OBRODEXCurrency{2}(CurrencyID, CurrencyText, CurrencySymbol, CurrencyFactor, ISO) VALUES (
								{8}'{3}', {8}'{4}', {8}'{5}', {6}, {7})",

									delimiterIdentifierStart,
									tablePrefix,
									delimiterIdentifierEnd,
									ValString(dr["CurrencyID"].ToString()),
									ValString(dr["CurrencyText"].ToString()),
									ValString(dr["CurrencySymbol"].ToString()),
									ValMoney(dr["CurrencyFactor"].ToString()),
									ValInt(dr["ISO"].ToString()),
									sqlServerUnicodePrefix
								);
								try
								{
									cmdCurrency.ExecuteNonQuery();
									++succeeded;
									--failed;
								}
								catch (Exception ex)
								{
									Logger.WriteToFile("GetCurrency", "Failed to insert currency: " + ex.Message);
								}
							}
							Logger.WriteToFile("GetCurrency", string.Format("Inserted currencies, succeded: {0}, failed: {1}", succeeded, failed));
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("GetCurrency", err.Message);
				Logger.WriteToEventLog("GetCurrency(): " + err, true);
			}
		}
		/// <summary>
		/// Method to get countries from the webservice and inserting them into the database
		/// </summary>
		private void GetCountry()
		{
			// Replaces the ERP country table the same way GetLanguage replaces languages.
			try
			{
				using (DataSet ds = _obrodexWebService.GetCountry())
				{
					using (OdbcCommand cmdCountry = m_dbConn.CreateCommand())
					{
						cmdCountry.CommandText = string.Format("DELETE FROM {0}{1}OBRODEXCountry{2}", delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);

						try
						{
							cmdCountry.ExecuteNonQuery();
							Logger.WriteToFile("GetCountry", "Deleted all countries.");
						}
						catch (Exception ex)
						{
							Logger.WriteToFile("GetCountry", "Failed to delete countries: " + ex.Message);
						}

						if (ds.Tables.Count > 0)
						{
							SetStatus("Processing countries", "Writing items to the database.", ds);
							DataRowCollection rows = ds.Tables["Country"].Rows;
							int countItems = rows.Count;
							int succeeded = 0;
							int failed = countItems;

							Logger.WriteToFile("GetCountry", "Inserting countries, count: " + countItems);
							foreach (DataRow dr in rows)
							{
								// For example, country 45 with VAT 25 and language 1 gives the
								// values 45, the quoted name, 25, 1 and the quoted ISO code; with
								// decimal delimiter "," the VAT goes in as '25'.
								cmdCountry.CommandText = string.Format(
									@"INSERT INTO {0}{1}OBRODEXCountry{2} (CountryID, CountryName, CountryVAT, LanguageID, ISO) VALUES (
                                {3}, {8}'{4}', {5}, {6}, {8}'{7}')",

									delimiterIdentifierStart,
									tablePrefix,
									delimiterIdentifierEnd,
									ValNumber(dr["CountryID"]),
									ValString(dr["CountryName"].ToString()),
									ValMoney(dr["CountryVAT"].ToString()),
									ValNumber(dr["LanguageID"]),
									ValString(dr["ISO"].ToString()),
									sqlServerUnicodePrefix
								);
								try
								{
									cmdCountry.ExecuteNonQuery();
									++succeeded;
									--failed;
								}
								catch (Exception ex)
								{
									Logger.WriteToFile("GetCountry", "Failed to insert country: " + ex.Message);
								}
							}
							Logger.WriteToFile("GetCountry", string.Format("Inserted countries, succeded: {0}, failed: {1}", succeeded, failed));
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.WriteToFile("GetCountry", err.Message);
				Logger.WriteToEventLog("GetCountry(): " + err, true);
			}
		}
		/// <summary>
		/// Method to get units from the webservice and inserting them into the database
		/// </summary>
		private void GetUnit()
		{
			// Replaces the ERP unit table the same way GetLanguage replaces languages.
			try
			{
				using (DataSet ds = _obrodexWebService.GetUnit())
				{
					using (OdbcCommand cmdUnit = m_dbConn.CreateCommand())
					{
						cmdUnit.CommandText = string.Format("DELETE FROM {0}{1}OBRODEXUnit{2}", delimiterIdentifierStart, tablePrefix, delimiterIdentifierEnd);

						try
						{
							cmdUnit.ExecuteNonQuery();
							Logger.WriteToFile("GetUnit", "Deleted all units.");
						}
						catch (Exception ex)
						{
							Logger.WriteToFile("GetUnit", "Failed to delete units: " + ex.Message);
						}

						if (ds.Tables.Count > 0)
						{
							SetStatus("Processing units", "Writing items to the database.", ds);
							DataRowCollection rows = ds.Tables["Unit"].Rows;
							int countItems = rows.Count;
							int succeeded = 0;
							int failed = countItems;

							Logger.WriteToFile("GetUnit", "Inserting units, count: " + countItems);
							foreach (DataRow dr in rows)
							{
								// UnitNumber is stored as text and LanguageID as a number, for
								// example VALUES (N'PCS', N'Piece', 1) on SQL Server.
								cmdUnit.CommandText = string.Format(
									@"INSERT INTO {0}{1}OBRODEXUnit{2} (UnitNumber, UnitText, LanguageID) VALUES ({6}'{3}', {6}'{4}', {5})",

									delimiterIdentifierStart,
									tablePrefix,
									delimiterIdentifierEnd,
									ValString(dr["UnitNumber"].ToString()),
									ValString(dr["UnitText"].ToString()),
									ValNumber(dr["LanguageID"]),
									sqlServerUnicodePrefix
								);
								try
								{
									cmdUnit.ExecuteNonQuery();
									++succeeded;
									--failed;
								}
								catch (Exception ex)
								{
									Logger.WriteToFile("GetUnit", "Failed to insert unit: " + ex.Message);
								}
							}
							Logger.WriteToFile("GetUnit", string.Format("Inserted units, succeded: {0}, failed: {1}", succeeded, failed));
						}
					}
				}
			}
			catch (Exception err)
			{
				// Unlike the other three Get methods, this one writes its error only to the event
				// log.
				Logger.WriteToEventLog("Error in GetUnit: " + err, true);
			}
		}
		#endregion

		#region Helper methods

		/// <summary>
		/// Method to build the order head SQL statement
		/// </summary>
		///<param name="dr">The current datarow that holds the orderdata</param>
		/// <returns>OrderHead SQL statement</returns>
		private string BuildOrderHeadSQL(DataRow dr)
		{
			// Builds the same order head insert as the inline code in GetOrders, but returns the
			// text for GetOrdersTA to run. An empty DTOCountryID gives 0, while a non-numeric one
			// throws, which GetOrdersTA catches by rolling back that order.
			int countryId = 0;
			if (dr["DTOCountryID"].ToString().Length > 0)
			{
				countryId = Convert.ToInt32(dr["DTOCountryID"].ToString());
			}
			string payMethodFee = "False";
			if (dr["PayMethodFeeADDVAT"].ToString().ToLower() == "true")
			{
				payMethodFee = "True";
			}
			string shippingFee = "False";
			if (dr["ShippingFeeADDVAT"].ToString().ToLower() == "true")
			{
				shippingFee = "True";
			}
			string bonusAddedToCustomer = "False";
			if (dr["BonusAddedToCustomer"].ToString().ToLower() == "true")
			{
				bonusAddedToCustomer = "True";
			}
			// With booleanAsInteger the three flags become 1 or 0, and they are written unquoted
			// either way.
			if (booleanAsInteger)
			{
				payMethodFee = (payMethodFee == "True" ? "1" : "0");
				shippingFee = (shippingFee == "True" ? "1" : "0");
				bonusAddedToCustomer = (bonusAddedToCustomer == "True" ? "1" : "0");
			}

			//Insert order head
			string orderhead_sql_statement = @"{0}, {60}'{1}', '{2}', {3}, {4}, {5}, {60}'{6}', {60}'{7}', {60}'{8}', {60}'{9}', {10}, {11}, {60}'{12}', {13}, {14}, {60}'{15}', {60}'{16}', {60}'{17}',
					{60}'{18}', {60}'{19}', {20}, {60}'{21}', {60}'{22}', {60}'{23}', {60}'{24}', {60}'{25}', {60}'{26}', {60}'{27}', {60}'{28}', {60}'{29}', {60}'{30}', {60}'{31}', {60}'{32}', {60}'{33}', {60}'{34}', {60}'{35}', {60}'{36}',
					{60}'{37}', {60}'{38}', {39}, {60}'{40}', {60}'{41}', {60}'{42}', {43}, {44}, {45}, {46}, {60}'{47}', {60}'{48}', {60}'{49}', {50}, {51}, {52}, {53}, {54}, {55}, {56},
                    {57}, {60}'{58}', {60}'{59}'";
			// Uses the same 61 placeholders as GetOrders. Here the {3} fragment puts the Unicode
			// prefix before each of the two quoted method names, for example N'Card',25,
			// N'Post',49 with delimiter "." on SQL Server.
			orderhead_sql_statement = string.Format(orderhead_sql_statement,
				ValNumber(dr["OrderID"]),
				ValString(dr["ReferenceNumber"].ToString()),
				ValDate((DateTime)dr["OrderDate"]),
				sqlServerUnicodePrefix + "'" + ValString(dr["PayMethod"].ToString()) + "'," + ValMoney(dr["PayMethodFee"].ToString()) + ", " + sqlServerUnicodePrefix + "'" + ValString(dr["ShippingMethod"].ToString()) + "'," + ValMoney(dr["ShippingFee"].ToString()),
				ValMoney(dr["TotalWeight"].ToString()),
				ValMoney(dr["TotalPrice"].ToString()),
				ValString(dr["CurrencyID"].ToString()),
				ValString(dr["CustomerComments"].ToString()),
				ValString(dr["TransactionNumber"].ToString()),
				ValString(dr["IpAddress"].ToString()),
				ValMoney(dr["SalesDiscount"].ToString()),
				ValNumber(dr["LanguageID"]),
				ValString(dr["VAT"].ToString()),
				payMethodFee,
				shippingFee,
				ValString(dr["CUSName"].ToString()),
				ValString(dr["CUSCompany"].ToString()),
				ValString(dr["CUSAddress"].ToString()),
				ValString(dr["CUSZipCode"].ToString()),
				ValString(dr["CUSCity"].ToString()),
				ValInt(dr["CUSCountryID"].ToString()),
				ValString(dr["CUSPhone"].ToString()),
				ValString(dr["CUSFax"].ToString()),
				ValString(dr["CUSEmail"].ToString()),
				ValString(dr["CUSVATRegnum"].ToString()),
				ValString(dr["CUSReservedField1"].ToString()),
				ValString(dr["CUSReservedField2"].ToString()),
				ValString(dr["CUSReservedField3"].ToString()),
				ValString(dr["CUSReservedField4"].ToString()),
				ValString(dr["CUSReservedField5"].ToString()),
				ValString(dr["CUSB2BGroupNumber"].ToString()),
				ValString(dr["CUSB2BPassword"].ToString()),
				ValString(dr["CUSB2BUserName"].ToString()),
				ValString(dr["CUSEAN"].ToString()),
				ValString(dr["DTOCompany"].ToString()),
				ValString(dr["DTOName"].ToString()),
				ValString(dr["DTOAddress"].ToString()),
				ValString(dr["DTOZipCode"].ToString()),
				ValString(dr["DTOCity"].ToString()),
				ValInt(countryId.ToString(CultureInfo.InvariantCulture)),
				ValString(dr["DTOPhone"].ToString()),
				ValString(dr["DTOFax"].ToString()),
				ValString(dr["DTOEmail"].ToString()),
				ValMoney(dr["BonusPercent"].ToString()),
				ValMoney(dr["BonusFactor"].ToString()),
				ValMoney(dr["BonusDiscount"].ToString()),
				bonusAddedToCustomer,
				ValString(dr["CUSAddress2"].ToString()),
				ValString(dr["DTOAddress2"].ToString()),
				ValString(dr["CUSNumber"].ToString()),
				ValInt(dr["OrderStateID"].ToString()),
				ValInt(dr["InvoiceNumber"].ToString()),
				ValDate(dr["InvoiceDate"]),
				ValInt(dr["InvoiceState"].ToString()),
				ValBit(dr["InvoicePaid"]),
				ValDate(dr["InvoiceDueDate"]),
				ValInt(dr["CreditNoteNumber"].ToString()),
				ValMoney(dr["GiftCertificateRedeemAmount"].ToString()),
				ValString(dr["GiftCertificateCardNumber"].ToString()),
				ValString(dr["CUSState"].ToString()),
				sqlServerUnicodePrefix);
			const string orderHeadInsert = @"INSERT INTO {0}{1}OBRODEXOrderHead{2} ({3}) VALUES ({4})";
			const string orderHeadColumns = "OrderID, ReferenceNumber, OrderDate, PayMethod, PayMethodFee, ShippingMethod,\r\n\t\t\t\t\t\t\t\tShippingFee, TotalWeight, TotalPrice, CurrencyID, CustomerComments,\r\n\t\t\t\t\t\t\t\tTransactionNumber, IpAddress, SalesDiscount, LanguageID, VAT,\r\n\t\t\t\t\t\t\t\tPayMethodFeeADDVAT, ShippingFeeADDVAT, CUSName, CUSCompany, CUSAddress,\r\n\t\t\t\t\t\t\t\tCUSZipCode, CUSCity, CUSCountryID, CUSPhone, CUSFax, CUSEmail, CUSVATRegnum,\r\n\t\t\t\t\t\t\t\tCUSReservedField1, CUSReservedField2, CUSReservedField3, CUSReservedField4,\r\n\t\t\t\t\t\t\t\tCUSReservedField5, CUSB2BGroupNumber, CUSB2BPassword, CUSB2BUserName, CUSEAN,\r\n\t\t\t\t\t\t\t\tDTOCompany, DTOName, DTOAddress, DTOZipCode, DTOCity, DTOCountryID, DTOPhone,\r\n\t\t\t\t\t\t\t\tDTOFax, DTOEmail, BonusPercent, BonusFactor, BonusDiscount, BonusAddedToCustomer, CUSAddress2, DTOAddress2,\r\n\t\t\t\t\t\t\t\tCUSNumber, OrderStateID, InvoiceNumber, InvoiceDate, InvoiceState, InvoicePaid, InvoiceDueDate, CreditNoteNumber,\r\n                                GiftCertificateRedeemAmount, GiftCertificateCardNumber, CUSState";
			// Produces INSERT INTO, the delimited table name, the column list and the value list,
			// which must stay the same length and in the same order.
			return string.Format(orderHeadInsert
				, delimiterIdentifierStart
				, tablePrefix
				, delimiterIdentifierEnd
				, orderHeadColumns
				, orderhead_sql_statement
				);
		}

		/// <summary>
		/// Method to build the order line SQL statement
		/// </summary>
		///<param name="cr">The current datarow with order line data</param>
		/// <returns>OrderLine SQL statement</returns>
		private string BuildOrderLineSQL(DataRow cr)
		{
			// Quoted text columns take the Unicode prefix. OrderID and Amount go through
			// ValNumber, so a non-numeric value throws, and the two prices go through ValMoney.
			string tmpSql = @"INSERT INTO {0}{1}OBRODEXOrderLine{2} (OrderID, ProductNumber, ProductName, Variant, Amount, UnitPrice, TotalPrice, VAT, XMLParams) 
					VALUES ({3}, {12}'{4}', {12}'{5}', {12}'{6}', {7}, {8}, {9}, {12}'{10}', {12}'{11}')";
			// For example, order 1042, product P1, amount 2 and unit price 49,95 with delimiter
			// "." give VALUES (1042, N'P1', ..., 2, 49.95, ...) on SQL Server.
			return string.Format(tmpSql,
				delimiterIdentifierStart,
				tablePrefix,
				delimiterIdentifierEnd,
				ValNumber(cr["OrderID"]),
				ValString(cr["ProductNumber"].ToString()),
				ValString(cr["ProductName"].ToString()),
				ValString(cr["Variant"].ToString()),
				ValNumber(cr["Amount"]),
				ValMoney(cr["UnitPrice"].ToString()),
				ValMoney(cr["TotalPrice"].ToString()),
				ValString(cr["VAT"].ToString()),
				ValString(cr["XMLParams"].ToString()),
				sqlServerUnicodePrefix
				);
		}

		/// <summary>
		/// Initialize the webservice proxy
		/// </summary>
		/// <returns>The web service to use</returns>
		private ObrodexWebService InitializeWebServiceProxy()
		{
			// Creates a fresh proxy; callers wrap it in using, so it is disposed after the call
			// sequence.
			ObrodexWebService ws = new ObrodexWebService();
			// The header carries the license key and the assembly version, and the proxy sends
			// AuthHeaderValue with the calls that declare that header.
			ws.AuthHeaderValue = new AuthHeader
			                     	{
			                     		LicenseKey = _LicenseKey,
			                     		ClientVersion = CurrentVersion
			                     	};
			// The URL from the app settings replaces whatever address the proxy would use
			// otherwise.
			ws.Url = GetWebServiceUrlFromConfigFile();

			//180 sec timeout as default
			ws.Timeout = 180000;

			return ws;
		}

		/// <summary>
		/// Looks up the service URL in the application config's appSettings under the proxy's
		/// settings key.
		/// </summary>
		private string GetWebServiceUrlFromConfigFile()
		{
			string serviceUrl = ConfigurationManager.AppSettings["OBRODEX-WS.ObrodexWeb.ObrodexWebService"];
			// An empty value counts as missing, the same as an absent key.
			if (string.IsNullOrEmpty(serviceUrl))
			{
				// Used when the app settings have no URL entry.
				return "http://localhost/OBRODEXWebService.asmx";
			}
			return serviceUrl;
		}

		/// <summary>
		/// Gets the current assembly version - sent to the web service as the client version
		/// </summary>
		private string CurrentVersion
		{
			get
			{
				// Retrieves the version number of the executing assembly
				return this.GetType().Assembly.GetName().Version.ToString();
			}
		}

		/// <summary>
		/// Logging functionality for when the service has started successfully
		/// </summary>
		private void LogServiceReadyStatus()
		{
			string message = string.Format("{0}: Service is ready to operate.\r\n-> Version: {1}\r\n-> MaxItemsPerJob: {2}.\r\n-> JobInterval(min): {3}.",
				connString,
				CurrentVersion,
				maxItemsPerJob,
				_jobInterval);
			Logger.WriteToFile(message);
			Logger.WriteToEventLog(message, false);
			SetStatus("Starting the service", "Service is ready.");
		}

		/// <summary>
		/// Method to get the ConnectionString
		/// </summary>
		/// <returns>A connectionstring</returns>
		private string GetConnectionString()
		{
			// Both stay empty unless SQL Server is enabled, which gives DSN=erp;Uid=;Pwd=; for DSN
			// erp.
			string uid = string.Empty;
			string pwd = string.Empty;
			// The ODBC connection reuses the user and password from the MS SQL connection string.
			// Otherwise both are left empty.
			if (mssqlEnabled)
			{
				// Splitting on ';' also cuts a password that itself contains ';'.
				string[] connProps = mssqlConnString.Split(new[] { ';' });
				try
				{
					foreach (string prop in connProps)
					{
						// Pieces without '=' are skipped, such as the empty piece after a trailing
						// semicolon.
						int index = prop.IndexOf('=');
						if (index > -1)
						{
							// The name is matched at the start of the piece after lowercasing, so
							// User Id and USER ID match, while a piece with a leading space or the
							// alias uid does not.
							if (prop.ToLower().StartsWith("user id"))
							{
								// Taken from the '=' onward, with the leading '=' trimmed, so
								// "User Id=sa" gives "sa".
								uid = prop.Substring(index).TrimStart(new[] { '=' });
							}
							if (prop.ToLower().StartsWith("password"))
							{
								// Same rule for the password; the alias pwd is not recognized.
								pwd = prop.Substring(index).TrimStart(new[] { '=' });
							}
						}
					}
				}
				catch (Exception e)
				{
					Logger.WriteToFile("GetConnectionString", "Unable to retrieve use name/password from MS SQL connection string: " + e.Message);
					Logger.WriteToEventLog("Unable to retrieve use name/password from MS SQL connection string: " + e, true);
				}
			}
			// connString is the ODBC DSN name, so it has to name a configured data source.
			return string.Format("DSN={0};Uid={1};Pwd={2};", connString, uid, pwd);
		}

		/// <summary>
		/// Normalizes a money value to the decimal delimiter used by the ERP
		/// </summary>
		/// <param name="pValue">The current money value</param>
		/// <returns>The money value formatted for the ERP</returns>
		private string ValMoney(string pValue)
		{
			// Whichever of ',' and '.' comes last is taken as the decimal separator, and the other
			// is removed as a thousands separator. For example "1.234,50" and "1,234.50" both
			// become "1234,50".
			int endsWithComma = pValue.LastIndexOf(",", StringComparison.Ordinal);
			// Callers pass a column's ToString(), so a DBNull value arrives as an empty string. It
			// passes the check below and comes back as '' or as an empty string, depending on
			// decimalDelimiter.
			int endsWithPoint = pValue.LastIndexOf(".", StringComparison.Ordinal);

			// When neither separator occurs, both indexes are -1 and nothing is removed, so "1234"
			// stays "1234".
			if (endsWithComma > endsWithPoint)
			{
				pValue = pValue.Replace(".", "");
			}

			if (endsWithPoint > endsWithComma)
			{
				pValue = pValue.Replace(",", "");
			}

			// After this the comma is the only separator left; for example "12.5" is now "12,5".
			pValue = pValue.Replace(".", ",");

			foreach (char c in pValue)
			{
				// Only digits, sign, comma and exponent letters may remain. Anything else throws,
				// and the row's statement is never run.
				if (!char.IsDigit(c) && "-+,Ee".IndexOf(c) < 0)
				{
					// The exception reaches the caller. Where the caller builds statements outside
					// its per-row try, it ends the rest of that batch.
					throw new FormatException("Invalid money value: " + pValue);
				}
			}

			string _ret;

			// A comma decimal is quoted as a string literal, so it is not read as a column
			// separator. For example "1234,50" becomes '1234,50'. Any other delimiter is swapped
			// in, giving 1234.50 for ".".
			if (decimalDelimiter == ",")
			{
				_ret = "'" + pValue.Replace(".", "") + "'";
			}
			else
			{
				_ret = pValue.Replace(".", "").Replace(",", decimalDelimiter);
			}
			return _ret;
		}
		
		/// <summary>
		/// Method to return a formatted date string
		/// </summary>
		/// <param name="pValue">The current date value</param>
		/// <returns>The date value formatted with the configured date format</returns>
		private string ValDate(DateTime pValue)
		{
			// Lowercasing first lets the config write the tokens in any case, but it also
			// lowercases any literal letters in the format.
			string datetimeformat = dateTimeFormat.ToLower();
			// The tokens are replaced in order, so "mm" (month) is replaced before "mi" (minute).
			// With "dd-mm-yyyy hh:mi:ss", 5 Mar 2024 09:07:03 gives "05-03-2024 09:07:03".
			datetimeformat = datetimeformat.Replace("dd", SetLen(pValue.Day.ToString(CultureInfo.InvariantCulture)));
			datetimeformat = datetimeformat.Replace("mm", SetLen(pValue.Month.ToString(CultureInfo.InvariantCulture)));
			// The year already has four digits, so SetLen leaves it unchanged.
			datetimeformat = datetimeformat.Replace("yyyy", SetLen(pValue.Year.ToString(CultureInfo.InvariantCulture)));
			// Any "yy" left after "yyyy" has been replaced gets the full four-digit year, not two
			// digits.
			datetimeformat = datetimeformat.Replace("yy", SetLen(pValue.Year.ToString(CultureInfo.InvariantCulture)));
			// Hour runs from 0 to 23, so 3 pm gives 15; there is no 12-hour token.
			datetimeformat = datetimeformat.Replace("hh", SetLen(pValue.Hour.ToString(CultureInfo.InvariantCulture)));
			datetimeformat = datetimeformat.Replace("mi", SetLen(pValue.Minute.ToString(CultureInfo.InvariantCulture)));
			datetimeformat = datetimeformat.Replace("ss", SetLen(pValue.Second.ToString(CultureInfo.InvariantCulture)));
			// The result is not quoted; callers add the quotes.
			return datetimeformat;
		}
		/// <summary>
		/// check for single ' and replace by double ''
		/// </summary>		
		/// <param name="pValue">The string value to process</param>
		/// <returns>The string value processed</returns>
		private string ValString(string pValue)
		{
			// Doubles single quotes so the value cannot end the quoted literal early. This is the
			// only escaping applied to the text.
			return pValue.Replace("'", "''");
		}

		/// <summary>
		/// Method to check whether i stringvalue is an integer
		/// </summary>
		/// <param name="pValue">The string value representing an integer</param>
		/// <returns>the integer or 0 if not an integer; </returns>
		private string ValInt(string pValue)
		{
			int result;
			// int.TryParse accepts surrounding whitespace and a leading sign, so " -5 " is
			// returned as written. A value beyond the Int32 range, such as 3000000000, fails and
			// becomes "0".
			if (int.TryParse(pValue, out result))
			{
				// Returns the original text rather than the parsed number. Anything that does not
				// parse becomes "0", for example "" or "12a".
				return pValue;
			}
			return "0";
		}

		/// <summary>
		/// Method to return the text of a numeric value for use in a statement
		/// </summary>
		/// <param name="value">The value representing a number</param>
		/// <returns>The value as text when it is a number</returns>
		private string ValNumber(object value)
		{
			// Formatting and parsing both use the invariant culture, so a fraction reaches the SQL
			// text with a point, for example 1.5, on a culture with a comma decimal too.
			string text = Convert.ToString(value, CultureInfo.InvariantCulture);
			// NumberStyles.Float accepts a sign, a decimal point and an exponent, so "1e3" passes.
			// A DBNull value converts to an empty string and is rejected.
			double number;
			if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				throw new FormatException("Invalid numeric value: " + text);
			}
			// Returns the converted text, not the parsed double, so the digits reach the SQL
			// unchanged.
			return text;
		}

		/// <summary>
		/// Method to return 0 or 1 depending on the value parameter
		/// </summary>
		/// <param name="value">The value to evaluate</param>
		/// <returns>1  when the value is the passed parameter is "true"</returns>
		private int ValBit(object value)
		{
			// A bool true gives 1 because its text is True; the text "1", an empty value or DBNull
			// gives 0.
			if (value != null && value.ToString().ToLower() == "true")
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Method to return a datestring from a datetime object parsed from a string object
		/// </summary>
		/// <param name="value">The value to evaluate</param>
		/// <returns>"NULL"  when the value is not a valid datetime</returns>
		private string ValDate(object value)
		{
			DateTime tmpValue;
			// TryParse uses the current culture, so a text date is read in the server's regional
			// format; a DateTime value is turned into text and parsed back the same way.
			if ((value != null) && (DateTime.TryParse(value.ToString(), out tmpValue)))
			{
				// The date is formatted with the configured dateTimeFormat. Empty or unparsable
				// values become an unquoted NULL.
				return string.Format("'{0}'", ValDate(tmpValue));
			}
			// The NULL literal fills a slot the head statement writes without quotes.
			return "NULL";
		}

		/// <summary>
		/// Method to return a string as length two with an added "0" to the start of the value
		/// Example: 01
		/// </summary>
		/// <param name="pValue">A string representation of a number</param>
		/// <returns>a string of the given length</returns>
		private string SetLen(string pValue)
		{
			// Pads only single characters, so 7 becomes 07 while 12 and 2024 pass unchanged.
			if (pValue.Length == 1)
			{
				pValue = "0" + pValue;
			}
			return pValue;
		}

		/// <summary>
		/// Method to get a string value from the config file
		/// </summary>
		/// <param name="pRoot">The parent node</param>
		/// <param name="pXPath">The path to the value</param>
		/// <param name="pDefaultValue">The default value</param>
		/// <returns>A string value from the config xml file or the default value</returns>
		private string GetStringValue(XmlNode pRoot, string pXPath, string pDefaultValue)
		{
			// The XPath is evaluated relative to pRoot, so a descendant path searches only beneath
			// that node.
			XmlNode node = pRoot.SelectSingleNode(pXPath);
			if (node != null)
			{
				// An element that exists but is empty returns an empty string, not the default.
				return node.InnerText;
			}
			return pDefaultValue;
		}

		/// <summary>
		/// Method to get a string value from the config file
		/// </summary>
		/// <param name="pRoot">The parent node</param>
		/// <param name="pXPath">The path to the value</param>
		/// <param name="pDefaultValue">The default value</param>
		/// <returns>An integer value from the config xml file or the default value</returns>
		private int GetIntegerValue(XmlNode pRoot, string pXPath, int pDefaultValue)
		{
			XmlNode node = pRoot.SelectSingleNode(pXPath);
			// The default survives only when the node is missing; for example, an element holding
			// 300 gives 300, and one holding ten gives 0.
			int retVal = pDefaultValue;
			if (node != null)
			{
				// A failed parse overwrites the default with 0.
				int.TryParse(node.InnerText, out retVal);
			}
			return retVal;
		}

		/// <summary>
		/// Method to get a string value from the config file
		/// </summary>
		/// <param name="pRoot">The parent node</param>
		/// <param name="pXPath">The path to the value</param>
		/// <param name="pDefaultValue">The default value</param>
		/// <returns>A boolean value from the config xml file or the default value</returns>
		private bool GetBooleanValue(XmlNode pRoot, string pXPath, bool pDefaultValue)
		{
			XmlNode node = pRoot.SelectSingleNode(pXPath);
			// For example, True gives true, yes or 1 gives false, and a missing node gives the
			// default.
			bool retVal = pDefaultValue;
			if (node != null)
			{
				// A failed parse overwrites the default with false. bool.TryParse accepts only
				// "true" or "false", with any letter case.
				bool.TryParse(node.InnerText, out retVal);
			}
			return retVal;
		}

		/// <summary>
		/// Method to get a string value from the config file
		/// </summary>
		/// <param name="pNode">The parent node</param>
		/// <param name="pAttributeName">The name of the attribute</param>
		/// <param name="pDefaultValue">Defaultvalue</param>
		/// <returns>A boolean value from the config xml file or the default value</returns>
		private bool GetBooleanAttributeValue(XmlNode pNode, string pAttributeName, bool pDefaultValue)
		{
			// A null node, as when SelectSingleNode found nothing, returns the default.
			bool retVal = pDefaultValue;
			if (pNode != null)
			{
				// The indexer looks the attribute up by name and gives null when it is absent.
				XmlAttribute attribute = pNode.Attributes[pAttributeName];
				if (attribute != null)
				{
					// As above, an attribute that does not parse gives false, not the default.
					bool.TryParse(attribute.InnerText, out retVal);
				}
			}
			return retVal;
		}

		/// <summary>
		/// Inserts a new line into the StatusLog
		/// </summary>
		/// <param name="action">The monitors current action</param>
		/// <param name="status">The monitors current status</param>
		/// <param name="dataset">The current dataset</param>
		private void SetStatus(string action, string status, DataSet dataset, int items)
		{
			// log status action time and time ended
			try
			{
				// The first call only creates the status object and saves it. The fields are
				// filled from the second call onward.
				if (serviceStatus == null)
				{
					// The status file is written to the application base directory, where OnStop
					// deletes it.
					serviceStatus = new ServiceStatus(AppDomain.CurrentDomain.BaseDirectory);
				}
				else
				{
					serviceStatus.CurrentAction = action;
					// Shows whether the timer is running. During an exchange it is false, since
					// the tick handler disables the timer.
					serviceStatus.TimerEnabled = obrodexScheduler.Enabled;
					serviceStatus.TimerLasStart = lastStarted;
					// Converts the timer interval from milliseconds to whole minutes, for example
					// 300000 gives 5. The one-second startup interval shows as 0.
					serviceStatus.TimerInterval = int.Parse(obrodexScheduler.Interval.ToString(CultureInfo.InvariantCulture)) / 1000 / 60;
					serviceStatus.ItemsInCurrentAction = items;
					serviceStatus.CurrentActionStatus = status;
					// Expects the dataset to have at least one table. The overloads add an "N/A"
					// table for this reason.
					serviceStatus.CurrentDataset = dataset.Tables[0].TableName;
					// Computed from the current time, so a 300000 ms interval shows a next start
					// five minutes after this call.
					serviceStatus.TimerNextStart = DateTime.Now.AddMilliseconds(obrodexScheduler.Interval);
				}
				// Saved on every call. Any exception, including one from a dataset without tables,
				// is swallowed, so status writing never interrupts an exchange.
				serviceStatus.SaveFile();
			}
			catch
			{
			}
		}
		/// <summary>
		/// Called without arguments from the tick handler to write the idle defaults; the empty N/A
		/// table gives a count of 0.
		/// </summary>
		private void SetStatus(string action = "No action", string status = "The system is idle")
		{
			DataSet ds = new DataSet();
			ds.Tables.Add("N/A");
			SetStatus(action, status, ds);
		}
		/// <summary>
		/// Counts the first table's rows, for example 250 for a full product batch; a response
		/// dataset is counted by whichever table comes first in it.
		/// </summary>
		private void SetStatus(string action, string status, DataSet dataset)
		{
			int countItems = 0;
			if (dataset.Tables.Count > 0)
			{
				countItems = dataset.Tables[0].Rows.Count;
			}
			SetStatus(action, status, dataset, countItems);
		}
		/// <summary>
		/// Used for the order line count, which is not held in a dataset.
		/// </summary>
		private void SetStatus(string action, string status, int items)
		{
			DataSet ds = new DataSet();
			ds.Tables.Add("N/A");
			SetStatus(action, status, ds, items);
		}

		#endregion

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.obrodexScheduler = new System.Timers.Timer();
			((System.ComponentModel.ISupportInitialize)(this.obrodexScheduler)).BeginInit();
			this.obrodexScheduler.Elapsed += new System.Timers.ElapsedEventHandler(this.obrodexScheduler_Elapsed);
			// 
			// BrataNo
			// 
			this.ServiceName = "RalmeRa Webshop Integration";
			((System.ComponentModel.ISupportInitialize)(this.obrodexScheduler)).EndInit();

		}
		#endregion

		/// <summary>
		/// Disposes used resources
		/// </summary>
		/// <param name="disposing">Whether or not the component should be disposed</param>
		protected override void Dispose(bool disposing)
		{
			// components is not assigned anywhere in this class, so in practice only the base
			// disposal runs.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
