namespace GrapeCity.ActiveReports.Win.DDWord
{
    /// <summary>
    /// SectionBreakKind
    /// </summary>
    internal enum SectionBreakKind
    {
        /// <summary>
        /// sbkNon
        /// </summary>
        sbkNon,
        /// <summary>
        /// sbkCol
        /// </summary>
        sbkCol,
        /// <summary>
        /// sbkEven
        /// </summary>
        sbkEvn,
        /// <summary>
        /// sbkOdd
        /// </summary>
        sbkOdd,
        /// <summary>
        /// sbkPg
        /// </summary>
        sbkPg
    }
}
