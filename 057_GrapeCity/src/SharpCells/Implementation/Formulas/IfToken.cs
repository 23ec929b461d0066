using System.Collections;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// The IF attribute of a BIFF8 formula with the tokens of its two branches. Written from its
    /// callers (the formula serializer): when read, FalsePosition is the stream position the IF
    /// attribute jumps to (the start of the false branch, after the true branch's Goto).
    /// </summary>
    internal class IfToken : FormulaToken
    {
        private IList trueTokens = new ArrayList();
        private IList falseTokens = new ArrayList();

        public IfToken(FormulaTokenId id)
            : base(id)
        {
        }

        public IList TrueTokens
        {
            get { return trueTokens; }
            set { trueTokens = value; }
        }

        public IList FalseTokens
        {
            get { return falseTokens; }
            set { falseTokens = value; }
        }

        public long FalsePosition { get; set; }
    }
}
