/*
 * Loads the service's XML config file from the numbered services folder and exposes the value
 * attribute of the first appSettings/add element as URL. Any load problem, including a missing add
 * element, replaces the document with an in-memory skeleton whose add element carries a fixed key
 * and a default URL; the file is written only when Save runs. The URL getter repairs a missing
 * value attribute the same way before reading it.
 */
using System;
using System.Xml;


namespace TelraLia
{
    public class OBRODEXServiceConfig
    {
        /// <summary>
        /// The add element whose value attribute holds the URL; it always belongs to serviceFile.
        /// </summary>
        private XmlNode urlNode;
        private XmlDocument serviceFile;

        private readonly Int32 directoryNum;
        private readonly String servicefilePath = "";

        public OBRODEXServiceConfig(Int32 itemsInstalled)
        {
            // The folder name is lowercase "services", as in the licence and config paths, so
            // all three name one folder on case-sensitive file systems too.
            servicefilePath = AppDomain.CurrentDomain.BaseDirectory + "services\\" + itemsInstalled + "\\obrodex-ws.exe.config";
            try
            {
                serviceFile = new XmlDocument();
                serviceFile.XmlResolver = null;
                serviceFile.Load(servicefilePath);
                XmlNode root = serviceFile.DocumentElement;
                // Picks the first add element under appSettings only; any later add elements are
                // ignored.
                urlNode = root.SelectSingleNode("appSettings/add");
                if (null == urlNode)
                {
                    // Caught just below, so the message never leaves the constructor; it only
                    // routes to the defaults.
                    throw new Exception("OBRODEXServiceConfig: Cannot read service url value.");
                }

            }
            catch
            {
                // Reached for a missing file, XML that is not well-formed, or a missing add
                // element.
                LoadDefaults();
            }
            finally
            {
                // Runs on both paths, so DirectoryNum always holds the folder number.
                directoryNum = itemsInstalled;
            }
        }

        public String URL
        {
            get
            {
                try
                {
                    return urlNode.Attributes["value"].Value;
                }
                catch
                {
                    // A missing value attribute makes the indexer return null and the read throw;
                    // the attributes are then appended and read again.
                    CreateAttributes();
                }
                return urlNode.Attributes["value"].Value;
            }
            set
            {
                // The value attribute must already exist, since the setter, unlike the getter,
                // does not create it.
                urlNode.Attributes["value"].Value = value;
            }
        }

        /// <summary>
        /// Attributes are created from serviceFile and must be appended to a node of that same
        /// document. Appending an attribute whose name already exists replaces the old one, so an
        /// existing key is overwritten. Any exception is swallowed.
        /// </summary>
        private void CreateAttributes()
        {
            try
            {
                var key_attr = serviceFile.CreateAttribute("key");
                key_attr.InnerText = "OBRODEX-WS.ObrodexWeb.ObrodexWebService";

                var value_attr = serviceFile.CreateAttribute("value");
                value_attr.InnerText = "http://obrodex01.vendor.example/shop5/2.050/OBRODEXWebService.asmx";

                if (urlNode != null)
                {
                    urlNode.Attributes.Append(key_attr);
                    urlNode.Attributes.Append(value_attr);
                }
            }
            catch
            {
            }
        }

        private void LoadDefaults()
        {
            try
            {
                // The document is replaced before urlNode is created from it, so CreateAttributes
                // works on nodes that belong to one document.
                serviceFile = new XmlDocument();
                XmlNode rootNode = serviceFile.CreateElement("configuration");
                XmlNode appNode = serviceFile.CreateElement("appSettings");
                urlNode = serviceFile.CreateElement("add");
                CreateAttributes();
                appNode.AppendChild(urlNode);
                rootNode.AppendChild(appNode);
                serviceFile.AppendChild(rootNode);
            }
            catch
            {
            }
        }

        /// <summary>
        /// If the first save fails, any in-memory edits are dropped by rebuilding the defaults, and
        /// a second failure propagates to the caller.
        /// </summary>
        public void Save()
        {
            try
            {
                serviceFile.Save(servicefilePath);
            }
            catch
            {
                LoadDefaults();
                serviceFile.Save(servicefilePath);
            }
        }

        /// <summary>
        /// The folder number passed to the constructor.
        /// </summary>
        public Int32 DirectoryNum
        {
            get
            {
                return directoryNum;
            }
        }
    }
}
