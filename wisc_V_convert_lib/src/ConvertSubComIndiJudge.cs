/*
 * Serializable threshold tables, nested three levels deep: a list of per-age entries, each holding
 * four significance-level parts, each part holding three doubles for the index pairs GaiFsiq,
 * GaiCpi and WmiAwmi. Callers pick an entry by iAge, then a part by significance level.
 */
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    [System.SerializableAttribute()]
    public class ConvertSubComIndiJudge
    {
        public ConvertSubComIndiJudge()
        {
            this.oListData = new List<ConvertSubComIndiJudgeAge>();
        }
        public List<ConvertSubComIndiJudgeAge> oListData { get; set; }
    }

    [System.SerializableAttribute()]

    public class ConvertSubComIndiJudgeAge
    {
        /// <summary>
        /// All four parts are created here, so a new entry never has a null part unless a setter
        /// replaces one. Their doubles start at 0.0 until they are filled.
        /// </summary>
        public ConvertSubComIndiJudgeAge()
        {
            this.oSigLevel01Data = new ConvertSubComIndiJudgePart();
            this.oSigLevel05Data = new ConvertSubComIndiJudgePart();
            this.oSigLevel10Data = new ConvertSubComIndiJudgePart();
            this.oSigLevel15Data = new ConvertSubComIndiJudgePart();
        }
        /// <summary>
        /// Nothing here requires ages to be unique or sorted in the outer list.
        /// </summary>
        public int iAge { get; set; }
        public ConvertSubComIndiJudgePart oSigLevel01Data { get; set; }
        public ConvertSubComIndiJudgePart oSigLevel05Data { get; set; }
        public ConvertSubComIndiJudgePart oSigLevel10Data { get; set; }
        public ConvertSubComIndiJudgePart oSigLevel15Data { get; set; }

    }

    [System.SerializableAttribute()]

    public class ConvertSubComIndiJudgePart
    {
        public ConvertSubComIndiJudgePart()
        {

        }
        public double GaiFsiq { get; set; }
        public double GaiCpi { get; set; }
        public double WmiAwmi { get; set; }
    }
}
