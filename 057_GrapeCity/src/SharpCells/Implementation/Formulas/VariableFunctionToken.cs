namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgFuncVar: a call of a function with a variable number of arguments. Read and
    /// written by VariableFunctionTokenSerializer.
    /// </summary>
    internal class VariableFunctionToken : FunctionToken
    {
        public VariableFunctionToken(FormulaTokenId id, byte argumentCount, ushort functionIndex)
            : base(id, functionIndex)
        {
            ArgumentCount = argumentCount;
        }

        /// <summary>The argument byte as stored (bit 7 is the prompt flag).</summary>
        public byte ArgumentCount { get; set; }
    }
}
