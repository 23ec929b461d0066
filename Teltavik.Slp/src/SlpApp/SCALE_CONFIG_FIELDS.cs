/*
 * Declares two field numberings for scale-config records: the adjust form has 2 fields and the
 * full form has 4, and each ends in a member equal to its count.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum SCALE_CONFIG_ADJUST_FIELDS : int
    {
        CONFIG_NO,
        CONFIG_DATA,
        SCALE_CONFIG_FIELDS_END
    }
    public enum SCALE_CONFIG_FIELDS : int
    {
        CONFIG_NO,
        NAME,
        DATASET,
        /// <summary>
        /// CONFIG_DATA is 3 here but 1 in SCALE_CONFIG_ADJUST_FIELDS, so the same name indexes a
        /// different position in each enum.
        /// </summary>
        CONFIG_DATA,
        SCALE_CONFIG_FIELDS_END
    }
}
