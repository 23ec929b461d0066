/*
 * Serializable wrapper over a list of ConvertLowTestAppearRatePart rows. The constructor creates
 * the list empty and non-null.
 */
using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 低得点検査出現率コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertLowTestAppearRate
    {
        public ConvertLowTestAppearRate()
        {
            this.oListData = new List<ConvertLowTestAppearRatePart>();
        }

        public List<ConvertLowTestAppearRatePart> oListData { get; set; }
    }
}
