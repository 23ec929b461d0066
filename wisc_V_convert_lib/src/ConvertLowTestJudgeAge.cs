/*
 * Groups the subtest-versus-MIS and subtest-versus-FSIQ values for one age into four
 * ConvertLowTestJudgePart sets. The sets are named 01, 05, 10 and 15, the same names as the
 * members of EN_SignificanceLevel.
 */
using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 低得点検査判定年齢別コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertLowTestJudgeAge
    {
        /// <summary>
        /// All four parts are created here so each level can be filled without a null check. A
        /// setter can still replace a part with null.
        /// </summary>
        public ConvertLowTestJudgeAge()
        {
            this.oSigLevel01Data = new ConvertLowTestJudgePart();
            this.oSigLevel05Data = new ConvertLowTestJudgePart();
            this.oSigLevel10Data = new ConvertLowTestJudgePart();
            this.oSigLevel15Data = new ConvertLowTestJudgePart();
        }

        /// <summary>実年齢</summary>
        public int iAge { get; set;}

        public ConvertLowTestJudgePart oSigLevel01Data { get; set;}
        public ConvertLowTestJudgePart oSigLevel05Data { get; set;}
        public ConvertLowTestJudgePart oSigLevel10Data { get; set;}
        public ConvertLowTestJudgePart oSigLevel15Data { get; set;}


    }
}
