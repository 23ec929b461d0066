/*
 * One row of an appearance-rate table for index pairs. An integer iDiff is paired with a Minus and
 * a Plus double for each of the ten pairs drawn from VCI, VSI, FRI, WMI and PSI, twenty doubles in
 * all. Each pair is stored once, in the fixed order VCI, VSI, FRI, WMI, PSI, so there is no
 * reversed property such as VSI_VCI. A comparison taken in the other order has to be mapped onto
 * the stored one by the caller.
 */
using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 指標特異性出現率コンバートパートクラス
    /// </summary>
    [Serializable()]
    public class ConvertComIndiAppearRatePart
    {
        /// <summary>
        /// The empty constructor leaves iDiff at 0 and every double at 0.0, so a column that was
        /// never set reads the same as a stored zero rate.
        /// </summary>
        public ConvertComIndiAppearRatePart()
        {

        }

        /// <summary>一致度数</summary>
        public int iDiff { get; set; }

        /// <summary>VCI-VSI-</summary>
        public double dVCI_VSI_Minus { get; set; }
        /// <summary>VCI-VSI+</summary>
        public double dVCI_VSI_Plus { get; set; }
        /// <summary>VCI-FRI-</summary>
        public double dVCI_FRI_Minus { get; set; }
        /// <summary>VCI-FRI+</summary>
        public double dVCI_FRI_Plus { get; set; }
        /// <summary>VCI-WMI-</summary>
        public double dVCI_WMI_Minus { get; set; }
        /// <summary>VCI-WMI+</summary>
        public double dVCI_WMI_Plus { get; set; }
        /// <summary>VCI-PSI-</summary>
        public double dVCI_PSI_Minus { get; set; }
        /// <summary>VCI-PSI+</summary>
        public double dVCI_PSI_Plus { get; set; }
        /// <summary>VSI-FRI-</summary>
        public double dVSI_FRI_Minus { get; set; }
        /// <summary>VSI-FRI+</summary>
        public double dVSI_FRI_Plus { get; set; }
        /// <summary>VSI-WMI-</summary>
        public double dVSI_WMI_Minus { get; set; }
        /// <summary>VSI-WMI+</summary>
        public double dVSI_WMI_Plus { get; set; }
        /// <summary>VSI-PSI-</summary>
        public double dVSI_PSI_Minus { get; set; }
        /// <summary>VSI-PSI+</summary>
        public double dVSI_PSI_Plus { get; set; }
        /// <summary>FRI-WMI-</summary>
        public double dFRI_WMI_Minus { get; set; }
        /// <summary>FRI-WMI+</summary>
        public double dFRI_WMI_Plus { get; set; }
        /// <summary>FRI-PSI-</summary>
        public double dFRI_PSI_Minus { get; set; }
        /// <summary>FRI-PSI+</summary>
        public double dFRI_PSI_Plus { get; set; }
        /// <summary>WMI-PSI-</summary>
        public double dWMI_PSI_Minus { get; set; }
        /// <summary>WMI-PSI+</summary>
        public double dWMI_PSI_Plus { get; set; }

    }
}
