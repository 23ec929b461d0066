/*
 * Serializable list of per-age ConvertLowTestJudgeAge entries, created empty in the constructor.
 * The class offers no lookup by iAge.
 */
using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 低得点検査判定コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertLowTestJudge
    {
        public ConvertLowTestJudge()
        {
            this.oListData = new List<ConvertLowTestJudgeAge>();
        }

        public List<ConvertLowTestJudgeAge> oListData { get; set; }

    }
}
