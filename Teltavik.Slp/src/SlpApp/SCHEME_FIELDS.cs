/*
 * Numbers the scheme fields: nine header fields at 0 to 8, then lot, GTIN and weight groups, then
 * two passport start positions, with SCHEME_FIELDS_END at 23.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum SCHEME_FIELDS : int
    {
        NO,
        NAME,
        RETAIN_LOT,
        PASSPORT_FORMAT_NO,
        ICON_NO,
        LIFE_OFFSET,
        WEIGHT_LIMIT_CTRL,
        DATE_LIMIT_CTRL,
        LOSS,
        /// <summary>
        /// Lot, GTIN and weight each take four fields in the same order, starting at 9, 13 and 17,
        /// so field k of a group is its base plus k.
        /// </summary>
        LOTNO_AICODE,
        LOTNO_STARTPOS,
        LOTNO_STOPPOS,
        LOTNO_MAXDIGIT,
        GTIN_AICODE,
        GTIN_STARTPOS,
        GTIN_STOPPOS,
        GTIN_MAXDIGIT,
        WEIGHT_AICODE,
        WEIGHT_STARTPOS,
        WEIGHT_STOPPOS,
        WEIGHT_MAXDIGIT,
        PASSPORTLOT_STARTPOSITION,
        PASSPORTGTIN_STARTPOSITION,
        SCHEME_FIELDS_END
    };
}
