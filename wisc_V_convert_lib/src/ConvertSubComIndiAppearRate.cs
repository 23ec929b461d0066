/*
 * Serializable container for a table of rates keyed by a difference value. Two flags and a pair of
 * synthesis-score bounds describe which table it is. Each row holds a Minus and a Plus value for
 * three index pairs.
 */
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    [System.SerializableAttribute()]
    public class ConvertSubComIndiAppearRate
    {
        public ConvertSubComIndiAppearRate()
        {
            this.oListData = new List<ConvertSubComIndiAppearRatePart>();
        }
        /// <summary>
        /// These flags and bounds are stored as they are set; nothing here reads them or checks
        /// that the low bound does not exceed the high one.
        /// </summary>
        public bool IsGeneralAbilityIndex { get; set; }
        public bool isAll { get; set; }
        public int iLowSynthScore { get; set; }
        public int iHighSynthScore { get; set; }
        public List<ConvertSubComIndiAppearRatePart> oListData { get; set; }
    }

    [System.SerializableAttribute()]

    public class ConvertSubComIndiAppearRatePart
    {
        public ConvertSubComIndiAppearRatePart()
        {

        }
        /// <summary>
        /// Lookup key for the row. Duplicate iDiff values are not prevented here.
        /// </summary>
        public int iDiff { get; set; }
        public double dGAI_FSIQ_Minus { get; set; }
        public double dGAI_FSIQ_Plus { get; set; }
        public double dGAI_CPI_Minus { get; set; }
        public double dGAI_CPI_Plus { get; set; }
        public double dWMI_AWMI_Minus { get; set; }
        public double dWMI_AWMI_Plus { get; set; }
    }
}
