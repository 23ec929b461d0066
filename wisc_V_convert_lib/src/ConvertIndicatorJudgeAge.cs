/*
 * Groups the index-versus-MIS and index-versus-FSIQ values for one age into four
 * ConvertIndicatorJudgePart sets. The sets are named 01, 05, 10 and 15, the same names as the
 * members of EN_SignificanceLevel.
 */
using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 指標判定年齢別コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertIndicatorJudgeAge
    {
        /// <summary>
        /// All four parts are created here so each level can be filled without a null check. A
        /// setter can still replace a part with null later.
        /// </summary>
        public ConvertIndicatorJudgeAge()
        {
            this.oSigLevel01Data = new ConvertIndicatorJudgePart();
            this.oSigLevel05Data = new ConvertIndicatorJudgePart();
            this.oSigLevel10Data = new ConvertIndicatorJudgePart();
            this.oSigLevel15Data = new ConvertIndicatorJudgePart();
        }

        /// <summary>年齢</summary>
        public int iAge { get; set; }

        public ConvertIndicatorJudgePart oSigLevel01Data { get; set;}
        public ConvertIndicatorJudgePart oSigLevel05Data { get; set;}
        public ConvertIndicatorJudgePart oSigLevel10Data { get; set;}
        public ConvertIndicatorJudgePart oSigLevel15Data { get; set;}


    }
}
