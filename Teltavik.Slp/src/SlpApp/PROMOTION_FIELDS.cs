/*
 * Numbers eight promotion fields 0 to 7, so PROMOTION_FIELDS_END, at 8, gives their count.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum PROMOTION_FIELDS : int
    {
        PLU_NO,
        START_DATE,
        END_DATE,
        OLD_MARKDOWN_FLAG,
        MARKDOWN_FLAG,
        OLD_AMOUNT,
        AMOUNT,
        STATUS,
        PROMOTION_FIELDS_END
    }
}
