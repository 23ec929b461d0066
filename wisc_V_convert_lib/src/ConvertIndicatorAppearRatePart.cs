/*
 * One row of appearance rates that compares each of VCI, VSI, FRI, WMI and PSI against both MIS
 * and FSIQ, with a Minus and a Plus double for each, twenty doubles in all. The row has no iDiff.
 * Its only key is the inherited string sBaseRate, so rows are matched by text, not by number.
 */
using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 指標出現率コンバートパートクラス
    /// </summary>
    [Serializable()]
    public class ConvertIndicatorAppearRatePart : ConvertAppearRatePartBase
    {
        /// <summary>
        /// The implicit base constructor runs first and leaves sBaseRate null, and every double
        /// starts at 0.0.
        /// </summary>
        public ConvertIndicatorAppearRatePart()
        {

        }

        /// <summary>VCI-MIS-</summary>
        public double dVCI_MIS_Minus { get; set;}
        /// <summary>VCI-MIS+</summary>
        public double dVCI_MIS_Plus { get; set;}
        /// <summary>VSI-MIS-</summary>
        public double dVSI_MIS_Minus { get; set;}
        /// <summary>VSI-MIS+</summary>
        public double dVSI_MIS_Plus { get; set;}
        /// <summary>FRI-MIS-</summary>
        public double dFRI_MIS_Minus { get; set;}
        /// <summary>FRI-MIS+</summary>
        public double dFRI_MIS_Plus { get; set;}
        /// <summary>WMI-MIS-</summary>
        public double dWMI_MIS_Minus { get; set;}
        /// <summary>WMI-MIS+</summary>
        public double dWMI_MIS_Plus { get; set;}
        /// <summary>PSI-MIS-</summary>
        public double dPSI_MIS_Minus { get; set;}
        /// <summary>PSI-MIS+</summary>
        public double dPSI_MIS_Plus { get; set;}

        /// <summary>VCI-FSIQ-</summary>
        public double dVCI_FSIQ_Minus { get; set;}
        /// <summary>VCI-FSIQ+</summary>
        public double dVCI_FSIQ_Plus { get; set;}
        /// <summary>VSI-FSIQ-</summary>
        public double dVSI_FSIQ_Minus { get; set;}
        /// <summary>VSI-FSIQ+</summary>
        public double dVSI_FSIQ_Plus { get; set;}
        /// <summary>FRI-FSIQ-</summary>
        public double dFRI_FSIQ_Minus { get; set;}
        /// <summary>FRI-FSIQ+</summary>
        public double dFRI_FSIQ_Plus { get; set;}
        /// <summary>WMI-FSIQ-</summary>
        public double dWMI_FSIQ_Minus { get; set;}
        /// <summary>WMI-FSIQ+</summary>
        public double dWMI_FSIQ_Plus { get; set;}
        /// <summary>PSI-FSIQ-</summary>
        public double dPSI_FSIQ_Minus { get; set;}
        /// <summary>PSI-FSIQ+</summary>
        public double dPSI_FSIQ_Plus { get; set;}
    }
}
