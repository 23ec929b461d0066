/*
 * Update takes the same arguments as ICellReferenceUpdater's Update plus an ExternalSheet, and the
 * type also carries its own settable ExternalSheet.
 */
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal interface IReferenceUpdatable
    {
        void Update(CellRange4 cellReference, ShiftDirection shift, bool grow, ExternalSheet updated);
        ExternalSheet ExternalSheet { get; set; }
    }
}
