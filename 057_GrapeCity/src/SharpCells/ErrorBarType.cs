/*
 * Error bar amount kinds, numbered 0 to 4, with Custom first.
 */
namespace GrapeCity.SharpCells
{
    internal enum ErrorBarType
    {
        Custom = 0,
        Percent = 1,
        StError = 2,
        FixedValue = 3,
        StDev = 4
    }
}
