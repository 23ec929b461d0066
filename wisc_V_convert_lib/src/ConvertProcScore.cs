/*
 * Plain serializable containers that hold score tables for one age band, with no lookup logic of
 * their own. ConvertProcScore stores the band's low and high age as separate year and month
 * values, plus seven lists of ConvertRoughScorePart. Each part pairs an iScore with two
 * rough-score bounds.
 */
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    [System.SerializableAttribute()]
    public class ConvertProcScore
    {
        /// <summary>
        /// Every list starts empty so callers can Add rows straight after construction; the public
        /// setters can still replace a list with null.
        /// </summary>
        public ConvertProcScore()
        {
            this.oListBDn = new List<ConvertRoughScorePart>();
            this.oListBDp = new List<ConvertRoughScorePart>();
            this.oListDSf = new List<ConvertRoughScorePart>();
            this.oListDSb = new List<ConvertRoughScorePart>();
            this.oListDSs= new List<ConvertRoughScorePart>();
            this.oListCAr = new List<ConvertRoughScorePart>();
            this.oListCAs = new List<ConvertRoughScorePart>();
        }

        /// <summary>
        /// Nothing here checks that the low age comes before the high age, or that month values
        /// stay within a year.
        /// </summary>
        public int iLowAgeYear { get; set; }
        public int iLowAgeMonth { get; set; }
        public int iHighAgeYear { get; set; }
        public int iHighAgeMonth { get; set; }
        public List<ConvertRoughScorePart> oListBDn { get; set; }
        public List<ConvertRoughScorePart> oListBDp { get; set; }
        public List<ConvertRoughScorePart> oListDSf { get; set; }
        public List<ConvertRoughScorePart> oListDSb { get; set; }
        public List<ConvertRoughScorePart> oListDSs { get; set; }
        public List<ConvertRoughScorePart> oListCAr { get; set; }
        public List<ConvertRoughScorePart> oListCAs { get; set; }
    }
    [System.SerializableAttribute()]
    public class ConvertRoughScorePart
    {
        public ConvertRoughScorePart()
        {
        }

        /// <summary>
        /// Nothing here enforces that iRowRoughScore is not above iHighRoughScore, or that parts
        /// are ordered or free of overlap.
        /// </summary>
        public int iScore { get; set; }
        public int iRowRoughScore { get; set; }
        public int iHighRoughScore { get; set; }
    }
}
