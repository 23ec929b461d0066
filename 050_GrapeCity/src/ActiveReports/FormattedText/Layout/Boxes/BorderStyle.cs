namespace GrapeCity.ActiveReports.FormattedText.Layout.Boxes
{
    /// <summary>
    /// Defines the styles of a box border.
    /// </summary>
    internal enum BorderStyle
    {
        /// <summary>
        /// No border.
        /// </summary>
        None = 0,

        /// <summary>
        /// Hidden border.
        /// </summary>
        Hidden = 1,

        /// <summary>
        /// Dotted border.
        /// </summary>
        Dotted = 2,

        /// <summary>
        /// Dashed border.
        /// </summary>
        Dashed = 3,

        /// <summary>
        /// Solid border.
        /// </summary>
        Solid = 4,

        /// <summary>
        /// Double border.
        /// </summary>
        Double = 5,

        /// <summary>
        /// Groove border.
        /// </summary>
        Groove = 6,

        /// <summary>
        /// Ridge border.
        /// </summary>
        Ridge = 7,

        /// <summary>
        /// Inset border.
        /// </summary>
        Inset = 8,

        /// <summary>
        /// Outset border.
        /// </summary>
        Outset = 9,
    }
}
