/*
 * Contract with two operations: Update, given a CellRange4, a ShiftDirection and a grow flag, and
 * ConvertToAbsolute against a base cell.
 */
using GrapeCity.SharpCells;


namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal interface ICellReferenceUpdater
    {
        void Update(CellRange4 cellReference, ShiftDirection shift, bool grow);
        void ConvertToAbsolute(CellRange4.Cell baseCell);
    }
}
