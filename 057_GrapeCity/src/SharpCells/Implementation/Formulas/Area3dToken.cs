using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgArea3d / ptgAreaErr3d: a cell range of the sheet of an EXTERNSHEET entry. Read and
    /// written by Area3dTokenSerializer; moved when cells of that sheet are inserted or deleted.
    /// </summary>
    internal class Area3dToken : AreaReferenceToken, IReferenceUpdatable
    {
        public Area3dToken(FormulaTokenId id)
            : base(id)
        {
        }

        /// <summary>The EXTERNSHEET index as read (used when ExternalSheet is not known).</summary>
        public ushort SheetIndex { get; set; }

        public ExternalSheet ExternalSheet { get; set; }

        public void Update(CellRange4 cellReference, ShiftDirection shift, bool grow, ExternalSheet updated)
        {
            if (ExternalSheet != null && ExternalSheet == updated)
                UpdateArea(cellReference, shift, grow);
        }
    }
}
