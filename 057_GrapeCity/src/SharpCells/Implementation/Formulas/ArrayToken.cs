using System.Collections;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// The CHOOSE attribute of a BIFF8 formula with the token lists of its branches. Written from
    /// its callers (the formula serializer): when read, Positions holds the absolute stream
    /// position of each branch and, last, the end of the jump table's code.
    /// </summary>
    internal class ArrayToken : FormulaToken
    {
        private readonly ArrayList tokensArrays = new ArrayList();

        public ArrayToken(FormulaTokenId id, long[] positions)
            : base(id)
        {
            Positions = positions;
        }

        /// <summary>One token list (IList) per branch.</summary>
        public ArrayList TokensArrays
        {
            get { return tokensArrays; }
        }

        public long[] Positions { get; set; }
    }
}
