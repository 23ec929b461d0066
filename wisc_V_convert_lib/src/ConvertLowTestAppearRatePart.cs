/*
 * One row of appearance rates for ten subtests: BD, SI, MR, DS, CD, VC, FW, VP, PS and SS. These
 * are EN_RoughDataType values 0-9, in the same order. Each subtest is compared against both MIS
 * and FSIQ, with a Minus and a Plus double for each, forty doubles in all. Like
 * ConvertIndicatorAppearRatePart, the row has no iDiff and is keyed only by the inherited
 * sBaseRate string.
 */
using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 低得点検査出現率コンバートパートクラス
    /// </summary>
    [Serializable()]
    public class ConvertLowTestAppearRatePart : ConvertAppearRatePartBase
    {
        /// <summary>
        /// The implicit base constructor leaves sBaseRate null, and all forty doubles start at 0.0,
        /// so unset columns cannot be told apart from zero rates.
        /// </summary>
        public ConvertLowTestAppearRatePart()
        {

        }

        /// <summary>BD-MIS-</summary>
        public double dBD_MIS_Minus { get; set;}
        /// <summary>BD-MIS+</summary>
        public double dBD_MIS_Plus { get; set;}
        /// <summary>BD-FSIQ-</summary>
        public double dBD_FSIQ_Minus { get; set;}
        /// <summary>BD-FSIQ+</summary>
        public double dBD_FSIQ_Plus { get; set;}

        /// <summary>SI-MIS-</summary>
        public double dSI_MIS_Minus { get; set;}
        /// <summary>SI-MIS+</summary>
        public double dSI_MIS_Plus { get; set;}
        /// <summary>SI-FSIQ-</summary>
        public double dSI_FSIQ_Minus { get; set;}
        /// <summary>SI-FSIQ+</summary>
        public double dSI_FSIQ_Plus { get; set;}

        /// <summary>MR-MIS-</summary>
        public double dMR_MIS_Minus { get; set;}
        /// <summary>MR-MIS+</summary>
        public double dMR_MIS_Plus { get; set;}
        /// <summary>MR-FSIQ-</summary>
        public double dMR_FSIQ_Minus { get; set;}
        /// <summary>MR-FSIQ+</summary>
        public double dMR_FSIQ_Plus { get; set;}

        /// <summary>DS-MIS-</summary>
        public double dDS_MIS_Minus { get; set;}
        /// <summary>DS-MIS+</summary>
        public double dDS_MIS_Plus { get; set;}
        /// <summary>DS-FSIQ-</summary>
        public double dDS_FSIQ_Minus { get; set;}
        /// <summary>DS-FSIQ+</summary>
        public double dDS_FSIQ_Plus { get; set;}

        /// <summary>CD-MIS-</summary>
        public double dCD_MIS_Minus { get; set;}
        /// <summary>CD-MIS+</summary>
        public double dCD_MIS_Plus { get; set;}
        /// <summary>CD-FSIQ-</summary>
        public double dCD_FSIQ_Minus { get; set;}
        /// <summary>CD-FSIQ+</summary>
        public double dCD_FSIQ_Plus { get; set;}

        /// <summary>VC-MIS-</summary>
        public double dVC_MIS_Minus { get; set;}
        /// <summary>VC-MIS+</summary>
        public double dVC_MIS_Plus { get; set;}
        /// <summary>VC-FSIQ-</summary>
        public double dVC_FSIQ_Minus { get; set;}
        /// <summary>VC-FSIQ+</summary>
        public double dVC_FSIQ_Plus { get; set;}

        /// <summary>FW-MIS-</summary>
        public double dFW_MIS_Minus { get; set;}
        /// <summary>FW-MIS+</summary>
        public double dFW_MIS_Plus { get; set;}
        /// <summary>FW-FSIQ-</summary>
        public double dFW_FSIQ_Minus { get; set;}
        /// <summary>FW-FSIQ+</summary>
        public double dFW_FSIQ_Plus { get; set;}

        /// <summary>VP-MIS-</summary>
        public double dVP_MIS_Minus { get; set;}
        /// <summary>VP-MIS+</summary>
        public double dVP_MIS_Plus { get; set;}
        /// <summary>VP-FSIQ-</summary>
        public double dVP_FSIQ_Minus { get; set;}
        /// <summary>VP-FSIQ+</summary>
        public double dVP_FSIQ_Plus { get; set;}

        /// <summary>PS-MIS-</summary>
        public double dPS_MIS_Minus { get; set;}
        /// <summary>PS-MIS+</summary>
        public double dPS_MIS_Plus { get; set;}
        /// <summary>PS-FSIQ-</summary>
        public double dPS_FSIQ_Minus { get; set;}
        /// <summary>PS-FSIQ+</summary>
        public double dPS_FSIQ_Plus { get; set;}

        /// <summary>SS-MIS-</summary>
        public double dSS_MIS_Minus { get; set;}
        /// <summary>SS-MIS+</summary>
        public double dSS_MIS_Plus { get; set;}
        /// <summary>SS-FSIQ-</summary>
        public double dSS_FSIQ_Minus { get; set;}
        /// <summary>SS-FSIQ+</summary>
        public double dSS_FSIQ_Plus { get; set;}


    }
}
