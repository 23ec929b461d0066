/*
 * Holds a list of iDiff-to-rate rows together with three separate tags: sSheet, isAll and iAge.
 * The constructor creates the row list empty. Nothing here ties iAge to isAll or checks sSheet.
 */
using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 不一致検査の出現率コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertDiscrepancyAppearRate
    {
        public ConvertDiscrepancyAppearRate()
        {
            this.oListData = new List<ConvertDiscrepancyAppearRatePart>();
        }

        /// <summary>
        /// sSheet is null until it is set.
        /// </summary>
        public string sSheet { get; set; }
        public bool isAll { get; set; }
        public int iAge { get; set; }
        public List<ConvertDiscrepancyAppearRatePart> oListData { get; set; }

    }
}
