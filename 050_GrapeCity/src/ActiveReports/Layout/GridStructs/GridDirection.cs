namespace GrapeCity.ActiveReports.Layout.GridStructs
{
    /// <summary>
    /// Defines possible direction of grid passes.
    /// </summary>
    internal enum GridDirection
    {
        /// <summary>
        /// Vertical direction.
        /// </summary>
        Row = 0,

        /// <summary>
        /// Horizontal direction.
        /// </summary>
        Column = 1
    }
}
