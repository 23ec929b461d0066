namespace GrapeCity.ActiveReports.Rendering.Bidi
{
    /// <summary>
    /// Stores basic bidirectional types as defined by Unicode algorithm.
    /// </summary>
    public enum UnicodeCharacterCategory
    {
        /// <summary>
        /// Strong basic bidirectional category as defined by unicode algorithm.
        /// </summary>
        Strong,
        /// <summary>
        /// Weak basic bidirectional category as defined by unicode algorithm.
        /// </summary>
        Weak,
        /// <summary>
        /// Neutral basic bidirectional category as defined by unicode algorithm.
        /// </summary>
        Neutral
    }
}
