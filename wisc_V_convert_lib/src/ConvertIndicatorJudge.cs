/*
 * Serializable list of per-age ConvertIndicatorJudgeAge entries, created empty in the constructor.
 * The class offers no lookup by iAge.
 */
using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 指標判定コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertIndicatorJudge
    {
        public ConvertIndicatorJudge()
        {
            this.oListData = new List<ConvertIndicatorJudgeAge>();
        }

        public List<ConvertIndicatorJudgeAge> oListData { get; set; }

    }
}
