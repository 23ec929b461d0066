/*
 * Serializable table that maps scores to synthesis scores for one indicator type. Each row carries
 * a percentile stored as text and confidence bounds at two levels.
 */
using System.Collections.Generic;
using static wisc_V_convert_lib.ConvertDefine;

namespace wisc_V_convert_lib
{
    [System.SerializableAttribute()]
    public class ConvertSynth
    {
        public ConvertSynth()
        {
            this.oListData = new List<ConvertSynthPart>();
        }
        /// <summary>
        /// The enum comes from ConvertDefine through the using static directive.
        /// </summary>
        public EN_IndicatorType enIndicatorType { get; set; }
        public List<ConvertSynthPart> oListData { get; set; }
    }
    [System.SerializableAttribute()]
    public class ConvertSynthPart
    {
        public ConvertSynthPart()
        {

        }
        public int iScore { get; set; }
        public int iSynthScore { get; set; }
        /// <summary>
        /// Kept as a string, so callers must parse it before any numeric comparison.
        /// </summary>
        public string sPercentile { get; set; }

        /// <summary>
        /// The 90 and 95 bounds are stored separately; nothing checks that low is not above high.
        /// </summary>
        public int iConfLow90 { get; set; }
        public int iConfHigh90 { get; set; }

        public int iConfLow95 { get; set; }
        public int iConfHigh95 { get; set; }
    }
}
