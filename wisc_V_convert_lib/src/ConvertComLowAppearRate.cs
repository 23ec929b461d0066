/*
 * Serializable wrapper over a list of ConvertComLowAppearRatePart rows. The constructor creates
 * the list empty and non-null, and rows keep the order in which they were added.
 */
using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 低得点出現率コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertComLowAppearRate
    {
        public ConvertComLowAppearRate()
        {
            this.oListData = new List<ConvertComLowAppearRatePart>();
        }

        public List<ConvertComLowAppearRatePart> oListData { get; set; }

    }
}
