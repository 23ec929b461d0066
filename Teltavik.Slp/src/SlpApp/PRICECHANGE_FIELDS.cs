/*
 * Numbers the fields of a price-change record from 0 to 9, so PRICECHANGE_FIELDS_END, at 10,
 * equals the field count.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum PRICECHANGE_FIELDS : int
    {
        PRICECHANGE_NO,
        PRICECHANGE_NAME,
        REPEAT_TYPE,
        START_TIME,
        END_TIME,
        START_DAYS,
        END_DAYS,
        STATUS,
        LAST_SEND_TIME,
        LAST_RESULT,
        PRICECHANGE_FIELDS_END
    }
}
