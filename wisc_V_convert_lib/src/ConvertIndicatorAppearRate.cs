/*
 * Serializable container that stores an FSIQ grouping range as a low and a high synthetic score,
 * together with a list of ConvertIndicatorAppearRatePart rows. The constructor creates the list
 * empty.
 */
using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 指標出現率コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertIndicatorAppearRate
    {
        public ConvertIndicatorAppearRate()
        {
            this.oListData = new List<ConvertIndicatorAppearRatePart>();
        }

        /// <summary>FSIQ群分け低得点</summary>
        public int iFSIQLowSynthScore { get; set; }
        /// <summary>FSIQ群分け高得点</summary>
        public int iFSIQHighSynthScore { get; set;} 

        /// <summary>
        /// Rows keep the order in which they were added; there is no lookup by sBaseRate.
        /// </summary>
        public List<ConvertIndicatorAppearRatePart> oListData { get; set; }  
    }
}
