/*
 * Holds the score-conversion lists for one age band. The band is bounded by a low and a high
 * year-and-month pair, and there is one list of ConvertRoughScorePart for each of sixteen subtest
 * codes. The lists follow EN_RoughDataType values 0-15 in order, from BD through AR. Codes 16 and
 * up have no list. A code is matched to its list only by property name; there is no method that
 * takes an EN_RoughDataType. The age bounds are stored as given, with no ordering or range check,
 * and nothing here says whether they are inclusive.
 */
using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 低得点検査標準得点コンバートクラス(年齢別)
    /// </summary>
    [Serializable()]
    public class ConvertLowTestScore
    {
        public ConvertLowTestScore()
        {
            // Every list is created empty and non-null, so a loader can add entries for any code
            // straight after construction.
            this.oListBD = new List<ConvertRoughScorePart>();
            this.oListSI = new List<ConvertRoughScorePart>();
            this.oListMR = new List<ConvertRoughScorePart>();
            this.oListDS = new List<ConvertRoughScorePart>();
            this.oListCD = new List<ConvertRoughScorePart>();
            this.oListVC = new List<ConvertRoughScorePart>();
            this.oListFW = new List<ConvertRoughScorePart>();
            this.oListVP = new List<ConvertRoughScorePart>();
            this.oListPS = new List<ConvertRoughScorePart>();
            this.oListSS = new List<ConvertRoughScorePart>();
            this.oListIN = new List<ConvertRoughScorePart>();
            this.oListPC = new List<ConvertRoughScorePart>();
            this.oListLN = new List<ConvertRoughScorePart>();
            this.oListCA = new List<ConvertRoughScorePart>();
            this.oListCO = new List<ConvertRoughScorePart>();
            this.oListAR = new List<ConvertRoughScorePart>();
        }

        /// <summary>年(下限値)</summary>
        public int iLowAgeYear { get; set; }
        /// <summary>月(下限値)</summary>
        public int iLowAgeMonth { get; set; }
        /// <summary>年(上限値)</summary>
        public int iHighAgeYear { get; set; }
        /// <summary>月(上限値)</summary>
        public int iHighAgeMonth { get; set; }
        /// <summary>BD得点用リスト</summary>
        public List<ConvertRoughScorePart> oListBD { get; set; }
        /// <summary>SI得点用リスト</summary>
        public List<ConvertRoughScorePart> oListSI { get; set; }
        /// <summary>MR得点用リスト</summary>
        public List<ConvertRoughScorePart> oListMR { get; set; }
        /// <summary>DS得点用リスト</summary>
        public List<ConvertRoughScorePart> oListDS { get; set; }
        /// <summary>CD得点用リスト</summary>
        public List<ConvertRoughScorePart> oListCD { get; set; }
        /// <summary>VC得点用リスト</summary>
        public List<ConvertRoughScorePart> oListVC { get; set; }
        /// <summary>FW得点用リスト</summary>
        public List<ConvertRoughScorePart> oListFW { get; set; }
        /// <summary>VP得点用リスト</summary>
        public List<ConvertRoughScorePart> oListVP { get; set; }
        /// <summary>PS得点用リスト</summary>
        public List<ConvertRoughScorePart> oListPS { get; set; }
        /// <summary>SS得点用リスト</summary>
        public List<ConvertRoughScorePart> oListSS { get; set; }
        /// <summary>IN得点用リスト</summary>
        public List<ConvertRoughScorePart> oListIN { get; set; }
        /// <summary>PC得点用リスト</summary>
        public List<ConvertRoughScorePart> oListPC { get; set; }
        /// <summary>LN得点用リスト</summary>
        public List<ConvertRoughScorePart> oListLN { get; set; }
        /// <summary>CA得点用リスト</summary>
        public List<ConvertRoughScorePart> oListCA { get; set; }
        /// <summary>CO得点用リスト</summary>
        public List<ConvertRoughScorePart> oListCO { get; set; }
        /// <summary>AR得点用リスト</summary>
        public List<ConvertRoughScorePart> oListAR { get; set; }

    }
}
