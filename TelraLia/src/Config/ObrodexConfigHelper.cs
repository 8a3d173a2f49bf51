/*
 * Static helpers that read and write typed values in child elements or attributes of a settings
 * node, used by DatabaseSettings, LogSettings and NoneMSDBSettings. Each getter selects with an
 * XPath relative to the given node and falls back to a default when the node or attribute is
 * absent. Each setter writes text into an existing node or attribute and does nothing when it is
 * absent, so no XML is ever created here. A null node makes each of them throw
 * NullReferenceException.
 */
using System;
using System.Xml;
using System.Globalization;

namespace TelraLia.Config
{
    internal class ObrodexConfigHelper
    {
        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private ObrodexConfigHelper()
        {
        }


        public static String GetStringValue(XmlNode pNode, String pXPath)
        {
            return GetStringValue(pNode, pXPath, null);
        }

        public static String GetStringValue(XmlNode pNode, String pXPath, String pDefaultValue)
        {
            var node = pNode.SelectSingleNode(pXPath);
            // A null default becomes String.Empty, so a missing node never yields null.
            var result = pDefaultValue ?? String.Empty;
            if (node == null)
            {
                return result;
            }
            // An existing but empty element returns an empty string, not the default.
            return node.InnerText;
        }

        public static void SetStringValue(XmlNode pNode, String pXPath, String pValue)
        {
            var node = pNode.SelectSingleNode(pXPath);
            if (node != null)
            {
                node.InnerText = pValue;
            }
        }


        public static Boolean GetBooleanValue(XmlNode pNode, String pXPath, Boolean pDefaultValue)
        {
            var node = pNode.SelectSingleNode(pXPath);
            var result = pDefaultValue;
            if (node != null)
            {
                // TryParse accepts true or false in any case and with surrounding whitespace; on
                // failure it sets result to false, overwriting the default, so with a default of
                // true the text yes reads as false.
                Boolean.TryParse(node.InnerText, out result);
            }
            return result;
        }

        public static void SetBooleanValue(XmlNode pNode, String pXPath, Boolean pValue)
        {
            var node = pNode.SelectSingleNode(pXPath);
            if (node != null)
            {
                // Boolean ToString gives True or False, and lowercasing stores true or false.
                node.InnerText = pValue.ToString().ToLower();
            }
        }



        public static Decimal GetDecimalValue(XmlNode pNode, String pXPath, Decimal pDefaultValue)
        {
            var node = pNode.SelectSingleNode(pXPath);
            var result = pDefaultValue;
            if (node != null)
            {
                // Parsed with the invariant culture that SetDecimalValue writes with; a failed
                // parse yields 0, not the default.
                Decimal.TryParse(node.InnerText, NumberStyles.Number, CultureInfo.InvariantCulture, out result);
            }
            return result;
        }

        public static void SetDecimalValue(XmlNode pNode, String pXPath, Decimal pValue)
        {
            var node = pNode.SelectSingleNode(pXPath);
            if (node != null)
            {
                node.InnerText = pValue.ToString(CultureInfo.InvariantCulture);
            }
        }



        public static Int32 GetIntValue(XmlNode pNode, String pXPath, Int32 pDefaultValue)
        {
            var node = pNode.SelectSingleNode(pXPath);
            var result = pDefaultValue;
            if (node != null)
            {
                // Parses with the current culture; on failure result becomes 0 whatever the
                // default, so the text 12.5 reads as 0.
                Int32.TryParse(node.InnerText, out result);
            }
            return result;
        }

        public static void SetIntValue(XmlNode pNode, String pXPath, Int32 pValue)
        {
            var node = pNode.SelectSingleNode(pXPath);
            if (node != null)
            {
                // Written with the invariant culture, so the text never depends on the machine's
                // number settings.
                node.InnerText = pValue.ToString(CultureInfo.InvariantCulture);
            }
        }


        public static Boolean GetAttributeBooleanValue(XmlNode pNode, String pAttributeName)
        {
            // Indexing Attributes by name returns null for an absent attribute, which then reads
            // as false; text that is not true or false also reads as false.
            var attr = pNode.Attributes[pAttributeName];
            var result = false;
            if (attr != null)
            {
                Boolean.TryParse(attr.Value, out result);
            }
            return result;
        }

        public static void SetAttributeBooleanValue(XmlNode pNode, String pAttributeName, Boolean pValue)
        {
            var attr = pNode.Attributes[pAttributeName];
            if (attr != null)
            {
                attr.Value = pValue.ToString().ToLower();
            }
        }



        /// <summary>
        /// Shorthand for the attribute named checked, with the same false fallback.
        /// </summary>
        public static Boolean GetCheckedAttributeValue(XmlNode pNode)
        {
            return GetAttributeBooleanValue(pNode, "checked");
        }

        public static void SetCheckedAttributeValue(XmlNode pNode, Boolean pValue)
        {
            SetAttributeBooleanValue(pNode, "checked", pValue);
        }
    }
}
