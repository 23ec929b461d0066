/*
 * Header hit-test results for the grid: normal, insert column, insert row, resize, or empty.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Adorners
{
    internal enum HeaderHitStates
    {
        Normal,
        InsertColumn,
        InsertRow,
        Resize,
        Empty
    }
}
