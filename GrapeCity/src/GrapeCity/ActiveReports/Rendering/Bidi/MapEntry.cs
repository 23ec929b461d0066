namespace GrapeCity.ActiveReports.Rendering.Bidi
{
    /// <summary>
    /// Maps a starting position and length in some other datastructure.
    /// </summary>
    public struct MapEntry
    {
        /// <summary>
        /// Creates a new MapEntry, indicating the start of this entry and the length.
        /// </summary>
        /// <param name="start">Starting location of this entry.</param>
        /// <param name="length">Length of this entry.</param>
        public MapEntry(int start, int length)
        {
            // No range check; callers keep Start and Length non-negative.
            Start = start;
            Length = length;
        }

        /// <summary>
        /// The starting location of this entry.
        /// </summary>
        public int Start;

        /// <summary>
        /// The length of this entry.
        /// </summary>
        public int Length;
    }
}
