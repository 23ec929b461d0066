namespace GrapeCity.ActiveReports.FormattedText.Layout.Boxes
{
    /// <summary>
    /// Defines the sides of a box.
    /// </summary>
    internal enum BoxSide
    {
        /// <summary>
        /// The top side.
        /// </summary>
        Top = 0,

        /// <summary>
        /// The right side.
        /// </summary>
        Right = 1,

        /// <summary>
        /// The bottom side.
        /// </summary>
        Bottom = 2,

        /// <summary>
        /// The left side.
        /// </summary>
        Left = 3,
    }
}
