namespace GrapeCity.ActiveReports.FormattedText.Layout
{
    /// <summary>
    /// Defines where a box is floated.
    /// </summary>
    internal enum FloatLocation
    {
        /// <summary>
        /// The box is floated to the left.
        /// </summary>
        Left = 0,

        /// <summary>
        /// The box is floated to the right.
        /// </summary>
        Right = 1,

        /// <summary>
        /// The box is not floated.
        /// </summary>
        None = 2,
    }
}
