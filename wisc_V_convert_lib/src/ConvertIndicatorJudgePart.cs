/*
 * Holds one double for each of VCI, VSI, FRI, WMI and PSI against MIS and against FSIQ, ten values
 * for one age and significance level.
 */
using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 指標判定パートクラス
    /// </summary>
    [Serializable()]
    public class ConvertIndicatorJudgePart
    {
        /// <summary>
        /// The empty constructor leaves every value at 0.0, so an unset comparison reads as zero.
        /// </summary>
        public ConvertIndicatorJudgePart()
        {

        }

        /// <summary>MIS-VCI</summary>
        public double dMIS_VCI { get; set; }
        /// <summary>MIS-VSI</summary>
        public double dMIS_VSI { get; set; }
        /// <summary>MIS-FRI</summary>
        public double dMIS_FRI { get; set; }
        /// <summary>MIS-WMI</summary>
        public double dMIS_WMI { get; set; }
        /// <summary>MIS-PSI</summary>
        public double dMIS_PSI { get; set; }

        /// <summary>FSIQ-VCI</summary>
        public double dFSIQ_VCI { get; set; }
        /// <summary>FSIQ-VSI</summary>
        public double dFSIQ_VSI { get; set; }
        /// <summary>FSIQ-FRI</summary>
        public double dFSIQ_FRI { get; set; }
        /// <summary>FSIQ-WMI</summary>
        public double dFSIQ_WMI { get; set; }
        /// <summary>FSIQ-PSI</summary>
        public double dFSIQ_PSI { get; set; }

    }
}
