using System;

namespace GrapeCity.ActiveReports.Layout
{
    /// <summary>
    /// Defines the various possibilities of how to arrange a series of stackable boxes along an axis.
    /// </summary>
    [Flags]
    internal enum Arrangement
    {
        /// <summary>
        /// Children are stacked one after another.
        /// </summary>
        None = 0,

        /// <summary>
        /// Children are stacked at the beginning of the stackable box.
        /// </summary>
        First = 1,

        /// <summary>
        /// Children are stacked at the end of the stackable box.
        /// </summary>
        Last = 2,

        /// <summary>
        /// Children are stacked at the beginning and the end of the stackable box.
        /// </summary>
        Both = 3,
    }
}
