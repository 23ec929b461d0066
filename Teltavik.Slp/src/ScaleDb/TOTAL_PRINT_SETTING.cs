/*
 * Numbers sixty-four print setting slots, 0 to 63, and closes with a marker one past the last, so
 * the marker works as the slot count or as an exclusive bound.
 */
using SlpSA = System.IO;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.ScaleDb
{
    #region AC3000 Defines
    /// <summary>
    /// Only the first name is pinned to 0; each later name is one more than the line above, so
    /// inserting or removing a line renumbers every slot after it.
    /// </summary>
    public enum TOTAL_PRINT_SETTING
    {
        TotalPrintSetting0 = 0,
        TotalPrintSetting1,
        TotalPrintSetting2,
        TotalPrintSetting3,
        TotalPrintSetting4,
        TotalPrintSetting5,
        TotalPrintSetting6,
        TotalPrintSetting7,
        TotalPrintSetting8,
        TotalPrintSetting9,
        TotalPrintSetting10,
        TotalPrintSetting11,
        TotalPrintSetting12,
        TotalPrintSetting13,
        TotalPrintSetting14,
        TotalPrintSetting15,
        TotalPrintSetting16,
        TotalPrintSetting17,
        TotalPrintSetting18,
        TotalPrintSetting19,
        TotalPrintSetting20,
        TotalPrintSetting21,
        TotalPrintSetting22,
        TotalPrintSetting23,
        TotalPrintSetting24,
        TotalPrintSetting25,
        TotalPrintSetting26,
        TotalPrintSetting27,
        TotalPrintSetting28,
        TotalPrintSetting29,
        TotalPrintSetting30,
        TotalPrintSetting31,
        TotalPrintSetting32,
        TotalPrintSetting33,
        TotalPrintSetting34,
        TotalPrintSetting35,
        TotalPrintSetting36,
        TotalPrintSetting37,
        TotalPrintSetting38,
        TotalPrintSetting39,
        TotalPrintSetting40,
        TotalPrintSetting41,
        TotalPrintSetting42,
        TotalPrintSetting43,
        TotalPrintSetting44,
        TotalPrintSetting45,
        TotalPrintSetting46,
        TotalPrintSetting47,
        TotalPrintSetting48,
        TotalPrintSetting49,
        TotalPrintSetting50,
        TotalPrintSetting51,
        TotalPrintSetting52,
        TotalPrintSetting53,
        TotalPrintSetting54,
        TotalPrintSetting55,
        TotalPrintSetting56,
        TotalPrintSetting57,
        TotalPrintSetting58,
        TotalPrintSetting59,
        TotalPrintSetting60,
        TotalPrintSetting61,
        TotalPrintSetting62,
        TotalPrintSetting63,
        /// <summary>
        /// Comes out at 64, the number of slots, so a loop from 0 while below this value visits
        /// each setting once.
        /// </summary>
        TOTAL_PRINT_SETTING_FIELDS_End
    };
    #endregion
}
