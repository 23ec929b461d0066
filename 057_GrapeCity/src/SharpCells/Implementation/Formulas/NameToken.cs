namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>BIFF8 ptgName: a defined name of this workbook (1-based NAME record index). Read and written by NameTokenSerializer.</summary>
    internal class NameToken : FormulaToken
    {
        public NameToken(FormulaTokenId id, ushort nameIndex)
            : base(id)
        {
            NameIndex = nameIndex;
        }

        public ushort NameIndex { get; set; }
    }
}
