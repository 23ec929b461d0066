using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 出現率　C12　領域
    /// </summary>
    [Serializable]
    public class RoughScoreAppearRate
    {
        /// <summary>
        /// 粗点
        /// </summary>
        public int iRoughScore { get; set; }

        /// <summary> 
        /// ラフのデータタイプ
        /// </summary>
        public ConvertDefine.EN_RoughDataType enRoughDataType { get; set; }

        /// <summary>
        /// 出現率
        /// </summary>
        public double dAppearRate { get; set; }

        /// <summary>
        /// 出現率がnullだった場合にＦａｌｓｅにする
        /// </summary>
        public bool isValidity { get; set; }
    }
}
