namespace GrapeCity.ActiveReports.BarCodes
{
    /// <summary>
    /// The DataMatrix ECC algorithm type.
    /// </summary>
    public enum DataMatrixEccMode
    {
        /// <summary>
        /// The ECC 000 algorithm type.
        /// </summary>
        [Barcode2DEncodingModeInfo(Keyword = "Ecc000")]
        ECC000,
        /// <summary>
        /// The ECC 050 algorithm type.
        /// </summary>
        [Barcode2DEncodingModeInfo(Keyword = "Ecc050")]
        ECC050,
        /// <summary>
        /// The ECC 080 algorithm type.
        /// </summary>
        [Barcode2DEncodingModeInfo(Keyword = "Ecc080")]
        ECC080,
        /// <summary>
        /// The ECC 100 algorithm type.
        /// </summary>
        [Barcode2DEncodingModeInfo(Keyword = "Ecc100")]
        ECC100,
        /// <summary>
        /// The ECC 140 algorithm type.
        /// </summary>
        [Barcode2DEncodingModeInfo(Keyword = "Ecc140")]
        ECC140,
        /// <summary>
        /// The ECC 200 algorithm type.
        /// </summary>
        [Barcode2DEncodingModeInfo(Keyword = "Ecc200")]
        ECC200
    }
}
