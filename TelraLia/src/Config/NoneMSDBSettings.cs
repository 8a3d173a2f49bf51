/*
 * Exposes an enable flag, a pair of identifier delimiters and a select keyword, all stored as
 * child elements of one XML node, with reads and writes going straight to that node through
 * ObrodexConfigHelper. DatabaseSettings builds it from its noneMSDBMS child, and the constructor
 * throws when that child is missing. Setters aimed at a missing child element change nothing.
 */
using System;
using System.Xml;

namespace TelraLia.Config
{
    public class NoneMSDBSettings
    {
        private readonly XmlNode node;


        public NoneMSDBSettings(XmlNode pNode)
        {
            if (pNode == null)
            {
                throw new ArgumentNullException("pNode", "Invalid parameter value.");
            }
            node = pNode;
        }


        public Boolean Enabled
        {
            get
            {
                // A missing element or text other than true or false gives false.
                return ObrodexConfigHelper.GetBooleanValue(node, "enabled", false);
            }
            set
            {
                ObrodexConfigHelper.SetBooleanValue(node, "enabled", value);
            }
        }

        public String DelimiterIdentifierStart
        {
            get
            {
                // The [ default is returned only when the element is missing; an empty element
                // gives an empty string.
                return ObrodexConfigHelper.GetStringValue(node, "delimiterIdentifierStart", "[");
            }
            set
            {
                ObrodexConfigHelper.SetStringValue(node, "delimiterIdentifierStart", value);
            }
        }

        public String DelimiterIdentifierEnd
        {
            get
            {
                return ObrodexConfigHelper.GetStringValue(node, "delimiterIdentifierEnd", "]");
            }
            set
            {
                ObrodexConfigHelper.SetStringValue(node, "delimiterIdentifierEnd", value);
            }
        }

        public String SelectIdentifier
        {
            get
            {
                // As with the delimiters, TOP is used only when the element is absent, not when it
                // is empty.
                return ObrodexConfigHelper.GetStringValue(node, "selectIdentifier", "TOP");
            }
            set
            {
                ObrodexConfigHelper.SetStringValue(node, "selectIdentifier", value);
            }
        }
    }
}
