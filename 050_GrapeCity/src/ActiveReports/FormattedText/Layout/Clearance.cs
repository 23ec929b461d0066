namespace GrapeCity.ActiveReports.FormattedText.Layout
{
    /// <summary>
    /// Defines all valid values for clearance mode. This mode decides whether a block box may appear on left or right of previous floated boxes.
    /// </summary>
    internal enum Clearance
    {
        /// <summary>
        /// No clearance. Default mode for inline boxes.
        /// </summary>
        None = 0,

        /// <summary>
        /// Block box shall not be moved down as long there are floated boxes on the left.
        /// </summary>
        Left = 1,

        /// <summary>
        /// Block box shall not be moved down as long there are floated boxes on the right.
        /// </summary>
        Right = 2,

        /// <summary>
        /// Block box shall not be moved down as long there are floated boxes on the left or right.
        /// </summary>
        Both = 3,
    }
}
