/*
 * Serializable list of per-age ConvertComIndiJudgeAge entries, created empty in the constructor.
 * The class offers no lookup by iAge.
 */
using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 指標特異性判定コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertComIndiJudge
    {
        public ConvertComIndiJudge()
        {
            this.oListData = new List<ConvertComIndiJudgeAge>();
        }

        public List<ConvertComIndiJudgeAge> oListData { get; set; }

    }
}
