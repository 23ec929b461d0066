/*
 * Serializable wrapper over a list of ConvertComProcAppearRatePart rows. The constructor creates
 * the list empty and non-null.
 */
using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 下位検査の結果による出現率コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertComProcAppearRate
    {
        public ConvertComProcAppearRate()
        {
            this.oListData = new List<ConvertComProcAppearRatePart>();
        }

        public List<ConvertComProcAppearRatePart> oListData { get; set; }

    }
}
