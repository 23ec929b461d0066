using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 出現率　Ｃ１２
    /// </summary>
    [Serializable]
    public class AppearRateAgeGroup
    {
        public AppearRateAgeGroup()
        {
            // Starts empty so callers can add this age's rates without a null check first.
            this.oListData = new List<RoughScoreAppearRate>();
        }

        /// <summary>
        /// 年齢
        /// </summary>
        public int iAge { get; set; }

        /// <summary>
        /// １年齢　出現率リスト
        /// </summary>
        public List<RoughScoreAppearRate> oListData { get; set; }
    }
}
