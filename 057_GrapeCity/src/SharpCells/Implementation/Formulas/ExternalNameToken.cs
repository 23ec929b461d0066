namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgNameX: a name from the EXTERNSHEET entry SheetIndex (1-based name index in that
    /// book). Read and written by ExternalNameTokenSerializer.
    /// </summary>
    internal class ExternalNameToken : NameToken
    {
        public ExternalNameToken(FormulaTokenId id, ushort sheetIndex, ushort nameIndex)
            : base(id, nameIndex)
        {
            SheetIndex = sheetIndex;
        }

        public ushort SheetIndex { get; set; }
    }
}
