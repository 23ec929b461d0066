namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>BIFF8 ptgInt: an integer constant 0-65535. Read and written by IntegerTokenSerializer.</summary>
    internal class IntegerToken : FormulaToken
    {
        public IntegerToken(FormulaTokenId id, ushort value)
            : base(id)
        {
            Value = value;
        }

        public ushort Value { get; set; }
    }
}
