namespace GrapeCity.ActiveReports.FormattedText.Layout.Boxes
{
    /// <summary>
    /// Defines the types of a box.
    /// </summary>
    internal enum BoxType
    {
        /// <summary>
        /// Block box.
        /// </summary>
        Block = 0,

        /// <summary>
        /// Inline box.
        /// </summary>
        Inline = 1,
    }
}
