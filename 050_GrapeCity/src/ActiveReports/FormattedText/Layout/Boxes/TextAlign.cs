namespace GrapeCity.ActiveReports.FormattedText.Layout.Boxes
{
    /// <summary>
    /// Defines the horizontal alignments of text.
    /// </summary>
    internal enum TextAlign
    {
        /// <summary>
        /// Left aligned text.
        /// </summary>
        Left = 0,

        /// <summary>
        /// Right aligned text.
        /// </summary>
        Right = 1,

        /// <summary>
        /// Centered text.
        /// </summary>
        Center = 2,

        /// <summary>
        /// Justified text.
        /// </summary>
        Justify = 3,

        /// <summary>
        /// Justified text including the last line.
        /// </summary>
        JustifyAll = 4,
    }
}
