namespace GrapeCity.ActiveReports.FormattedText.Layout.Boxes
{
    /// <summary>
    /// Defines the states of a link.
    /// </summary>
    internal enum LinkState
    {
        /// <summary>
        /// Normal link.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Visited link.
        /// </summary>
        Visited = 1,

        /// <summary>
        /// Active link.
        /// </summary>
        Active = 2,

        /// <summary>
        /// Hovered link.
        /// </summary>
        Hover = 3,

        /// <summary>
        /// Focused link.
        /// </summary>
        Focus = 4,
    }
}
