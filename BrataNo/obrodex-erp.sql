-- The ERP tables the service reads and writes through its ODBC data source, in their plainest
-- form. The queue tables hold what is to be sent to the shop; JobAction is DELETE for a row
-- the shop is to delete, any other value stores the row. Dates are kept as the text the
-- service writes, booleans as BIT.

CREATE TABLE IF NOT EXISTS OBRODEXProductGroup (
  JobAction VARCHAR(10),
  ProductCategoryNumber VARCHAR(255),
  ProductCatName VARCHAR(255),
  Hidden BIT,
  SortOrder INT,
  ProductCatLink VARCHAR(255),
  ProductCatDescription TEXT,
  ParentCategoryNumber VARCHAR(255),
  LanguageID INT
);

CREATE TABLE IF NOT EXISTS OBRODEXProduct (
  JobAction VARCHAR(10),
  ProductNumber VARCHAR(255),
  LanguageID INT,
  CurrencyID VARCHAR(255),
  Amount INT,
  UnitPrice DECIMAL(18,4),
  Avance DECIMAL(18,4),
  VendorNumber VARCHAR(255),
  ProductName VARCHAR(255),
  ProductCategoryNumber VARCHAR(255),
  ProdType INT,
  CostPrice DECIMAL(18,4),
  Weight DECIMAL(18,4),
  PictureLink VARCHAR(255),
  PictureBigLink VARCHAR(255),
  PDFLink VARCHAR(255),
  StockCount INT,
  StockLimit INT,
  DeliverTime VARCHAR(255),
  ShortDescription TEXT,
  LongDescription TEXT,
  LongDescription2 TEXT,
  KeyWords VARCHAR(255),
  UnitNumber VARCHAR(255),
  Hidden BIT,
  FrontPage BIT,
  News BIT,
  NewsPeriod INT,
  SortOrder INT,
  MinBuyAmount INT,
  MinBuyAmountB2B INT,
  RetailPrice DECIMAL(18,4),
  EDBPrices DECIMAL(18,4),
  IsVariantMaster BIT,
  MasterProdNumber VARCHAR(255),
  ReservedField1 VARCHAR(255),
  ReservedField2 VARCHAR(255),
  ReservedField3 VARCHAR(255),
  ReservedField4 VARCHAR(255),
  ReservedField5 VARCHAR(255),
  ReservedField6 VARCHAR(255),
  ReservedField7 VARCHAR(255),
  ReservedField8 VARCHAR(255),
  ReservedField9 VARCHAR(255),
  ReservedField10 VARCHAR(255),
  MetaDescription TEXT,
  DeliverTimeNotInStock VARCHAR(255),
  BarcodeNumber VARCHAR(255),
  LocationNumber VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS OBRODEXStock (
  ProductNumber VARCHAR(255),
  StockCount INT
);

CREATE TABLE IF NOT EXISTS OBRODEXProductMedia (
  JobAction VARCHAR(10),
  Url VARCHAR(255),
  ProductNumber VARCHAR(255),
  SortOrder INT,
  LanguageId INT,
  ThumbUrl VARCHAR(255),
  Link VARCHAR(255),
  AltText VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS OBRODEXProductFee (
  JobAction VARCHAR(10),
  Id INT,
  LanguageId INT,
  B2BGroupId INT,
  FeeName VARCHAR(255),
  FeeNumber VARCHAR(255),
  Amount DECIMAL(18,4),
  IsPercent BIT,
  AddVat BIT,
  RelatedCountryId INT,
  RelatedProductNumber VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS DWIB2BGroup (
  JobAction VARCHAR(10),
  B2BGroupID INT,
  B2BGroupName VARCHAR(255),
  B2BGroupDescription TEXT
);

CREATE TABLE IF NOT EXISTS OBRODEXPrice (
  JobAction VARCHAR(10),
  ProductNumber VARCHAR(255),
  CurrencyID VARCHAR(255),
  B2BGroupNumber VARCHAR(255),
  Amount INT,
  UnitPrice DECIMAL(18,4),
  Avance DECIMAL(18,4),
  SpecialOfferPeriodID INT,
  SpecialOfferPrice DECIMAL(18,4)
);

CREATE TABLE IF NOT EXISTS OBRODEXCustomerGroup (
  JobAction VARCHAR(10),
  GroupNumber VARCHAR(255),
  GroupName VARCHAR(255),
  IsDefault BIT,
  LanguageID INT
);

CREATE TABLE IF NOT EXISTS OBRODEXCustomer (
  JobAction VARCHAR(10),
  Number VARCHAR(255),
  Company VARCHAR(255),
  Name VARCHAR(255),
  Address VARCHAR(255),
  Address2 VARCHAR(255),
  ZipCode VARCHAR(255),
  City VARCHAR(255),
  CountryID INT,
  Phone VARCHAR(255),
  Fax VARCHAR(255),
  Email VARCHAR(255),
  VATRegnum VARCHAR(255),
  ReservedField1 VARCHAR(255),
  ReservedField2 VARCHAR(255),
  ReservedField3 VARCHAR(255),
  ReservedField4 VARCHAR(255),
  ReservedField5 VARCHAR(255),
  IsB2BCustomer BIT,
  B2BGroupNumber VARCHAR(255),
  B2BUsername VARCHAR(255),
  B2BPassword VARCHAR(255),
  EAN VARCHAR(255),
  TypeID INT,
  GroupNumber VARCHAR(255),
  LanguageID INT,
  DiscountTriggerPurchaseAmount DECIMAL(18,4),
  DiscountAmount DECIMAL(18,4),
  DiscountEnableFreeShipping BIT,
  State VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS OBRODEXProductVariantGroup (
  JobAction VARCHAR(10),
  GroupName VARCHAR(255),
  FreeTextVariant BIT,
  SortOrder INT,
  SelectText VARCHAR(255),
  FreetextDefaultValue VARCHAR(255),
  FreetextMinValue VARCHAR(255),
  FreetextMaxValue VARCHAR(255),
  FreetextRegExValPattern VARCHAR(255),
  FreetextValFailedText VARCHAR(255),
  FreetextReadOnly BIT,
  IsProductConfigurator BIT,
  LanguageID INT
);

CREATE TABLE IF NOT EXISTS OBRODEXProductVariant (
  JobAction VARCHAR(10),
  GroupName VARCHAR(255),
  VariantName VARCHAR(255),
  LanguageID INT,
  SortOrder INT,
  ConfiguratorProductNumber VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS OBRODEXProductGroupRelation (
  JobAction VARCHAR(10),
  ProductNumber VARCHAR(255),
  CategoryNumber VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS OBRODEXProductVariantGroupRelation (
  JobAction VARCHAR(10),
  GroupName VARCHAR(255),
  LanguageID INT,
  ProductNumber VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS OBRODEXVariantRelation (
  JobAction VARCHAR(10),
  GroupName VARCHAR(255),
  VariantName VARCHAR(255),
  LanguageID INT,
  ProductNumber VARCHAR(255),
  SimpleVariant BIT
);

CREATE TABLE IF NOT EXISTS OBRODEXProductRelated (
  JobAction VARCHAR(10),
  ProductNumber VARCHAR(255),
  RelatedProductNumber VARCHAR(255),
  SortOrder INT
);

CREATE TABLE IF NOT EXISTS OBRODEXProductSegments (
  JobAction VARCHAR(10),
  ProductNumber VARCHAR(255),
  ProductSegmentNumber VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS OBRODEXProductGroupSegments (
  JobAction VARCHAR(10),
  ProductCategoryNumber VARCHAR(255),
  SegmentNumber VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS OBRODEXOrderUpdate (
  OrderID INT,
  OrderStateID INT
);

CREATE TABLE IF NOT EXISTS OBRODEXOrderHead (
  OrderID INT,
  ReferenceNumber VARCHAR(255),
  OrderDate VARCHAR(50),
  PayMethod VARCHAR(255),
  PayMethodFee DECIMAL(18,4),
  ShippingMethod VARCHAR(255),
  ShippingFee DECIMAL(18,4),
  TotalWeight DECIMAL(18,4),
  TotalPrice DECIMAL(18,4),
  CurrencyID VARCHAR(255),
  CustomerComments TEXT,
  TransactionNumber VARCHAR(255),
  IpAddress VARCHAR(255),
  SalesDiscount DECIMAL(18,4),
  LanguageID INT,
  VAT VARCHAR(255),
  PayMethodFeeADDVAT BIT,
  ShippingFeeADDVAT BIT,
  CUSName VARCHAR(255),
  CUSCompany VARCHAR(255),
  CUSAddress VARCHAR(255),
  CUSZipCode VARCHAR(255),
  CUSCity VARCHAR(255),
  CUSCountryID INT,
  CUSPhone VARCHAR(255),
  CUSFax VARCHAR(255),
  CUSEmail VARCHAR(255),
  CUSVATRegnum VARCHAR(255),
  CUSReservedField1 VARCHAR(255),
  CUSReservedField2 VARCHAR(255),
  CUSReservedField3 VARCHAR(255),
  CUSReservedField4 VARCHAR(255),
  CUSReservedField5 VARCHAR(255),
  CUSB2BGroupNumber VARCHAR(255),
  CUSB2BPassword VARCHAR(255),
  CUSB2BUserName VARCHAR(255),
  CUSEAN VARCHAR(255),
  DTOCompany VARCHAR(255),
  DTOName VARCHAR(255),
  DTOAddress VARCHAR(255),
  DTOZipCode VARCHAR(255),
  DTOCity VARCHAR(255),
  DTOCountryID INT,
  DTOPhone VARCHAR(255),
  DTOFax VARCHAR(255),
  DTOEmail VARCHAR(255),
  BonusPercent DECIMAL(18,4),
  BonusFactor DECIMAL(18,4),
  BonusDiscount DECIMAL(18,4),
  BonusAddedToCustomer BIT,
  CUSAddress2 VARCHAR(255),
  DTOAddress2 VARCHAR(255),
  CUSNumber VARCHAR(255),
  OrderStateID INT,
  InvoiceNumber INT,
  InvoiceDate VARCHAR(50),
  InvoiceState INT,
  InvoicePaid BIT,
  InvoiceDueDate VARCHAR(50),
  CreditNoteNumber INT,
  GiftCertificateRedeemAmount DECIMAL(18,4),
  GiftCertificateCardNumber VARCHAR(255),
  CUSState VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS OBRODEXOrderLine (
  OrderID INT,
  ProductNumber VARCHAR(255),
  ProductName VARCHAR(255),
  Variant VARCHAR(255),
  Amount INT,
  UnitPrice DECIMAL(18,4),
  TotalPrice DECIMAL(18,4),
  VAT VARCHAR(255),
  XMLParams TEXT
);

CREATE TABLE IF NOT EXISTS OBRODEXLanguage (
  LanguageID INT,
  LanguageName VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS OBRODEXCurrency (
  CurrencyID VARCHAR(255),
  CurrencyText VARCHAR(255),
  CurrencySymbol VARCHAR(255),
  CurrencyFactor DECIMAL(18,4),
  ISO INT
);

CREATE TABLE IF NOT EXISTS OBRODEXCountry (
  CountryID INT,
  CountryName VARCHAR(255),
  CountryVAT DECIMAL(18,4),
  LanguageID INT,
  ISO VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS OBRODEXUnit (
  UnitNumber VARCHAR(255),
  UnitText VARCHAR(255),
  LanguageID INT
);
