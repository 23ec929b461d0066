/*
 * Pairs an integer iDiff with a rate kept as text in sValue. The text is not parsed here, and
 * sValue stays null until it is set.
 */
using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 不一致検査の出現率パートコンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertDiscrepancyAppearRatePart
    {
        public ConvertDiscrepancyAppearRatePart()
        {

        }

        /// <summary>一致度数</summary>
        public int iDiff { get; set; }

        /// <summary>一致率</summary>
        public string sValue { get; set; }

    }
}
