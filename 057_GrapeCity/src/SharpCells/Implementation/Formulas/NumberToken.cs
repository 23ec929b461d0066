namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>BIFF8 ptgNum: a floating-point constant. Read and written by NumberTokenSerializer.</summary>
    internal class NumberToken : FormulaToken
    {
        public NumberToken(FormulaTokenId id, double value)
            : base(id)
        {
            Value = value;
        }

        public double Value { get; set; }
    }
}
