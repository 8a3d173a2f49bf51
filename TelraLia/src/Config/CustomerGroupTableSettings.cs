/*
 * Exposes two boolean switches, one per customer group column, each read and written through the
 * base class's generic update-field helpers keyed by a CustomerGroupField member; the XML node
 * goes straight to the base constructor.
 */
using System.Xml;

namespace TelraLia.Config
{
    public class CustomerGroupTableSettings : TableSettingsBase
    {
        public CustomerGroupTableSettings( XmlNode pNode )
            : base( pNode ) 
        {}

        public bool UpdateGroupName
        {
            get{ return GetUpdateFieldValue<CustomerGroupField>( CustomerGroupField.GroupName ); }
            set{ SetUpdateFieldValue<CustomerGroupField>( CustomerGroupField.GroupName, value ); }
        }

        public bool UpdateIsDefault
        {
            get{ return GetUpdateFieldValue<CustomerGroupField>( CustomerGroupField.IsDefault ); }
            set{ SetUpdateFieldValue<CustomerGroupField>( CustomerGroupField.IsDefault, value ); }
        }
    }
}
