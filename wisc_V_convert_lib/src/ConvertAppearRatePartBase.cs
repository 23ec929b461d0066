/*
 * Serializable base class that supplies the string sBaseRate to ConvertIndicatorAppearRatePart and
 * ConvertLowTestAppearRatePart, which add their own double columns.
 */
using System;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// 出現率コンバートパートクラス(基本)
    /// 基礎率
    /// </summary>
    [Serializable()]
    public class ConvertAppearRatePartBase
    {
        public ConvertAppearRatePartBase()
        {

        }

        /// <summary>基礎率</summary>
        public string sBaseRate { get; set; }

    }
}
