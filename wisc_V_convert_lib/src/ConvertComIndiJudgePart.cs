/*
 * Holds one double for each of the ten pairs drawn from VCI, VSI, FRI, WMI and PSI, for a single
 * age and significance level.
 */
using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 指標特異性判定パートクラス
    /// </summary>
    [Serializable()]
    public class ConvertComIndiJudgePart
    {
        /// <summary>
        /// The empty constructor leaves every value at 0.0, so a pair that was never filled reads
        /// the same as a stored zero.
        /// </summary>
        public ConvertComIndiJudgePart()
        {

        }

        /// <summary>VCI-VSI</summary>
        public double dVCI_VSI { get; set; }
        /// <summary>VCI-FRI</summary>
        public double dVCI_FRI { get; set; }
        /// <summary>VCI-WMI</summary>
        public double dVCI_WMI { get; set; }
        /// <summary>VCI-PSI</summary>
        public double dVCI_PSI { get; set; }
        /// <summary>VSI-FRI</summary>
        public double dVSI_FRI { get; set; }
        /// <summary>VSI-WMI</summary>
        public double dVSI_WMI { get; set; }
        /// <summary>VSI-PSI</summary>
        public double dVSI_PSI { get; set; }
        /// <summary>FRI-WMI</summary>
        public double dFRI_WMI { get; set; }
        /// <summary>FRI-PSI</summary>
        public double dFRI_PSI { get; set; }
        /// <summary>WMI-PSI</summary>
        public double dWMI_PSI { get; set; }

    }
}
