namespace GrapeCity.ActiveReports.BarCodes
{
    /// <summary>
    /// The DataMatrix ECC200-2009 symbol size.
    /// </summary>
    public enum DataMatrixEcc200SymbolSize
    {
        /// <summary>
        /// Represents an automatically calculated square symbol size.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "SqAuto")]
        SquareAuto = -2,
        /// <summary>
        /// Represents an automatically calculated rectangular symbol size.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "RectAuto")]
        RectangularAuto = -1,
        /// <summary>
        /// A size of 10 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq10")]
        Square10 = 0,
        /// <summary>
        /// A size of 12 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq12")]
        Square12,
        /// <summary>
        /// A size of 14 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq14")]
        Square14,
        /// <summary>
        /// A size of 16 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq16")]
        Square16,
        /// <summary>
        /// A size of 18 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq18")]
        Square18,
        /// <summary>
        /// A size of 20 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq20")]
        Square20,
        /// <summary>
        /// A size of 22 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq22")]
        Square22,
        /// <summary>
        /// A size of 24 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq24")]
        Square24,
        /// <summary>
        /// A size of 26 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq26")]
        Square26,
        /// <summary>
        /// A size of 32 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq32")]
        Square32,
        /// <summary>
        /// A size of 36 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq36")]
        Square36,
        /// <summary>
        /// A size of 40 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq40")]
        Square40,
        /// <summary>
        /// A size of 44 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq44")]
        Square44,
        /// <summary>
        /// A size of 48 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq48")]
        Square48,
        /// <summary>
        /// A size of 52 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq52")]
        Square52,
        /// <summary>
        /// A size of 64 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq64")]
        Square64,
        /// <summary>
        /// A size of 72 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq72")]
        Square72,
        /// <summary>
        /// A size of 80 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq80")]
        Square80,
        /// <summary>
        /// A size of 88 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq88")]
        Square88,
        /// <summary>
        /// A size of 96 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq96")]
        Square96,
        /// <summary>
        /// A size of 104 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq104")]
        Square104,
        /// <summary>
        /// A size of 120 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq120")]
        Square120,
        /// <summary>
        /// A size of 132 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq132")]
        Square132,
        /// <summary>
        /// A size of 144 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Sq144")]
        Square144,
        /// <summary>
        /// A size of 8x18 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Rct8x18")]
        Rectangular8x18,
        /// <summary>
        /// A size of 8x32 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Rct8x32")]
        Rectangular8x32,
        /// <summary>
        /// A size of 12x26 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Rct12x26")]
        Rectangular12x26,
        /// <summary>
        /// A size of 12x36 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Rct12x36")]
        Rectangular12x36,
        /// <summary>
        /// A size of 16x36 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Rct16x36")]
        Rectangular16x36,
        /// <summary>
        /// A size of 16x48 modules.
        /// </summary>
        [Barcode2DEnumInfo(Keyword = "Rct16x48")]
        Rectangular16x48
    }
}
