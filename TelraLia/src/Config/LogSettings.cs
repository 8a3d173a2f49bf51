/*
 * Wraps a log settings element whose error-logging flag, file path and maximum file size are read
 * from and written to child elements on each access through ObrodexConfigHelper; the constructor
 * rejects a null element.
 */
using System;
using System.Xml;

namespace TelraLia.Config
{
    public class LogSettings
    {
        private readonly XmlNode node;


        public LogSettings(XmlNode pNode)
        {
            if (pNode == null)
            {
                throw new ArgumentNullException("pNode", "Invalid parameter value.");
            }
            node = pNode;
        }


        public Boolean LogAllErrors
        {
            get
            {
                // A missing element or text other than true or false gives false.
                return ObrodexConfigHelper.GetBooleanValue(node, "logAllErrors", false);
            }
            set
            {
                ObrodexConfigHelper.SetBooleanValue(node, "logAllErrors", value);
            }
        }

        public String FilePath
        {
            get
            {
                // Empty string when the filePath element is missing.
                return ObrodexConfigHelper.GetStringValue(node, "filePath");
            }
            set
            {
                ObrodexConfigHelper.SetStringValue(node, "filePath", value);
            }
        }

        public Int32 FileMaxSize
        {
            get
            {
                // A missing element or non-integer text both give 0.
                return ObrodexConfigHelper.GetIntValue(node, "fileMaxSize", 0);
            }
            set
            {
                ObrodexConfigHelper.SetIntValue(node, "fileMaxSize", value);
            }
        }
    }
}
