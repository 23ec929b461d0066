namespace GrapeCity.ActiveReports.BarCodes
{
    /// <summary>
    /// The DataMatrix ECC000-140 symbol size.
    /// </summary>
    public enum DataMatrixEcc000_140SymbolSize
    {
        /// <summary>
        /// Represents an automatically calculated symbol size.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Auto")]
        Auto = -1,
        /// <summary>
        /// A size of 9 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq9")]
        Square9 = 0,
        /// <summary>
        /// A size of 11 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq11")]
        Square11,
        /// <summary>
        /// A size of 13 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq13")]
        Square13,
        /// <summary>
        /// A size of 15 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq15")]
        Square15,
        /// <summary>
        /// A size of 17 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq17")]
        Square17,
        /// <summary>
        /// A size of 19 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq19")]
        Square19,
        /// <summary>
        /// A size of 21 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq21")]
        Square21,
        /// <summary>
        /// A size of 23 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq23")]
        Square23,
        /// <summary>
        /// A size of 25 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq25")]
        Square25,
        /// <summary>
        /// A size of 27 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq27")]
        Square27,
        /// <summary>
        /// A size of 29 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq29")]
        Square29,
        /// <summary>
        /// A size of 31 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq31")]
        Square31,
        /// <summary>
        /// A size of 33 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq33")]
        Square33,
        /// <summary>
        /// A size of 35 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq35")]
        Square35,
        /// <summary>
        /// A size of 37 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq37")]
        Square37,
        /// <summary>
        /// A size of 39 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq39")]
        Square39,
        /// <summary>
        /// A size of 41 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq41")]
        Square41,
        /// <summary>
        /// A size of 43 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq43")]
        Square43,
        /// <summary>
        /// A size of 45 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq45")]
        Square45,
        /// <summary>
        /// A size of 47 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq47")]
        Square47,
        /// <summary>
        /// A size of 49 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Sq49")]
        Square49
    }
}
