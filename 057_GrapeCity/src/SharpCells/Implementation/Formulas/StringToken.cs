namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>BIFF8 ptgStr: a string constant (at most 255 characters). Read and written by StringTokenSerializer.</summary>
    internal class StringToken : FormulaToken
    {
        public StringToken(FormulaTokenId id, string value)
            : base(id)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}
