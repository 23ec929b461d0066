namespace GrapeCity.ActiveReports.Layout
{
    /// <summary>
    /// Defines modes how to break a page at the end of a scope.
    /// </summary>
    public enum EndSection
    {
        /// <summary>
        /// PageBreak mode is not used.
        /// </summary>
        None = 0,
        /// <summary>
        /// Regardless of odd or even pages, the next rendering output goes on a new page when PageBreak mode is set.
        /// </summary>
        PageBreak = 1,
        /// <summary>
        /// The rendering output goes on the next odd page when PageBreakOdd mode is set.
        /// </summary>
        PageBreakOdd = 2,
        /// <summary>
        /// The rendering output goes on the next even page when PageBreakEven mode is set.
        /// </summary>
        PageBreakEven = 3
    }
}
