/*
 * Four cell edges, Top, Bottom, Left, Right, numbered 0 to 3, the same order as SharpCells
 * BordersIndex edges.
 */
namespace GrapeCity.ActiveReports.Export.Excel.DDR.Common
{
    internal enum BorderIndex
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
