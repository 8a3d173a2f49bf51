/*
 * Wraps an XML settings node in a set of boolean switches, one for each customer column. No
 * property keeps a value of its own: every getter and setter forwards to GetUpdateFieldValue or
 * SetUpdateFieldValue on TableSettingsBase, passing the CustomerField member whose name follows
 * the Update prefix. The node is handed unchanged to the base constructor, so the base alone
 * decides where the flags are read from and written to.
 */
using System.Xml;

namespace TelraLia.Config
{
    /// <summary>
    /// Adding a switch for a new column takes a CustomerField member plus a property pair like
    /// those below; getter and setter must name the same member, or a value set for one column
    /// would be read back from another.
    /// </summary>
    public class CustomerTableSettings : TableSettingsBase
    {
        /// <summary>
        /// Does no parsing or checking of its own; a null or malformed node is left for the base
        /// constructor to handle.
        /// </summary>
        public CustomerTableSettings( XmlNode pNode )
            : base( pNode )
        {}

        /// <summary>
        /// The generic type argument is CustomerField throughout, which keeps these flags apart
        /// from the similarly named ones on the product and group settings classes.
        /// </summary>
        public bool UpdateCompany
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.Company ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.Company, value ); }
        }
        public bool UpdateName
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.Name ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.Name, value ); }
        }
        /// <summary>
        /// Address and Address2 are two distinct CustomerField members, so each address line is
        /// switched on its own.
        /// </summary>
        public bool UpdateAddress
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.Address ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.Address, value ); }
        }
        public bool UpdateAddress2
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.Address2 ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.Address2, value ); }
        }
        public bool UpdateZipCode
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.ZipCode ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.ZipCode, value ); }
        }
        public bool UpdateCity
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.City ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.City, value ); }
        }
        /// <summary>
        /// CountryID, TypeID and LanguageID are switched exactly like the text columns; nothing
        /// here treats ID-style columns differently.
        /// </summary>
        public bool UpdateCountryID
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.CountryID ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.CountryID, value ); }
        }
        public bool UpdatePhone
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.Phone ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.Phone, value ); }
        }
        public bool UpdateFax
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.Fax ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.Fax, value ); }
        }
        public bool UpdateEmail
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.Email ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.Email, value ); }
        }
        public bool UpdateVATRegnum
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.VATRegnum ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.VATRegnum, value ); }
        }
        /// <summary>
        /// The five reserved-field switches map one-to-one to ReservedField1 through
        /// ReservedField5; the product settings expose ten, but this class has only these five.
        /// </summary>
        public bool UpdateReservedField1
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.ReservedField1 ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.ReservedField1, value ); }
        }
        public bool UpdateReservedField2
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.ReservedField2 ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.ReservedField2, value ); }
        }
        public bool UpdateReservedField3
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.ReservedField3 ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.ReservedField3, value ); }
        }
        public bool UpdateReservedField4
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.ReservedField4 ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.ReservedField4, value ); }
        }
        public bool UpdateReservedField5
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.ReservedField5 ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.ReservedField5, value ); }
        }
        /// <summary>
        /// The four B2B switches (flag, group number, username, password) are independent; enabling
        /// one does not imply the others, since each passes its own member.
        /// </summary>
        public bool UpdateIsB2BCustomer
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.IsB2BCustomer ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.IsB2BCustomer, value ); }
        }
        public bool UpdateB2BGroupNumber
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.B2BGroupNumber ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.B2BGroupNumber, value ); }
        }
        public bool UpdateB2BUsername
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.B2BUsername ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.B2BUsername, value ); }
        }
        /// <summary>
        /// Only a bool passes through this property; the password value itself never goes through
        /// this class.
        /// </summary>
        public bool UpdateB2BPassword
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.B2BPassword ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.B2BPassword, value ); }
        }
        public bool UpdateEAN
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.EAN ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.EAN, value ); }
        }
        public bool UpdateTypeID
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.TypeID ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.TypeID, value ); }
        }
        /// <summary>
        /// GroupNumber and B2BGroupNumber are separate members, so switching one leaves the other
        /// untouched.
        /// </summary>
        public bool UpdateGroupNumber
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.GroupNumber ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.GroupNumber, value ); }
        }
        public bool UpdateLanguageID
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.LanguageID ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.LanguageID, value ); }
        }
        /// <summary>
        /// DiscountTriggerPurchaseAmount, DiscountAmount and DiscountEnableFreeShipping each have
        /// their own switch; a caller wanting all three discount columns covered must set all
        /// three.
        /// </summary>
        public bool UpdateDiscountTriggerPurchaseAmount
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.DiscountTriggerPurchaseAmount ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.DiscountTriggerPurchaseAmount, value ); }
        }
        public bool UpdateDiscountAmount
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.DiscountAmount ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.DiscountAmount, value ); }
        }
        public bool UpdateDiscountEnableFreeShipping
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.DiscountEnableFreeShipping ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.DiscountEnableFreeShipping, value ); }
        }
        /// <summary>
        /// State is the last switch; a CustomerField member without a property pair in this class
        /// has no named switch here.
        /// </summary>
        public bool UpdateState
        {
            get{ return GetUpdateFieldValue<CustomerField>( CustomerField.State ); }
            set{ SetUpdateFieldValue<CustomerField>( CustomerField.State, value ); }
        }
    }
}
