/*
 * Drawing object that also exposes start and end column and row ids.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal interface IDrawingAnchor : IDrawingObject
    {
        int FromColumnId { get; }
        int FromRowId { get; }
        int ToColumnId { get; }
        int ToRowId { get; }
    }
}
