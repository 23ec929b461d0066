namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgFunc: a call of a built-in function with a fixed number of arguments (its function
    /// table index). Read and written by FunctionTokenSerializer.
    /// </summary>
    internal class FunctionToken : FormulaToken
    {
        public FunctionToken(FormulaTokenId id, ushort functionIndex)
            : base(id)
        {
            FunctionIndex = functionIndex;
        }

        /// <summary>The 16-bit function word as stored (bit 15 marks a command-equivalent function).</summary>
        public ushort FunctionIndex { get; set; }
    }
}
