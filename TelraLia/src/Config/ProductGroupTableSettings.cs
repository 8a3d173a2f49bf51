/*
 * Gives each product group column a boolean switch backed by TableSettingsBase: the constructor
 * passes the XML node up, and every property forwards to the base getter or setter with a
 * ProductGroupField member.
 */
using System.Xml;

namespace TelraLia.Config
{
    public class ProductGroupTableSettings : TableSettingsBase
    {
        public ProductGroupTableSettings( XmlNode pNode )
            : base( pNode )
        {}

        public bool UpdateProductCatName
        {
            get{ return GetUpdateFieldValue<ProductGroupField>( ProductGroupField.ProductCatName ); }
            set{ SetUpdateFieldValue<ProductGroupField>( ProductGroupField.ProductCatName, value ); }
        }
        /// <summary>
        /// UpdateHidden and UpdateSortOrder share names with properties on the product settings,
        /// but these are keyed by ProductGroupField, so setting one here does not touch the product
        /// switch.
        /// </summary>
        public bool UpdateHidden
        {
            get{ return GetUpdateFieldValue<ProductGroupField>( ProductGroupField.Hidden ); }
            set{ SetUpdateFieldValue<ProductGroupField>( ProductGroupField.Hidden, value ); }
        }
        public bool UpdateSortOrder
        {
            get{ return GetUpdateFieldValue<ProductGroupField>( ProductGroupField.SortOrder ); }
            set{ SetUpdateFieldValue<ProductGroupField>( ProductGroupField.SortOrder, value ); }
        }
        public bool UpdateProductCatLink
        {
            get{ return GetUpdateFieldValue<ProductGroupField>( ProductGroupField.ProductCatLink ); }
            set{ SetUpdateFieldValue<ProductGroupField>( ProductGroupField.ProductCatLink, value ); }
        }
        public bool UpdateProductCatDescription
        {
            get{ return GetUpdateFieldValue<ProductGroupField>( ProductGroupField.ProductCatDescription ); }
            set{ SetUpdateFieldValue<ProductGroupField>( ProductGroupField.ProductCatDescription, value ); }
        }
        /// <summary>
        /// ParentCategoryNumber is switched apart from the name, link and description members, so
        /// each can be enabled alone.
        /// </summary>
        public bool UpdateParentCategoryNumber
        {
            get{ return GetUpdateFieldValue<ProductGroupField>( ProductGroupField.ParentCategoryNumber ); }
            set{ SetUpdateFieldValue<ProductGroupField>( ProductGroupField.ParentCategoryNumber, value ); }
        }
    }
}
