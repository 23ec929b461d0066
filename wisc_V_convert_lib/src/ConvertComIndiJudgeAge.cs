/*
 * Groups the pairwise index values for one age into four ConvertComIndiJudgePart sets, one for
 * each significance level. The levels are named 01, 05, 10 and 15, the same names as the members
 * of EN_SignificanceLevel.
 */
using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 指標特異性判定年齢別コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertComIndiJudgeAge
    {
        /// <summary>
        /// All four parts are created here so each level can be filled through its properties
        /// without a null check. A later setter can still replace a part with null.
        /// </summary>
        public ConvertComIndiJudgeAge()
        {
            this.oSigLevel01Data = new ConvertComIndiJudgePart();
            this.oSigLevel05Data = new ConvertComIndiJudgePart();
            this.oSigLevel10Data = new ConvertComIndiJudgePart();
            this.oSigLevel15Data = new ConvertComIndiJudgePart();
        }

        /// <summary>実年齢</summary>
        public int iAge { get; set; }

        public ConvertComIndiJudgePart oSigLevel01Data { get; set; }
        public ConvertComIndiJudgePart oSigLevel05Data { get; set; }
        public ConvertComIndiJudgePart oSigLevel10Data { get; set; }
        public ConvertComIndiJudgePart oSigLevel15Data { get; set; }


    }
}
