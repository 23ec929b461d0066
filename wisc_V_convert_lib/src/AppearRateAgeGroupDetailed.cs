using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 出現率　Ｃ１３
    /// </summary>
    [Serializable]
    public class AppearRateAgeGroupDetailed
    {
        public AppearRateAgeGroupDetailed()
        {
            // Starts empty like the general group, so detailed rates can be added without a null
            // check.
            this.oListData = new List<RoughScoreAppearRateDetail>();
        }

        /// <summary>
        /// 年齢
        /// </summary>
        public int iAge { get; set; }

        /// <summary>
        /// １年齢　出現率リスト
        /// </summary>
        public List<RoughScoreAppearRateDetail> oListData { get; set; }
    }
}
