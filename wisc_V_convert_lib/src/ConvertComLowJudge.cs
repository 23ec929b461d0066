/*
 * Holds threshold entries for subtest-pair comparisons in two lists named for the significance
 * levels 01_05 and 10_15. Each entry is a ConvertComRoughJudgePart that names its own pair of
 * EN_RoughDataType codes.
 */
using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 低得点判定コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertComLowJudge
    {
        public ConvertComLowJudge()
        {
            // Both lists start empty and non-null, so entries can be added right after
            // construction.
            this.oSigLevel01_05DataList = new List<ConvertComRoughJudgePart>();
            this.oSigLevel10_15DataList = new List<ConvertComRoughJudgePart>();
        }

        public List<ConvertComRoughJudgePart> oSigLevel01_05DataList { get; set; }
        public List<ConvertComRoughJudgePart> oSigLevel10_15DataList { get; set; }

    }
}
