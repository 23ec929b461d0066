/*
 * Line styles 0 to 6; the numbers differ from SharpCells.LineStyle, e.g. DashDot is 3 here and 2
 * there, so an int cast between them does not keep the style.
 */
namespace GrapeCity.ActiveReports.Export.Excel.DDR.Common
{
    internal enum LineStyle
    {
        Solid = 0,
        Dashed = 1,
        Dotted = 2,
        DashDot = 3,
        DashDotDot = 4,
        Double = 5,
        Transparent = 6,
    }
    
}
