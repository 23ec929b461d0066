namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// A BIFF8 space attribute (tAttrSpace): a run of spaces or line breaks that the formula reader
    /// attaches to the next real token. Written from its callers (the formula serializer); the
    /// SpaceType numbers are the attribute's type byte (the writer emits 0 for spaces before a
    /// token and 4 for spaces after it).
    /// </summary>
    internal class SpaceToken : FormulaToken
    {
        internal enum SpaceType : byte
        {
            Space = 0x00,
            Enter = 0x01,
            PreSpace = 0x02,
            PreEnter = 0x03,
            PostSpace = 0x04,
            PostEnter = 0x05,
            PreFormulaSpace = 0x06
        }

        public SpaceToken(FormulaTokenId id, SpaceType space, int spaceCount)
            : base(id)
        {
            Space = space;
            SpaceCount = spaceCount;
        }

        public SpaceType Space { get; set; }

        /// <summary>Number of space or line-break characters.</summary>
        public int SpaceCount { get; set; }
    }
}
