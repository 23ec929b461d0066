/*
 * Serializable container that stores an FSIQ grouping range as a low and a high synthetic score,
 * together with a list of ConvertComIndiAppearRatePart rows. The constructor creates the list
 * empty and non-null.
 */
using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 指標特異性出現率コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertComIndiAppearRate
    {
        public ConvertComIndiAppearRate()
        {
            this.oListData = new List<ConvertComIndiAppearRatePart>();
        }

        /// <summary>FSIQ群分け低得点</summary>
        public int iFSIQLowSynthScore { get; set; }
        /// <summary>FSIQ群分け高得点</summary>
        public int iFSIQHighSynthScore { get; set; } 

        /// <summary>
        /// Rows stay in the order they were added; nothing here sorts them or indexes them by
        /// iDiff.
        /// </summary>
        public List<ConvertComIndiAppearRatePart> oListData { get; set; }  
    }
}
