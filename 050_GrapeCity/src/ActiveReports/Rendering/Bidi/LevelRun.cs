namespace GrapeCity.ActiveReports.Rendering.Bidi
{
    /// <summary>
    /// Defines a level run, a maximal substring of characters having the same resolved level.
    /// </summary>
    public struct LevelRun
    {
        /// <summary>
        /// The element of <see cref="UnicodeClass"/>.
        /// </summary>
        public UnicodeClass Eor;

        /// <summary>
        /// The element of <see cref="UnicodeClass"/>.
        /// </summary>
        public UnicodeClass Sor;

        /// <summary>
        /// Defines the embedding level of characters.
        /// </summary>
        public int Level;

        /// <summary>
        /// The array containing resolved character types.
        /// </summary>
        public CharType[] Characters;
        
        /// <summary>
        /// Gets the element of <see cref="UnicodeClass"/> - <see cref="UnicodeClass.LeftToRight"/> or <see cref="UnicodeClass.RightToLeft"/>.
        /// </summary>
        public UnicodeClass OrderingType
        {
            get
            {
                // Odd levels are ordered right-to-left and even levels, including 0,
                // left-to-right.
                if (Level % 2 != 0)
                {
                    return UnicodeClass.RightToLeft;
                }

                return UnicodeClass.LeftToRight;
            }
        }
    }
}
