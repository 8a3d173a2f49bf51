/*
 * Maps an XML node to boolean switches for variant group columns, each forwarded to
 * TableSettingsBase's generic update-field helpers under a VariantGroupField member; the class
 * adds no state or validation of its own.
 */
using System.Xml;

namespace TelraLia.Config
{
    public class VariantGroupTableSettings : TableSettingsBase
    {
        public VariantGroupTableSettings( XmlNode pNode )
            : base( pNode )
        {}

        public bool UpdateFreeTextVariant
        {
            get{ return GetUpdateFieldValue<VariantGroupField>( VariantGroupField.FreeTextVariant ); }
            set{ SetUpdateFieldValue<VariantGroupField>( VariantGroupField.FreeTextVariant, value ); }
        }
        /// <summary>
        /// UpdateSortOrder here is keyed by VariantGroupField, so it is independent of the sort
        /// order switches on the product and product group settings.
        /// </summary>
        public bool UpdateSortOrder
        {
            get{ return GetUpdateFieldValue<VariantGroupField>( VariantGroupField.SortOrder ); }
            set{ SetUpdateFieldValue<VariantGroupField>( VariantGroupField.SortOrder, value ); }
        }
        public bool UpdateSelectText
        {
            get{ return GetUpdateFieldValue<VariantGroupField>( VariantGroupField.SelectText ); }
            set{ SetUpdateFieldValue<VariantGroupField>( VariantGroupField.SelectText, value ); }
        }
        /// <summary>
        /// The Freetext switches for default, minimum and maximum value are three keys; a caller
        /// wanting both bounds covered must set min and max separately.
        /// </summary>
        public bool UpdateFreetextDefaultValue
        {
            get{ return GetUpdateFieldValue<VariantGroupField>( VariantGroupField.FreetextDefaultValue ); }
            set{ SetUpdateFieldValue<VariantGroupField>( VariantGroupField.FreetextDefaultValue, value ); }
        }
        public bool UpdateFreetextMinValue
        {
            get{ return GetUpdateFieldValue<VariantGroupField>( VariantGroupField.FreetextMinValue ); }
            set{ SetUpdateFieldValue<VariantGroupField>( VariantGroupField.FreetextMinValue, value ); }
        }
        public bool UpdateFreetextMaxValue
        {
            get{ return GetUpdateFieldValue<VariantGroupField>( VariantGroupField.FreetextMaxValue ); }
            set{ SetUpdateFieldValue<VariantGroupField>( VariantGroupField.FreetextMaxValue, value ); }
        }
        /// <summary>
        /// FreetextRegExValPattern and FreetextValFailedText are distinct members; enabling the
        /// pattern switch does not enable the text switch.
        /// </summary>
        public bool UpdateFreetextRegExValPattern
        {
            get{ return GetUpdateFieldValue<VariantGroupField>( VariantGroupField.FreetextRegExValPattern ); }
            set{ SetUpdateFieldValue<VariantGroupField>( VariantGroupField.FreetextRegExValPattern, value ); }
        }
        public bool UpdateFreetextValFailedText
        {
            get{ return GetUpdateFieldValue<VariantGroupField>( VariantGroupField.FreetextValFailedText ); }
            set{ SetUpdateFieldValue<VariantGroupField>( VariantGroupField.FreetextValFailedText, value ); }
        }
        /// <summary>
        /// FreetextReadOnly uses a lowercase t like the other Freetext members, while
        /// UpdateFreeTextVariant uses FreeText; in both cases the property name matches its enum
        /// member exactly.
        /// </summary>
        public bool UpdateFreetextReadOnly
        {
            get{ return GetUpdateFieldValue<VariantGroupField>( VariantGroupField.FreetextReadOnly ); }
            set{ SetUpdateFieldValue<VariantGroupField>( VariantGroupField.FreetextReadOnly, value ); }
        }
        /// <summary>
        /// IsProductConfigurator is the last switch and, like the rest, only forwards to the base
        /// under its own key.
        /// </summary>
        public bool UpdateIsProductConfigurator
        {
            get{ return GetUpdateFieldValue<VariantGroupField>( VariantGroupField.IsProductConfigurator ); }
            set{ SetUpdateFieldValue<VariantGroupField>( VariantGroupField.IsProductConfigurator, value ); }
        }
    }
}
