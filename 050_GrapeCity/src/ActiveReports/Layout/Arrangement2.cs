using System;

namespace GrapeCity.ActiveReports.Layout
{
    /// <summary>
    /// Defines the various possibilities of how to arrange a series of stackable boxes along two axis per cell.
    /// </summary>
    [Flags]
    internal enum Arrangement2 : byte
    {
        /// <summary>
        /// No arrangement.
        /// </summary>
        None = 0,

        /// <summary>
        /// In vertical arrangement direction children are stacked from first starting index of grid.
        /// </summary>
        VFirst = 0x10,

        /// <summary>
        /// In vertical arrangement direction children are stacked from last starting index of grid.
        /// </summary>
        VLast = 0x20,

        /// <summary>
        /// In horizontal arrangement direction children are stacked from first starting index of grid.
        /// </summary>
        HFirst = 0x40,

        /// <summary>
        /// In horizontal arrangement direction children are stacked from last starting index of grid.
        /// </summary>
        HLast = 0x80,

        /// <summary>
        /// All children are stacked in vertical and horizontal arrangement directions.
        /// </summary>
        All = 0xF0,
    }
}
