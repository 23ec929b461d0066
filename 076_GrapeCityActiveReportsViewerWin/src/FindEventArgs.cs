using System;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// Specifies the Data for <see cref="Viewer.FindWasClicked" />.
    /// </summary>
    public sealed class FindEventArgs : EventArgs
    {
        /// <summary>
        /// Values are stored as given, with no range check on pageIndex.
        /// </summary>
        public FindEventArgs(bool found, int pageIndex)
        {
            Found = found;
            PageIndex = pageIndex;
        }


        /// <summary>
        /// Leaves Found false and PageIndex 0.
        /// </summary>
        public FindEventArgs()
        {
        }

        /// <summary>
        /// Gets a value indicating whether the match was found.
        /// </summary>
        /// <value>
        /// <c>true</c> if a match was found; otherwise, <c>false</c>.
        /// </value>
        public bool Found { get; private set; }

        /// <summary>
        /// 0-indexed page index where match is found
        /// Gets an actual page number where match is found by subtracting one from this property value.
        /// </summary>
        public int PageIndex { get; private set; }
    }
}
