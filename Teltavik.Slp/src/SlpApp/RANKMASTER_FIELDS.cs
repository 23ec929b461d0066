/*
 * Numbers the rank-master fields: number and name, then five weight limits at 2 to 6 and five unit
 * prices at 7 to 11, with END at 12.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum RANKMASTER_FIELDS : int
    {
        RANKMASTER_NO,
        RANKMASTER_NAME,
        WEIGHT_LIMIT1,
        WEIGHT_LIMIT2,
        WEIGHT_LIMIT3,
        WEIGHT_LIMIT4,
        WEIGHT_LIMIT5,
        /// <summary>
        /// UNIT_PRICE1 is 7 and WEIGHT_LIMIT1 is 2, so price n always sits five places after limit
        /// n.
        /// </summary>
        UNIT_PRICE1,
        UNIT_PRICE2,
        UNIT_PRICE3,
        UNIT_PRICE4,
        UNIT_PRICE5,
        RANKMASTER_FIELDS_END
    }
}
