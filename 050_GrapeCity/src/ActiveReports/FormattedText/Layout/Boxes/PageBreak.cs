namespace GrapeCity.ActiveReports.FormattedText.Layout.Boxes
{
    /// <summary>
    /// Defines the page break modes of a box.
    /// </summary>
    internal enum PageBreak
    {
        /// <summary>
        /// Automatic page break.
        /// </summary>
        Auto = 0,

        /// <summary>
        /// Always break the page.
        /// </summary>
        Always = 1,

        /// <summary>
        /// Avoid breaking the page.
        /// </summary>
        Avoid = 2,

        /// <summary>
        /// Break to the next left page.
        /// </summary>
        Left = 3,

        /// <summary>
        /// Break to the next right page.
        /// </summary>
        Right = 4,
    }
}
