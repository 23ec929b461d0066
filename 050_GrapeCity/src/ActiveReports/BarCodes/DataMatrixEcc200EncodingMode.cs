namespace GrapeCity.ActiveReports.BarCodes
{
    /// <summary>
    /// The data encoding mode of a DataMatrix ECC200-2009 symbol.
    /// </summary>
    public enum DataMatrixEcc200EncodingMode
    {
        /// <summary>
        /// Algorithmically switches the data encoding between multiple encoding modes to create a highly dense barcode.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Auto")]
        Auto = -1,
        /// <summary>
        /// The ASCII data encoding mode.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Ascii")]
        ASCII = 0,
        /// <summary>
        /// The C40 data encoding mode.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="C40")]
        C40,
        /// <summary>
        /// The Text data encoding mode.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Text")]
        Text,
        /// <summary>
        /// The ANSI X12 data encoding mode.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="X12")]
        X12,
        /// <summary>
        /// The EDIFACT data encoding mode.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Edifact")]
        EDIFACT,
        /// <summary>
        /// The Byte data.
        /// </summary>
        [Barcode2DEnumInfo(Keyword="Byte")]
        Base256
    }
}
