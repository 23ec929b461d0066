/*
 * Axis an error bar runs along: X is 0 and Y is 1.
 */
namespace GrapeCity.SharpCells
{
    internal enum ErrorBarDirection
    {
        X = 0,
        Y = 1,
    }
}
