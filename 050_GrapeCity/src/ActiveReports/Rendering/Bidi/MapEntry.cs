namespace GrapeCity.ActiveReports.Rendering.Bidi
{
    /// <summary>
    /// Map entry for reordering substring.
    /// </summary>
    public struct MapEntry
    {
        /// <summary>
        /// Start position of the substring.
        /// </summary>
        public int Start;

        /// <summary>
        /// The length of substring.
        /// </summary>
        public int Length;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapEntry"/> structure with start position and substring length.
        /// </summary>
        /// <param name="start">Start position of the substring.</param>
        /// <param name="length">The length of substring.</param>
        public MapEntry(int start, int length)
        {
            // Start and Length count elements of the array that was split, such as CharType
            // entries, rather than UTF-16 units.
            Start = start;
            Length = length;
        }
    }
}
