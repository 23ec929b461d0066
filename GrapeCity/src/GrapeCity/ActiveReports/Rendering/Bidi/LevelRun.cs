namespace GrapeCity.ActiveReports.Rendering.Bidi
{
    /// <summary>
    /// Represents a Bidi level run, this is defined as a maximum subset of the paragraph string
    /// overwhich there are no explicit level changes.(Eg Left to Right Embedding)
    /// Elements contain the unicode block and a resulting character type field which will be translated
    /// to whatever renderer you are using.
    /// </summary>
    public struct LevelRun
    {
        /// <summary>
        /// The actual character types.
        /// </summary>
        public CharType[] Characters;

        /// <summary>
        /// The level for this run.
        /// </summary>
        public int Level;

        /// <summary>
        /// The end of run ordering type for this run.
        /// </summary>
        public UnicodeClass Eor;

        /// <summary>
        /// The start of run ordering type for this run.
        /// </summary>
        public UnicodeClass Sor;

        /// <summary>
        /// Gets the OrderingType for this level run.
        /// </summary>
        public UnicodeClass OrderingType
        {
            // Even levels run left to right and odd levels run right to left. For example, level 0
            // gives LeftToRight and level 1 gives RightToLeft.
            get
            {
                if (Level % 2 == 0)
                {
                    return UnicodeClass.LeftToRight;
                }
                else
                {
                    return UnicodeClass.RightToLeft;
                }
            }
        }
    }
}
