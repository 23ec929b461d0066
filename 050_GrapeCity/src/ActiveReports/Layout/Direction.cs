namespace GrapeCity.ActiveReports.Layout
{
    /// <summary>
    /// Defines the various possibilities of how to arrange a series of stackable boxes to fill a stackable container.
    /// </summary>
    internal enum Direction
    {
        /// <summary>
        /// Children are stacked in the height direction of the stackable box.
        /// </summary>
        Vertical = 0,

        /// <summary>
        /// Children are stacked in the width direction of the stackable box.
        /// </summary>
        Horizontal = 1,
    }
}
