// Stand-in for the webshop's SOAP web service that the service's proxy
// BrataNo.ObrodexWeb.ObrodexWebService calls. It answers SOAP 1.1 document/literal requests for
// exactly the proxy's operations on http://127.0.0.1:<port>/ and does the shop's work on its own
// data file <dataFolder>/shop.xml (an XML DataSet with its schema), loaded and saved on every call.
// CheckLicensKey stands in for the licence server: it always refuses with a SOAP fault.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ObrodexWebStub
{
    /// <summary>
    /// Main copies shop-seed.xml to shop.xml only when shop.xml does not exist yet, then serves
    /// requests one at a time. Answer takes the first element of the SOAP body as the operation and
    /// reads its parameter into a DataSet. It then routes by name: Set operations go to Store
    /// through SetOperations, UpdateOrderData goes to UpdateOrderStates, SetReceivedOrders sets the
    /// Received flag of OBRODEXOrder rows, GetOrders reads those not yet Received, and other Get
    /// operations copy the table named after "Get". The data file is rewritten only when the shop
    /// has changes, and an exception while answering is printed and sent back as a soap:Server
    /// fault.
    /// </summary>
    internal static class Program
    {
        private const string Ns = "http://obrodex.example/webservice/";
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>
        /// For each Set operation: the shop's table, then the Result columns, each "Result=Input"
        /// or one name for both. The input columns named here are the row's key.
        /// </summary>
        private static readonly Dictionary<string, string[]> SetOperations = new Dictionary<string, string[]>
        {
            { "SetProductGroup", new[] { "OBRODEXProductGroup", "ID=ProductCategoryNumber", "LanguageID" } },
            { "SetProduct", new[] { "OBRODEXProduct", "ID=ProductNumber", "LanguageID" } },
            { "SetStock", new[] { "OBRODEXStock", "ID=ProductNumber" } },
            { "SetB2BGroup", new[] { "DWIB2BGroup", "ID=B2BGroupID" } },
            { "SetPrice", new[] { "OBRODEXPrice", "ID=ProductNumber", "Amount", "CurrencyID", "B2BGroupNumber" } },
            { "SetCustomergroup", new[] { "OBRODEXCustomerGroup", "ID=GroupNumber", "GroupNumber", "LanguageID" } },
            { "SetCustomer", new[] { "OBRODEXCustomer", "ID=Number" } },
            { "SetProductVariantGroup", new[] { "OBRODEXProductVariantGroup", "ID=GroupName", "GroupName", "LanguageID" } },
            { "SetProductVariant", new[] { "OBRODEXProductVariant", "ID=GroupName", "GroupName", "LanguageID", "VariantName" } },
            { "SetProductGroupRelation", new[] { "OBRODEXProductGroupRelation", "ID=ProductNumber", "ProdRelCatNumber=CategoryNumber" } },
            { "SetProductVariantGroupRelation", new[] { "OBRODEXProductVariantGroupRelation", "ID=GroupName", "GroupName", "LanguageID", "ProductNumber" } },
            { "SetVariantRelation", new[] { "OBRODEXVariantRelation", "ID=GroupName", "GroupName", "LanguageID", "VariantName", "ProductNumber" } },
            { "SetProductRelated", new[] { "OBRODEXProductRelated", "ID=ProductNumber", "ProductNumber", "ProductRelNumber=RelatedProductNumber" } },
            { "SetProductSegments", new[] { "OBRODEXProductSegments", "ID=ProductNumber", "SegmentNumber=ProductSegmentNumber" } },
            { "SetProductCatSegments", new[] { "OBRODEXProductGroupSegments", "ID=ProductCategoryNumber", "SegmentNumber" } },
            { "SetProductMedia", new[] { "ProductMedia", "Url", "ProductNumber", "LanguageId" } },
            { "SetProductFee", new[] { "ProductFee", "Id", "LanguageId" } }
        };

        private static string dataFile;

        private static void Main()
        {
            string folder = Path.GetFullPath(ConfigurationManager.AppSettings["dataFolder"]);
            Directory.CreateDirectory(folder);
            dataFile = Path.Combine(folder, "shop.xml");
            if (!File.Exists(dataFile))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "shop-seed.xml"), dataFile);
            }
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", ConfigurationManager.AppSettings["port"]));
            listener.Start();
            Console.WriteLine("Listening on {0}, data file {1}", listener.Prefixes.First(), dataFile);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    WriteFault(context.Response, "soap:Server", ex.Message);
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            var request = new XmlDocument();
            request.Load(context.Request.InputStream);
            var ns = new XmlNamespaceManager(request.NameTable);
            ns.AddNamespace("soap", SoapNs);
            var operation = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
            string name = operation.LocalName;
            Console.WriteLine("{0:T} {1}", DateTime.Now, name);
            if (name == "CheckLicensKey")
            {
                WriteFault(context.Response, "soap:Client", "The licence key is not valid.");
                return;
            }

            DataSet shop = new DataSet();
            shop.ReadXml(dataFile, XmlReadMode.ReadSchema);
            shop.AcceptChanges();
            DataSet input = null;
            var parameter = operation.FirstChild as XmlElement;
            if (parameter != null && name != "IsAlive")
            {
                input = (DataSet)new XmlSerializer(typeof(DataSet), new XmlRootAttribute(parameter.LocalName) { Namespace = Ns })
                    .Deserialize(new XmlNodeReader(parameter));
            }

            object result = null;
            if (SetOperations.ContainsKey(name))
            {
                result = Store(shop, SetOperations[name], input.Tables[0], name == "SetProductMedia" || name == "SetProductFee");
            }
            else if (name == "UpdateOrderData")
            {
                result = UpdateOrderStates(shop, input.Tables[0]);
            }
            else if (name == "SetReceivedOrders")
            {
                foreach (DataRow row in input.Tables["Orders"].Rows)
                {
                    foreach (DataRow order in shop.Tables["OBRODEXOrder"].Select("OrderID = " + int.Parse(row["OrderID"].ToString())))
                    {
                        order["Received"] = true;
                    }
                }
            }
            else if (name == "GetOrders")
            {
                var orders = shop.Clone();
                foreach (DataRow order in shop.Tables["OBRODEXOrder"].Select("Received = false"))
                {
                    orders.Tables["OBRODEXOrder"].ImportRow(order);
                    foreach (DataRow line in order.GetChildRows("OrderLine"))
                    {
                        orders.Tables["OrderLine"].ImportRow(line);
                    }
                }
                result = orders;
            }
            else if (name.StartsWith("Get"))
            {
                // GetLanguage, GetCurrency, GetCountry, GetUnit and GetCustomSettings.
                var answer = new DataSet();
                answer.Tables.Add(shop.Tables[name.Substring(3)].Copy());
                result = answer;
            }
            else if (name == "IsAlive")
            {
                result = true;
            }
            else if (name != "OperationInit" && name != "OperationCompleted")
            {
                WriteFault(context.Response, "soap:Client", "Unknown operation " + name);
                return;
            }
            if (shop.HasChanges())
            {
                shop.WriteXml(dataFile, XmlWriteMode.WriteSchema);
            }
            WriteAnswer(context.Response, name, result);
        }

        /// <summary>
        /// Stores, updates or deletes each row by its key and JobAction ("DELETE" deletes, any other
        /// value stores), and answers one Result row for each input row, or for media and fees one
        /// ActionResult row.
        /// </summary>
        private static DataSet Store(DataSet shop, string[] spec, DataTable input, bool actionResult)
        {
            DataTable table = shop.Tables[spec[0]] ?? shop.Tables.Add(spec[0]);
            var columns = spec.Skip(1).Select(s => s.Split('=')).ToList();
            var keys = columns.Select(c => c.Last()).Distinct().ToList();
            var answer = new DataSet();
            DataTable result = answer.Tables.Add(actionResult ? "ActionResult" : "Result");
            foreach (var column in columns)
            {
                result.Columns.Add(column.First(), input.Columns.Contains(column.Last()) ? input.Columns[column.Last()].DataType : typeof(string));
            }
            result.Columns.Add(actionResult ? "Success" : "ACTION", actionResult ? typeof(bool) : typeof(string));
            result.Columns.Add("Message");
            foreach (DataColumn column in input.Columns)
            {
                if (column.ColumnName != "JobAction" && !table.Columns.Contains(column.ColumnName))
                {
                    table.Columns.Add(column.ColumnName, column.DataType);
                }
            }
            foreach (DataRow row in input.Rows)
            {
                DataRow answerRow = result.NewRow();
                foreach (var column in columns)
                {
                    answerRow[column.First()] = input.Columns.Contains(column.Last()) ? row[column.Last()] : DBNull.Value;
                }
                string action;
                if (keys.Any(k => !input.Columns.Contains(k) || row[k] == DBNull.Value || row[k].ToString().Trim().Length == 0))
                {
                    action = "MISSING KEY";
                }
                else
                {
                    DataRow existing = table.Rows.Cast<DataRow>().FirstOrDefault(r => keys.All(k => r[k].ToString() == row[k].ToString()));
                    bool delete = input.Columns.Contains("JobAction") && row["JobAction"].ToString().Trim().ToUpperInvariant() == "DELETE";
                    if (delete)
                    {
                        if (existing != null)
                        {
                            existing.Delete();
                        }
                        action = "DELETED";
                    }
                    else
                    {
                        action = existing == null ? "INSERT" : "UPDATED";
                        DataRow target = existing ?? table.NewRow();
                        foreach (DataColumn column in input.Columns)
                        {
                            if (column.ColumnName != "JobAction")
                            {
                                target[column.ColumnName] = row[column];
                            }
                        }
                        if (existing == null)
                        {
                            table.Rows.Add(target);
                        }
                    }
                }
                if (actionResult)
                {
                    answerRow["Success"] = action != "MISSING KEY";
                }
                else
                {
                    answerRow["ACTION"] = action;
                }
                answerRow["Message"] = action;
                result.Rows.Add(answerRow);
            }
            return answer;
        }

        private static DataSet UpdateOrderStates(DataSet shop, DataTable input)
        {
            var answer = new DataSet();
            DataTable result = answer.Tables.Add("Result");
            result.Columns.Add("ID", typeof(int));
            result.Columns.Add("ACTION");
            foreach (DataRow row in input.Rows)
            {
                int orderId = Convert.ToInt32(row["OrderID"]);
                DataRow[] orders = shop.Tables["OBRODEXOrder"].Select("OrderID = " + orderId);
                foreach (DataRow order in orders)
                {
                    order["OrderStateID"] = row["OrderStateID"];
                }
                result.Rows.Add(orderId, orders.Length > 0 ? "UPDATED" : "NOT FOUND");
            }
            return answer;
        }

        private static void WriteAnswer(HttpListenerResponse response, string name, object result)
        {
            using (var body = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(body, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    writer.WriteStartElement("soap", "Envelope", SoapNs);
                    writer.WriteStartElement("soap", "Body", SoapNs);
                    writer.WriteStartElement(name + "Response", Ns);
                    if (result is DataSet)
                    {
                        var none = new XmlSerializerNamespaces();
                        none.Add(string.Empty, string.Empty);
                        new XmlSerializer(typeof(DataSet), new XmlRootAttribute(name + "Result") { Namespace = Ns })
                            .Serialize(writer, result, none);
                    }
                    else if (result != null)
                    {
                        writer.WriteElementString(name + "Result", Ns, XmlConvert.ToString((bool)result));
                    }
                    writer.WriteEndDocument();
                }
                Send(response, 200, body.ToArray());
            }
        }

        private static void WriteFault(HttpListenerResponse response, string code, string message)
        {
            string fault = string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"{0}\"><soap:Body><soap:Fault>"
                + "<faultcode>{1}</faultcode><faultstring>{2}</faultstring></soap:Fault></soap:Body></soap:Envelope>",
                SoapNs, code, System.Security.SecurityElement.Escape(message));
            Send(response, 500, Encoding.UTF8.GetBytes(fault));
        }

        private static void Send(HttpListenerResponse response, int status, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = "text/xml; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
