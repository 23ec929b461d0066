/*
 * One row of appearance rates for seven fixed subtest pairs: SI-VC, BD-VP, MR-FW, DS-PS, CD-SS,
 * FW-AR and DS-LN. The row is keyed by the integer iDiff and holds a Minus and a Plus double for
 * each pair. FW and DS each appear in two pairs, so the pairs do not split the subtests into
 * separate groups.
 */
using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 低得点出現率コンバートパートクラス
    /// </summary>
    [Serializable()]
    public class ConvertComLowAppearRatePart
    {
        /// <summary>
        /// The empty constructor leaves every column at 0.0 and iDiff at 0, so unset columns cannot
        /// be told apart from real zero rates.
        /// </summary>
        public ConvertComLowAppearRatePart()
        {

        }

        /// <summary>一致度数</summary>
        public int iDiff { get; set; }

        /// <summary>SI-VC-</summary>
        public double dSI_VC_Minus { get; set; }
        /// <summary>SI-VC+</summary>
        public double dSI_VC_Plus { get; set; }
        /// <summary>BD-VP-</summary>
        public double dBD_VP_Minus { get; set; }
        /// <summary>BD-VP+</summary>
        public double dBD_VP_Plus { get; set; }
        /// <summary>MR-FW-</summary>
        public double dMR_FW_Minus { get; set; }
        /// <summary>MR-FW+</summary>
        public double dMR_FW_Plus { get; set; }
        /// <summary>DS-PS-</summary>
        public double dDS_PS_Minus { get; set; }
        /// <summary>DS-PS+</summary>
        public double dDS_PS_Plus { get; set; }
        /// <summary>CD-SS-</summary>
        public double dCD_SS_Minus { get; set; }
        /// <summary>CD-SS+</summary>
        public double dCD_SS_Plus { get; set; }
        /// <summary>FW-AR-</summary>
        public double dFW_AR_Minus { get; set; }
        /// <summary>FW-AR+</summary>
        public double dFW_AR_Plus { get; set; }
        /// <summary>DS-LN-</summary>
        public double dDS_LN_Minus { get; set; }
        /// <summary>DS-LN+</summary>
        public double dDS_LN_Plus { get; set; }

    }
}
