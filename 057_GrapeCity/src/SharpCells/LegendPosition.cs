/*
 * Chart legend positions; Bottom is 0, so it is the default value.
 */
namespace GrapeCity.SharpCells
{
    internal enum LegendPosition
    {
        Bottom = 0,
        Corner = 1,
        Top = 2,
        Right = 3,
        Left = 4
    }
}
