/*
 * Enumerates two B2B group fields, name and description, numbered 0 and 1 in declaration order.
 */
namespace TelraLia.Config
{
    public enum B2BGroupField
    {
        B2BGroupName,
        B2BGroupDescription
    }
}
