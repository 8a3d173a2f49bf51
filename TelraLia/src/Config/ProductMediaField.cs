/*
 * Enumerates three product media fields: ThumbUrl 0, Link 1, AltText 2.
 */
namespace TelraLia.Config
{
    public enum ProductMediaField
    {
        ThumbUrl,
        Link,
        AltText
    }
}
