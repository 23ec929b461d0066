/*
 * One double tied to an ordered pair of EN_RoughDataType codes. ConvertComLowJudge and
 * ConvertComProcJudge store these as list entries.
 */
using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 粗点比較判定パートクラス
    /// </summary>
    [Serializable()]
    public class ConvertComRoughJudgePart
    {
        public ConvertComRoughJudgePart()
        {

        }

        /// <summary>
        /// Both codes default to BD, value 0, so an entry with unset types reads as a BD-BD pair.
        /// </summary>
        public ConvertDefine.EN_RoughDataType enRoughDataType1 { get; set; }
        public ConvertDefine.EN_RoughDataType enRoughDataType2 { get; set; }
        public double dData { get; set; }

    }
}
