using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 補助情報入力　Ｐｒｏｃ領域　出現率　Ｐａｒｔ
    /// </summary>
    [Serializable]
    public class RoughScoreAppearRateDetail : ConvertAppearRatePartBase
    {
        /// <summary>
        /// Sets nothing itself: the score stays 0 and every rate stays 0.0 until assigned, so an
        /// unassigned rate reads the same as a stored zero.
        /// </summary>
        public RoughScoreAppearRateDetail()
        {

        }

        /// <summary>
        /// 　　　粗点
        /// </summary>
        public int dRoughScore { get; set; }

        /// <summary>
        ///　　　同一性誤	  
        /// </summary>
        public double BdDeRate { get; set; }


        /// <summary>
        /// 　　　近似性誤	    
        /// </summary>
        public double BdReRate { get; set; }



        /// <summary>
        /// 　　　非同一性誤 
        /// </summary>
        public double CdReRate { get; set; }


        /// <summary>
        ///　　　逸脱反応その他
        /// </summary>
        public double SsSeRate { get; set; }


        /// <summary>
        /// 　　　空白反応
        /// </summary>
        public double SsReRate { get; set; }


    }
}
