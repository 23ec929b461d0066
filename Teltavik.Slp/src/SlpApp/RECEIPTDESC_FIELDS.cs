/*
 * Numbers three receipt-description fields 0 to 2, so RECEIPTDESC_FIELDS_END is 3.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum RECEIPTDESC_FIELDS : int
    {
        RECORD_NO,
        HEADER_TEXT,
        FOOTER_TEXT,
        RECEIPTDESC_FIELDS_END
    }
}
