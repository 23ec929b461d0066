/*
 * Serializable data containers holding tables of rough-score bounds, each row keyed by an age
 * string, with no logic of their own. ConvertRoughAge keeps one list of ConvertRoughAgePart per
 * code: sixteen two-letter codes and seven longer ones. The seven longer codes match the list
 * names in ConvertProcScore, so code filling or reading both classes can pair lists by name.
 * Callers add rows and search them; nothing here sorts or validates the rows.
 */
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    [System.SerializableAttribute()]
    public class ConvertRoughAge
    {
        /// <summary>
        /// All 23 lists are created empty here. Adding a new list needs both a property and a
        /// matching line in this constructor; otherwise it stays null and the first Add throws a
        /// NullReferenceException.
        /// </summary>
        public ConvertRoughAge()
        {
            this.oListBD = new List<ConvertRoughAgePart>();
            this.oListSI = new List<ConvertRoughAgePart>();
            this.oListMR = new List<ConvertRoughAgePart>();
            this.oListDS = new List<ConvertRoughAgePart>();
            this.oListCD= new List<ConvertRoughAgePart>();
            this.oListVC = new List<ConvertRoughAgePart>();
            this.oListFW = new List<ConvertRoughAgePart>();
            this.oListVP = new List<ConvertRoughAgePart>();
            this.oListPS = new List<ConvertRoughAgePart>();
            this.oListSS = new List<ConvertRoughAgePart>();
            this.oListIN = new List<ConvertRoughAgePart>();
            this.oListPC = new List<ConvertRoughAgePart>();
            this.oListLN = new List<ConvertRoughAgePart>();
            this.oListCA = new List<ConvertRoughAgePart>();
            this.oListCO = new List<ConvertRoughAgePart>();
            this.oListAR = new List<ConvertRoughAgePart>();
            this.oListBDn = new List<ConvertRoughAgePart>();
            this.oListBDp = new List<ConvertRoughAgePart>();
            this.oListDSf = new List<ConvertRoughAgePart>();
            this.oListDSb = new List<ConvertRoughAgePart>();
            this.oListDSs = new List<ConvertRoughAgePart>();
            this.oListCAr = new List<ConvertRoughAgePart>();
            this.oListCAs = new List<ConvertRoughAgePart>();
        }
        public List<ConvertRoughAgePart> oListBD { get; set; }
        public List<ConvertRoughAgePart> oListSI { get; set; }
        public List<ConvertRoughAgePart> oListMR { get; set; }
        public List<ConvertRoughAgePart> oListDS { get; set; }
        public List<ConvertRoughAgePart> oListCD { get; set; }
        public List<ConvertRoughAgePart> oListVC { get; set; }
        public List<ConvertRoughAgePart> oListFW { get; set; }
        public List<ConvertRoughAgePart> oListVP { get; set; }
        public List<ConvertRoughAgePart> oListPS { get; set; }
        public List<ConvertRoughAgePart> oListSS { get; set; }
        public List<ConvertRoughAgePart> oListIN { get; set; }
        public List<ConvertRoughAgePart> oListPC { get; set; }
        public List<ConvertRoughAgePart> oListLN { get; set; }
        public List<ConvertRoughAgePart> oListCA { get; set; }
        public List<ConvertRoughAgePart> oListCO { get; set; }
        public List<ConvertRoughAgePart> oListAR { get; set; }
        /// <summary>
        /// These seven lists carry the same suffixes as the lists in ConvertProcScore.
        /// </summary>
        public List<ConvertRoughAgePart> oListBDn { get; set; }
        public List<ConvertRoughAgePart> oListBDp { get; set; }
        public List<ConvertRoughAgePart> oListDSf { get; set; }
        public List<ConvertRoughAgePart> oListDSb { get; set; }
        public List<ConvertRoughAgePart> oListDSs { get; set; }
        public List<ConvertRoughAgePart> oListCAr { get; set; }
        public List<ConvertRoughAgePart> oListCAs { get; set; }
    }

    /// <summary>
    /// One table row: an age key and two rough-score bounds.
    /// </summary>
    [System.SerializableAttribute()]
    public class ConvertRoughAgePart
    {
        public ConvertRoughAgePart()
        {
        }
        /// <summary>
        /// The age is kept as text, unlike the integer year and month fields in ConvertProcScore.
        /// Any parsing or comparison happens in the caller, so the exact string format matters
        /// there.
        /// </summary>
        public string sAge { get; set; }
        public int iRowRoughScore { get; set; }
        public int iHighRoughScore { get; set; }
    }
}
