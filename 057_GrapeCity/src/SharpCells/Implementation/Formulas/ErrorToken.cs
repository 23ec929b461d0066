namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>BIFF8 ptgErr: an error constant (its BIFF error code). Read and written by ErrorTokenSerializer.</summary>
    internal class ErrorToken : FormulaToken
    {
        public ErrorToken(FormulaTokenId id, byte code)
            : base(id)
        {
            Code = code;
        }

        public byte Code { get; set; }
    }
}
