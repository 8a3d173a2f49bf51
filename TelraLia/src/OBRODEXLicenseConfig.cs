using System;
using System.Xml;


namespace TelraLia
{
    /// <summary>
    /// Licence key file for the installed service in the numbered folder under services. A missing
    /// or malformed file is replaced in memory by an empty skeleton, which is written only on Save.
    /// </summary>
    public class OBRODEXLicenseConfig
    {
        private XmlNode keyNode;
        private XmlDocument licenseFile;

        private readonly Int32 directoryNum;
        private readonly String licensefilePath = "";

        public OBRODEXLicenseConfig(Int32 installedItems)
        {
            // installedItems selects the folder, e.g. 2 gives
            // BaseDirectory\services\2\obrodex-license.lic.
            licensefilePath = AppDomain.CurrentDomain.BaseDirectory + "services\\" + installedItems + "\\obrodex-license.lic";
            try
            {
                licenseFile = new XmlDocument();
                // Disables external entity and DTD resolution while loading.
                licenseFile.XmlResolver = null;
                licenseFile.Load(licensefilePath);
                XmlNode root = licenseFile.DocumentElement;
                keyNode = root.SelectSingleNode("OBRODEXLicenseKey");
                if (null == keyNode)
                {
                    // A file without a OBRODEXLicenseKey element is treated like a load failure, which
                    // leads to the defaults below.
                    throw new Exception();
                }
            }
            catch
            {
                LoadDefaults();
            }
            finally
            {
                // Runs on success and on failure, so DirectoryNum is always set.
                directoryNum = installedItems;
            }
        }

        public String License
        {
            get
            {
                try
                {
                    // keyNode is non-null after construction unless LoadDefaults itself failed.
                    // The catch only covers that case.
                    return keyNode.InnerText;
                }
                catch
                {
                    License = "info@vendor.example";
                }
                return keyNode.InnerText;
            }
            set
            {
                keyNode.InnerText = value;
            }
        }

        private void LoadDefaults()
        {
            try
            {
                licenseFile = new XmlDocument();
                XmlNode rootNode = licenseFile.CreateElement("OBRODEX");
                keyNode = licenseFile.CreateElement("OBRODEXLicenseKey");
                rootNode.AppendChild(keyNode);
                licenseFile.AppendChild(rootNode);
            }
            catch
            {
            }
        }

        /// <summary>
        /// If the first save fails, the document is rebuilt empty and saved again. This discards
        /// the current key, and a second failure propagates.
        /// </summary>
        public void Save()
        {
            try
            {
                licenseFile.Save(licensefilePath);
            }
            catch
            {
                LoadDefaults();
                licenseFile.Save(licensefilePath);
            }
        }

        public Int32 DirectoryNum
        {
            get
            {
                return directoryNum;
            }
        }
    }
}
