/*
 * Numbers seven print-position fields 0 to 6, so PRINTPOSITION_FIELDS_END equals 7, the field
 * count.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum PRINTPOSITION_FIELDS : int
    {
        TRAY_NO,
        PRINTER_NO,
        PRINTPOSITION,
        X_OFFSET,
        Y_OFFSET,
        ORIENTATION,
        HEIGHT,
        PRINTPOSITION_FIELDS_END
    }
}
