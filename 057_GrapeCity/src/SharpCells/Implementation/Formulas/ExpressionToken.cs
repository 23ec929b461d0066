namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgExp / ptgTbl: the formula belongs to the shared formula or table whose first cell is
    /// at Row, Column. Read and written by ExpressionTokenSerializer.
    /// </summary>
    internal class ExpressionToken : FormulaToken
    {
        public ExpressionToken(FormulaTokenId id, int row, int column)
            : base(id)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; set; }

        public int Column { get; set; }
    }
}
