/*
 * Wraps the XML settings of one database table and reads or writes its update flags.
 * TableSettingsBase holds the table's node and exposes a table-wide Update flag, plus helpers that
 * find a field element by name beneath that node. Each derived class binds one flag property per
 * field to a member of a field enum. Classes with no properties of their own carry only the
 * table-wide flag. All reads and writes pass the held node to ObrodexConfigHelper, so they act on
 * the document that node belongs to.
 */
using System;
using System.Xml;

namespace TelraLia.Config
{
    /// <summary>
    /// Subclasses pass in the table element from the settings file; the reference is kept, so flag
    /// changes act on that element inside its document.
    /// </summary>
    public abstract class TableSettingsBase
    {
        /// <summary>
        /// Searches all descendants of the table node, not only its direct children, so a field
        /// element nested deeper still matches; {0} receives the field name.
        /// </summary>
        private const string NameAttributeXPathFormatStr = "descendant::field[@name='{0}']";

        protected TableSettingsBase(XmlNode settingsNode)
        {
            // Rejects null at once, so every member below can use SettingsNode without a check.
            if (settingsNode == null) throw new ArgumentNullException("settingsNode");
            SettingsNode = settingsNode;
        }

        public XmlNode SettingsNode { get; private set; }

        protected virtual string NameAttributeXPathFormatString { get { return NameAttributeXPathFormatStr; } }

        /// <summary>
        /// Table-wide flag stored on the table node itself, separate from the per-field flags
        /// below.
        /// </summary>
        public bool Update
        {
            get
            {
                return ObrodexConfigHelper.GetCheckedAttributeValue(SettingsNode);
            }
            set
            {
                ObrodexConfigHelper.SetCheckedAttributeValue(SettingsNode, value);
            }
        }

        /// <summary>
        /// A field with no element in the file counts as enabled: a missing node returns true, and
        /// the helper is not called. For example, ProductMediaTableSettings over the default
        /// settings, which add no field elements for that table, reports true for all three of its
        /// flags.
        /// </summary>
        protected bool GetUpdateFieldValue<T>(T fieldName)
        {
            var node = GetFieldXmlNode(fieldName);
            return node == null || ObrodexConfigHelper.GetCheckedAttributeValue(node);
        }

        /// <summary>
        /// Mirror of the getter: a missing field element is not created, so setting its flag does
        /// nothing and the getter keeps returning true.
        /// </summary>
        protected void SetUpdateFieldValue<T>(T fieldName, bool value)
        {
            var node = GetFieldXmlNode(fieldName);
            if (node == null) return;
            ObrodexConfigHelper.SetCheckedAttributeValue(node, value);
        }

        private XmlNode GetFieldXmlNode<T>(T nameAttribute)
        {
            return SettingsNode.SelectSingleNode(string.Format(NameAttributeXPathFormatStr, nameAttribute));
        }
    }

    public class B2BGroupTableSettings : TableSettingsBase
    {
        public B2BGroupTableSettings(XmlNode pNode)
            : base(pNode)
        {
        }

        /// <summary>
        /// Each property maps one field enum member to its flag, so the member name must match the
        /// field element's name attribute in the file.
        /// </summary>
        public bool UpdateName { get { return GetUpdateFieldValue(B2BGroupField.B2BGroupName); } set { SetUpdateFieldValue(B2BGroupField.B2BGroupName, value); } }
        public bool UpdateDescription { get { return GetUpdateFieldValue(B2BGroupField.B2BGroupDescription); } set { SetUpdateFieldValue(B2BGroupField.B2BGroupDescription, value); } }
    }

    public class ProductFeeTableSettings : TableSettingsBase
    {
        public ProductFeeTableSettings(XmlNode pNode)
            : base(pNode)
        {
        }

        public bool UpdateB2BGroupId { get { return GetUpdateFieldValue(ProductFeeField.B2BGroupId); } set { SetUpdateFieldValue(ProductFeeField.B2BGroupId, value); } }
        public bool UpdateFeeName { get { return GetUpdateFieldValue(ProductFeeField.FeeName); } set { SetUpdateFieldValue(ProductFeeField.FeeName, value); } }
        public bool UpdateFeeNumber { get { return GetUpdateFieldValue(ProductFeeField.FeeNumber); } set { SetUpdateFieldValue(ProductFeeField.FeeNumber, value); } }
        public bool UpdateAmount { get { return GetUpdateFieldValue(ProductFeeField.Amount); } set { SetUpdateFieldValue(ProductFeeField.Amount, value); } }
        public bool UpdateIsPercent { get { return GetUpdateFieldValue(ProductFeeField.IsPercent); } set { SetUpdateFieldValue(ProductFeeField.IsPercent, value); } }
        public bool UpdateAddVat { get { return GetUpdateFieldValue(ProductFeeField.AddVat); } set { SetUpdateFieldValue(ProductFeeField.AddVat, value); } }
        public bool UpdateRelatedCountryId { get { return GetUpdateFieldValue(ProductFeeField.RelatedCountryId); } set { SetUpdateFieldValue(ProductFeeField.RelatedCountryId, value); } }
        public bool UpdateRelatedProductNumber { get { return GetUpdateFieldValue(ProductFeeField.RelatedProductNumber); } set { SetUpdateFieldValue(ProductFeeField.RelatedProductNumber, value); } }
    }

    public class ProductMediaTableSettings : TableSettingsBase
    {
        public ProductMediaTableSettings(XmlNode pNode)
            : base(pNode)
        {
        }

        public bool UpdateThumbUrl { get { return GetUpdateFieldValue(ProductMediaField.ThumbUrl); } set { SetUpdateFieldValue(ProductMediaField.ThumbUrl, value); } }
        public bool UpdateLink { get { return GetUpdateFieldValue(ProductMediaField.Link); } set { SetUpdateFieldValue(ProductMediaField.Link, value); } }
        public bool UpdateAltText { get { return GetUpdateFieldValue(ProductMediaField.AltText); } set { SetUpdateFieldValue(ProductMediaField.AltText, value); } }
    }

    /// <summary>
    /// Table-wide Update flag only; no field flags.
    /// </summary>
    public class ProductVariantGroupRelationTableSettings : TableSettingsBase
    {
        public ProductVariantGroupRelationTableSettings(XmlNode pNode)
            : base(pNode)
        {
        }
    }

    public class ProductRelatedTableSettings : TableSettingsBase
    {
        public ProductRelatedTableSettings(XmlNode pNode)
            : base(pNode)
        {
        }
    }

    public class ProductVariantTableSettings : TableSettingsBase
    {
        public ProductVariantTableSettings(XmlNode pNode)
            : base(pNode)
        {
        }
    }

    public class VariantRelationTableSettings : TableSettingsBase
    {
        public VariantRelationTableSettings(XmlNode pNode)
            : base(pNode)
        {
        }
    }

    public class ProductGroupSegmentTableSettings : TableSettingsBase
    {
        public ProductGroupSegmentTableSettings(XmlNode pNode)
            : base(pNode)
        {
        }
    }

    public class ProductSegmentTableSettings : TableSettingsBase
    {
        public ProductSegmentTableSettings(XmlNode pNode)
            : base(pNode)
        {
        }
    }

    public class OrderTableSettings : TableSettingsBase
    {
        public OrderTableSettings(XmlNode pNode)
            : base(pNode)
        {
        }
    }

    public class StockTableSettings : TableSettingsBase
    {
        public StockTableSettings(XmlNode pNode)
            : base(pNode)
        {
        }
    }
}
