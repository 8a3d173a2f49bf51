/*
 * Enumerates two customer group fields, GroupName as 0 and IsDefault as 1.
 */
namespace TelraLia.Config
{
    public enum CustomerGroupField
    {
        GroupName,
        IsDefault
    }
}
