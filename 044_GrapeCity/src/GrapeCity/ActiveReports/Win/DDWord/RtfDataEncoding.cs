namespace GrapeCity.ActiveReports.Win.DDWord
{
    /// <summary>
    /// Data encoding of the reader input.
    /// </summary>
    internal enum RtfDataEncoding
    {
        /// <summary>
        /// risNorm
        /// </summary>
        risNorm,
        /// <summary>
        /// risBin
        /// </summary>
        risBin,
        /// <summary>
        /// risHex
        /// </summary>
        risHex
    }
}
