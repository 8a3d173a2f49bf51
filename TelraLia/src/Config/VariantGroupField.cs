/*
 * Enumerates ten variant group fields, numbered 0 to 9, covering free-text variant settings and
 * the configurator flag.
 */
namespace TelraLia.Config
{
    public enum VariantGroupField
    {
        FreeTextVariant,
        SortOrder,
        SelectText,
        FreetextDefaultValue,
        FreetextMinValue,
        FreetextMaxValue,
        FreetextRegExValPattern,
        FreetextValFailedText,
        FreetextReadOnly,
        IsProductConfigurator
    }
}
