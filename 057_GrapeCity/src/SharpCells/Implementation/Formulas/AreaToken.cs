using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgArea / ptgAreaErr / ptgAreaN: a cell range of the formula's own sheet. Read and
    /// written by AreaTokenSerializer; moved by the formula when cells of its sheet are inserted
    /// or deleted.
    /// </summary>
    internal class AreaToken : AreaReferenceToken, ICellReferenceUpdater
    {
        private const int AreaN = 0x2D;

        public AreaToken(FormulaTokenId id)
            : base(id)
        {
        }

        private bool IsShared
        {
            get { return FormulaTokenSerializer.BaseIdOf(Id) == AreaN; }
        }

        /// <summary>Shared-formula offsets are left alone; ConvertToAbsolute turns them into cells first.</summary>
        public void Update(CellRange4 cellReference, ShiftDirection shift, bool grow)
        {
            if (!IsShared)
                UpdateArea(cellReference, shift, grow);
        }

        /// <summary>
        /// Turns a shared-formula range (ptgAreaN, relative parts stored as offsets from the cell
        /// that uses the formula) into a plain ptgArea for that cell.
        /// </summary>
        public void ConvertToAbsolute(CellRange4.Cell baseCell)
        {
            if (!IsShared)
                return;
            if (FirstRowRelative)
                FirstRow = CellReferenceToken.AbsoluteRow(FirstRow, baseCell.Row.Index);
            if (LastRowRelative)
                LastRow = CellReferenceToken.AbsoluteRow(LastRow, baseCell.Row.Index);
            if (FirstColumnRelative)
                FirstColumn = CellReferenceToken.AbsoluteColumn(FirstColumn, baseCell.Col.Index);
            if (LastColumnRelative)
                LastColumn = CellReferenceToken.AbsoluteColumn(LastColumn, baseCell.Col.Index);
            Id = CellReferenceToken.WithoutSharedBit(Id);
        }
    }
}
