/*
 * One row of appearance rates for seven process-score pairs: BD-BDn, BD-BDp, DSf-DSb, DSf-DSs,
 * DSb-DSs, LN-DSs and CAr-CAs. The row is keyed by the integer iDiff and holds a Minus and a Plus
 * double for each pair. Every code in these property names has a matching member in
 * ConvertDefine.EN_RoughDataType.
 */
using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 下位検査の結果による出現率コンバートパートクラス
    /// </summary>
    [Serializable()]
    public class ConvertComProcAppearRatePart
    {
        /// <summary>
        /// The empty constructor leaves iDiff at 0 and every column at 0.0, so unset columns read
        /// as zero rates.
        /// </summary>
        public ConvertComProcAppearRatePart()
        {

        }

        /// <summary>一致度数</summary>
        public int iDiff { get; set; }

        /// <summary>BD-BDn-</summary>
        public double dBD_BDn_Minus { get; set; }
        /// <summary>BD-BDn+</summary>
        public double dBD_BDn_Plus { get; set; }
        /// <summary>BD-BDp-</summary>
        public double dBD_BDp_Minus { get; set; }
        /// <summary>BD-BDp+</summary>
        public double dBD_BDp_Plus { get; set; }
        /// <summary>DSf-DSb-</summary>
        public double dDSf_DSb_Minus { get; set; }
        /// <summary>DSf-DSb+</summary>
        public double dDSf_DSb_Plus { get; set; }
        /// <summary>DSf-DSs-</summary>
        public double dDSf_DSs_Minus { get; set; }
        /// <summary>DSf-DSs+</summary>
        public double dDSf_DSs_Plus { get; set; }
        /// <summary>DSb-DSs-</summary>
        public double dDSb_DSs_Minus { get; set; }
        /// <summary>DSb-DSs+</summary>
        public double dDSb_DSs_Plus { get; set; }
        /// <summary>LN-DSs-</summary>
        public double dLN_DSs_Minus { get; set; }
        /// <summary>LN-DSs+</summary>
        public double dLN_DSs_Plus { get; set; }
        /// <summary>CAr-CAs-</summary>
        public double dCAr_CAs_Minus { get; set; }
        /// <summary>CAr-CAs+</summary>
        public double dCAr_CAs_Plus { get; set; }

    }
}
