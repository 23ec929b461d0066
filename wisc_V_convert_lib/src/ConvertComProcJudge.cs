/*
 * Holds threshold entries for process-score pair comparisons in four lists, one for each of the
 * significance levels 01, 05, 10 and 15. ConvertComLowJudge uses only two lists. Entries are
 * ConvertComRoughJudgePart, which name their pair with enum values, so any pair of
 * EN_RoughDataType codes can be stored in any list.
 */
using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 下位検査の結果による判定コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertComProcJudge
    {
        public ConvertComProcJudge()
        {
            // All four lists are created empty and non-null. A setter can still replace a list
            // later.
            this.oSigLevel01DataList = new List<ConvertComRoughJudgePart>();
            this.oSigLevel05DataList = new List<ConvertComRoughJudgePart>();
            this.oSigLevel10DataList = new List<ConvertComRoughJudgePart>();
            this.oSigLevel15DataList = new List<ConvertComRoughJudgePart>();
        }

        public List<ConvertComRoughJudgePart> oSigLevel01DataList { get; set; }
        public List<ConvertComRoughJudgePart> oSigLevel05DataList { get; set; }
        public List<ConvertComRoughJudgePart> oSigLevel10DataList { get; set; }
        public List<ConvertComRoughJudgePart> oSigLevel15DataList { get; set; }
    }
}
