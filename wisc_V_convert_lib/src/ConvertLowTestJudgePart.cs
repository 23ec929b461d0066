/*
 * Holds one double for each of the ten subtests BD, SI, MR, DS, CD, VC, FW, VP, PS and SS against
 * MIS, and again against FSIQ, twenty values for a single age and significance level. These are
 * the same ten subtests, in the same order, that ConvertLowTestAppearRatePart covers.
 */
using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 低得点判定パートクラス
    /// </summary>
    [Serializable()]
    public class ConvertLowTestJudgePart
    {
        /// <summary>
        /// The empty constructor leaves all twenty values at 0.0, so a comparison that was never
        /// filled reads as zero.
        /// </summary>
        public ConvertLowTestJudgePart()
        {

        }

        /// <summary>MIS-BD</summary>
        public double dMIS_BD { get; set;} 
        /// <summary>MIS-SI</summary>
        public double dMIS_SI { get; set;} 
        /// <summary>MIS-MR</summary>
        public double dMIS_MR { get; set;} 
        /// <summary>MIS-DS</summary>
        public double dMIS_DS { get; set;} 
        /// <summary>MIS-CD</summary>
        public double dMIS_CD { get; set;} 
        /// <summary>MIS-VC</summary>
        public double dMIS_VC { get; set;} 
        /// <summary>MIS-FW</summary>
        public double dMIS_FW { get; set;} 
        /// <summary>MIS-VP</summary>
        public double dMIS_VP { get; set;} 
        /// <summary>MIS-PS</summary>
        public double dMIS_PS { get; set;} 
        /// <summary>MIS-SS</summary>
        public double dMIS_SS { get; set;} 

        /// <summary>FSIQ-BD</summary>
        public double dFSIQ_BD { get; set;} 
        /// <summary>FSIQ-SI</summary>
        public double dFSIQ_SI { get; set;} 
        /// <summary>FSIQ-MR</summary>
        public double dFSIQ_MR { get; set;} 
        /// <summary>FSIQ-DS</summary>
        public double dFSIQ_DS { get; set;} 
        /// <summary>FSIQ-CD</summary>
        public double dFSIQ_CD { get; set;} 
        /// <summary>FSIQ-VC</summary>
        public double dFSIQ_VC { get; set;} 
        /// <summary>FSIQ-FW</summary>
        public double dFSIQ_FW { get; set;} 
        /// <summary>FSIQ-VP</summary>
        public double dFSIQ_VP { get; set;} 
        /// <summary>FSIQ-PS</summary>
        public double dFSIQ_PS { get; set;} 
        /// <summary>FSIQ-SS</summary>
        public double dFSIQ_SS { get; set;} 


    }
}
