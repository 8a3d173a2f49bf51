/*
 * Turns an XML node into four boolean switches for price columns, each forwarded to the base
 * class's update-field helpers under a PriceField member; the class itself holds no state.
 */
using System.Xml;

namespace TelraLia.Config
{
    public class PriceTableSettings : TableSettingsBase
    {
        public PriceTableSettings( XmlNode pNode )
            : base( pNode )
        {}
        public bool UpdateUnitPrice
        {
            get{ return GetUpdateFieldValue<PriceField>( PriceField.UnitPrice ); }
            set{ SetUpdateFieldValue<PriceField>( PriceField.UnitPrice, value ); }
        }
        /// <summary>
        /// Avance is used as the enum member name as it stands; like the other switches, its getter
        /// and setter pass the same PriceField key.
        /// </summary>
        public bool UpdateAvance
        {
            get{ return GetUpdateFieldValue<PriceField>( PriceField.Avance ); }
            set{ SetUpdateFieldValue<PriceField>( PriceField.Avance, value ); }
        }
        public bool UpdateSpecialOfferPeriodID
        {
            get{ return GetUpdateFieldValue<PriceField>( PriceField.SpecialOfferPeriodID ); }
            set{ SetUpdateFieldValue<PriceField>( PriceField.SpecialOfferPeriodID, value ); }
        }
        public bool UpdateSpecialOfferPrice
        {
            get{ return GetUpdateFieldValue<PriceField>( PriceField.SpecialOfferPrice ); }
            set{ SetUpdateFieldValue<PriceField>( PriceField.SpecialOfferPrice, value ); }
        }
    }
}
