namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>BIFF8 ptgBool: a logical constant. Read and written by BooleanTokenSerializer.</summary>
    internal class BooleanToken : FormulaToken
    {
        public BooleanToken(FormulaTokenId id, bool value)
            : base(id)
        {
            Value = value;
        }

        public bool Value { get; set; }
    }
}
