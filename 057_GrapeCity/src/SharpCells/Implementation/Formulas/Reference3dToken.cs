using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgRef3d / ptgRefErr3d: one cell of the sheet of an EXTERNSHEET entry. Read and
    /// written by Reference3dTokenSerializer; moved when cells of that sheet are inserted or
    /// deleted.
    /// </summary>
    internal class Reference3dToken : CellReferenceToken, IReferenceUpdatable
    {
        public Reference3dToken(FormulaTokenId id)
            : base(id)
        {
        }

        /// <summary>The EXTERNSHEET index as read (used when ExternalSheet is not known).</summary>
        public ushort SheetIndex { get; set; }

        public ExternalSheet ExternalSheet { get; set; }

        public void Update(CellRange4 cellReference, ShiftDirection shift, bool grow, ExternalSheet updated)
        {
            if (ExternalSheet != null && ExternalSheet == updated)
                UpdateCell(cellReference, shift, grow);
        }
    }
}
