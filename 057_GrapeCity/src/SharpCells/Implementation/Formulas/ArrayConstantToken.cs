namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgArray: an array constant. Its values (double, string, bool, error code as
    /// ErrorValue, or null) are kept after the formula's tokens in the record; ArrayTokenSerializer
    /// reads them from there and writes them to the context's post data.
    /// </summary>
    internal class ArrayConstantToken : FormulaToken
    {
        public ArrayConstantToken(FormulaTokenId id, object[,] values)
            : base(id)
        {
            Values = values;
        }

        /// <summary>Values by [row, column].</summary>
        public object[,] Values { get; set; }

        /// <summary>An error constant inside an array (its BIFF error code).</summary>
        internal struct ErrorValue
        {
            public ErrorValue(byte code)
            {
                Code = code;
            }

            public byte Code;
        }
    }
}
