/*
 * Wraps the webshop's SOAP operations as blocking calls. Each method hands its arguments to the
 * inherited Invoke, which posts a document/literal envelope to Url, waits for the reply and
 * returns the reply's parts. Element 0 of those parts is the operation's result. The operations
 * fall into three kinds: reads that take nothing and return a DataSet, writes that send one
 * DataSet of rows and get a DataSet answer back, and calls that return nothing. Every request
 * carries the one AuthHeaderValue, so the caller sets it once and it holds until replaced. Ns must
 * equal the service's namespace, because it names the request, response and header elements and
 * prefixes each SOAPAction.
 */
using System.Data;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace BrataNo.ObrodexWeb
{
    /// <summary>
    /// Client proxy of the webshop's SOAP web service (document/literal, SOAP 1.1); every call
    /// carries the AuthHeader with the licence key and the client version.
    /// </summary>
    [WebServiceBinding(Name = "OBRODEXWebServiceSoap", Namespace = Ns)]
    public class ObrodexWebService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Ns is joined with the operation name to form each SOAPAction, for example Ns followed by
        /// GetOrders. The stub program in this document never reads the action; it dispatches on
        /// the local name of the first element inside the SOAP body.
        /// </summary>
        public const string Ns = "http://obrodex.example/webservice/";

        /// <summary>
        /// A new proxy points at the address stored in the application settings under the setting
        /// name below. Assigning Url on the instance afterwards sends every later call to the new
        /// address.
        /// </summary>
        public ObrodexWebService()
        {
            Url = Properties.Settings.Default.OBRODEX_WindowsService_ObrodexWeb_ObrodexWebService;
        }

        /// <summary>
        /// Each method below names this property by string in its SoapHeader attribute, so renaming
        /// it needs the same change in every attribute. The header sent with a request is the value
        /// the property holds at the moment of that call.
        /// </summary>
        public AuthHeader AuthHeaderValue { get; set; }

        /// <summary>
        /// Wrapped style puts the call in a CheckLicensKey element in Ns and expects a
        /// CheckLicensKeyResponse element back. With no parameters and no return value the call
        /// either completes or throws. A SOAP fault from the server, such as the refusal the stub
        /// always sends for this operation, surfaces as a SoapException.
        /// </summary>
        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "CheckLicensKey", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void CheckLicensKey()
        {
            // The first argument must match the method's own name, because Invoke looks up the
            // method's SOAP settings by it. An empty array means the request element has no
            // children.
            Invoke("CheckLicensKey", new object[0]);
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "OperationInit", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void OperationInit()
        {
            // Void operations discard the array Invoke returns, so a failure shows only as an
            // exception.
            Invoke("OperationInit", new object[0]);
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "OperationCompleted", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void OperationCompleted()
        {
            Invoke("OperationCompleted", new object[0]);
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "IsAlive", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool IsAlive(string message)
        {
            // The message is sent as a child element named message, and the result element's text
            // is read back as a bool. Element 0 is the return value because the operation has no
            // out or ref parameters.
            return (bool)Invoke("IsAlive", new object[] { message })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "GetCustomSettings", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet GetCustomSettings()
        {
            // The DataSet arrives with its inline schema, so its tables and columns are whatever
            // the server sent. The stub answers this call, like GetLanguage, GetCurrency,
            // GetCountry and GetUnit, with a copy of its one shop table named after the operation
            // without the Get prefix.
            return (DataSet)Invoke("GetCustomSettings", new object[0])[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "GetLanguage", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet GetLanguage()
        {
            return (DataSet)Invoke("GetLanguage", new object[0])[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "GetCurrency", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet GetCurrency()
        {
            return (DataSet)Invoke("GetCurrency", new object[0])[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "GetCountry", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet GetCountry()
        {
            return (DataSet)Invoke("GetCountry", new object[0])[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "GetUnit", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet GetUnit()
        {
            return (DataSet)Invoke("GetUnit", new object[0])[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "GetOrders", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet GetOrders()
        {
            // With the stub, only orders whose Received flag is false are returned, together with
            // their OrderLine child rows. The same orders come back on every call until
            // SetReceivedOrders marks them.
            return (DataSet)Invoke("GetOrders", new object[0])[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetProductGroup", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetProductGroup(DataSet ds)
        {
            // The whole DataSet, schema and rows, is written as the ds element. With the stub,
            // each input row gives one Result row holding the key columns and an ACTION of INSERT,
            // UPDATED, DELETED or MISSING KEY. A JobAction of DELETE removes the stored row rather
            // than storing it.
            return (DataSet)Invoke("SetProductGroup", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetProduct", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetProduct(DataSet ds)
        {
            return (DataSet)Invoke("SetProduct", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetStock", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetStock(DataSet ds)
        {
            return (DataSet)Invoke("SetStock", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetB2BGroup", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetB2BGroup(DataSet ds)
        {
            return (DataSet)Invoke("SetB2BGroup", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetPrice", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetPrice(DataSet ds)
        {
            return (DataSet)Invoke("SetPrice", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetCustomergroup", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetCustomergroup(DataSet ds)
        {
            return (DataSet)Invoke("SetCustomergroup", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetCustomer", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetCustomer(DataSet ds)
        {
            return (DataSet)Invoke("SetCustomer", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetProductVariantGroup", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetProductVariantGroup(DataSet ds)
        {
            return (DataSet)Invoke("SetProductVariantGroup", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetProductVariant", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetProductVariant(DataSet ds)
        {
            return (DataSet)Invoke("SetProductVariant", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetProductGroupRelation", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetProductGroupRelation(DataSet ds)
        {
            return (DataSet)Invoke("SetProductGroupRelation", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetProductVariantGroupRelation", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetProductVariantGroupRelation(DataSet ds)
        {
            return (DataSet)Invoke("SetProductVariantGroupRelation", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetVariantRelation", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetVariantRelation(DataSet ds)
        {
            return (DataSet)Invoke("SetVariantRelation", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetProductRelated", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetProductRelated(DataSet ds)
        {
            return (DataSet)Invoke("SetProductRelated", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetProductSegments", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetProductSegments(DataSet ds)
        {
            return (DataSet)Invoke("SetProductSegments", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetProductCatSegments", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet SetProductCatSegments(DataSet ds)
        {
            return (DataSet)Invoke("SetProductCatSegments", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "UpdateOrderData", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet UpdateOrderData(DataSet ds)
        {
            // With the stub, each row must carry OrderID and OrderStateID. The answer's Result
            // table holds one row per input row, with ID and an ACTION of UPDATED or NOT FOUND.
            return (DataSet)Invoke("UpdateOrderData", new object[] { ds })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetReceivedOrders", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void SetReceivedOrders(DataSet ds)
        {
            // The stub reads OrderID from a table named Orders and sets Received on each matching
            // order. Unlike the Set methods, this call returns nothing, so the caller learns of a
            // failure only through an exception.
            Invoke("SetReceivedOrders", new object[] { ds });
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetProductMedia", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ProductMediaResponse SetProductMedia(ProductMediaRequest request)
        {
            // The answer is deserialized straight into ProductMediaResponse, whose
            // ReadXmlSerializable merges the rows into its typed ActionResult table. The request
            // object is serialized as the request element.
            return (ProductMediaResponse)Invoke("SetProductMedia", new object[] { request })[0];
        }

        [SoapHeader("AuthHeaderValue")]
        [SoapDocumentMethod(Ns + "SetProductFee", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ProductFeeResponse SetProductFee(ProductFeeRequest request)
        {
            // The answer is read into ProductFeeResponse the same way. With the stub, a fee row's
            // Success is false only when its Id or LanguageId is missing or blank.
            return (ProductFeeResponse)Invoke("SetProductFee", new object[] { request })[0];
        }
    }

    /// <summary>
    /// XmlRoot puts the header element, named AuthHeader after the class, in Ns so the service can
    /// match it. The two properties become child elements of the same names. The stub never reads
    /// this header.
    /// </summary>
    [XmlRoot(Namespace = ObrodexWebService.Ns)]
    public class AuthHeader : SoapHeader
    {
        /// <summary>
        /// A null value is left out of the header rather than sent empty, since XmlSerializer omits
        /// null strings by default.
        /// </summary>
        public string LicenseKey { get; set; }

        public string ClientVersion { get; set; }
    }
}
