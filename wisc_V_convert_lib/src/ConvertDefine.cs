/*
 * Enums and string helpers shared by the conversion classes. They cover the standardization type,
 * confidence percent, significance level, comparison score, index type and rough data type. The
 * three get methods turn an enum value into display text by direct comparison, without a lookup
 * table. EN_RoughDataType is the enum that ConvertComRoughJudgePart uses; the other enums line up
 * with the data classes only by their names.
 */
namespace wisc_V_convert_lib
{
    /// <summary>
    /// 定数、列挙型、静的メソッドを定義するクラス
    /// </summary>
    public class ConvertDefine
    {
        /// <summary>
        /// 標準化手続き
        /// </summary>
        public enum EN_StandardType
        {
            /// <summary>全体</summary>
            All = 0,
            /// <summary>能力レベル別</summary>
            Level = 1
        }
        /// <summary>
        /// Only All is tested, so Level and any undefined cast value such as (EN_StandardType)5
        /// both return "能力レベル別".
        /// </summary>
        public static string getStandardType(EN_StandardType enStandardType)
        {
            return (enStandardType == EN_StandardType.All ? "全体" : "能力レベル別");
        }

        /// <summary>
        /// 信頼区間(パーセント)
        /// </summary>
        public enum EN_ConfidencePersent
        {
            /// <summary>
            /// Each member has an explicit number, so reordering the members keeps their integers,
            /// but renumbering changes what a cast integer maps to.
            /// </summary>
            Persent90 = 0,
            Persent95 = 1
        }
        /// <summary>
        /// Only Persent90 returns "90%"; every other value, including an out-of-range cast, returns
        /// "95%".
        /// </summary>
        public static string getConfidencePersentStr(EN_ConfidencePersent enConfidencePersent)
        {
            return (enConfidencePersent == EN_ConfidencePersent.Persent90) ? "90%" : "95%";
        }

        /// <summary>
        /// 有意水準
        /// </summary>
        public enum EN_SignificanceLevel
        {
            /// <summary>
            /// These names match the oSigLevel01/05/10/15 properties of the Judge age classes. Only
            /// the names link the two; the shown code holds no mapping between them.
            /// </summary>
            SigLevel_01 = 0,
            SigLevel_05 = 1,
            SigLevel_10 = 2,
            SigLevel_15 = 3
        }
        /// <summary>
        /// Each defined level is tested in turn. A value outside 0-3, such as
        /// (EN_SignificanceLevel)4, falls through to string.Empty and does not throw.
        /// </summary>
        public static string getSignificanceLevelStr(EN_SignificanceLevel enSignificanceLevel)
        {

            if (enSignificanceLevel == EN_SignificanceLevel.SigLevel_01) return ".01";
            else if (enSignificanceLevel == EN_SignificanceLevel.SigLevel_05) return ".05";
            else if (enSignificanceLevel == EN_SignificanceLevel.SigLevel_10) return ".10";
            else if (enSignificanceLevel == EN_SignificanceLevel.SigLevel_15) return ".15";
            else return string.Empty;
        }

        /// <summary>
        /// 比較スコア区分
        /// </summary>
        public enum EN_ComparisonScore
        {
            /// <summary>
            /// MIS and FSIQ match the two column groups in the Indicator and LowTest rate and judge
            /// classes.
            /// </summary>
            MIS = 0,
            FSIQ = 1
        }

        /// <summary>
        /// 指標区分
        /// </summary>
        public enum EN_IndicatorType
        {
            /// <summary>
            /// FSIQ is 0 here but 1 in EN_ComparisonScore, so casting an integer from one of these
            /// enums to the other gives a different member.
            /// </summary>
            FSIQ = 0,
            VCI = 1,
            VSI = 2,
            FRI = 3,
            WMI = 4,
            PSI = 5,
            QRI = 6,
            AWMI = 7,
            NVI = 8,
            GAI = 9,
            CPI = 10
        }

        /// <summary>
        /// 粗点区分
        /// </summary>
        public enum EN_RoughDataType
        {
            /// <summary>
            /// Values 0-15 appear in the same order as the sixteen lists in ConvertLowTestScore.
            /// Values 16-22 are the codes used in the ConvertComProcAppearRatePart columns. Values
            /// 23 and up appear in none of the data classes shown here.
            /// </summary>
            BD = 0,
            SI = 1,
            MR = 2,
            DS = 3,
            CD = 4,
            VC = 5,
            FW = 6,
            VP = 7,
            PS = 8,
            SS = 9,
            IN = 10,
            PC = 11,
            LN = 12,
            CA = 13,
            CO = 14,
            AR = 15,
            BDn = 16,
            BDp = 17,
            DSf = 18,
            DSb = 19,
            DSs = 20,
            CAr = 21,
            CAs =22,
            LDSf = 23,
            LDSb = 24,
            LDSs = 25,
            LPSs = 26,
            LPSr = 27,
            LLNs = 28,
            BDde = 29,
            BDre = 30,
            CDre = 31,
            SSse = 32,
            SSre = 33
        }

    }
}
