/*
 * Gradient directions numbered 0 to 7 in alphabetical order, with Mixed as 6.
 */
namespace GrapeCity.SharpCells
{
    internal enum GradientStyle
    {
        DiagonalDown = 0,
        DiagonalUp = 1,
        FromCenter = 2,
        FromCorner = 3,
        FromTitle = 4,
        Horizontal = 5,
        Mixed = 6,
        Vertical = 7
    }
}
