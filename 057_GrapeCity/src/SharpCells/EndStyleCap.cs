/*
 * End cap choice as two values: Cap is 0 and NoCap is 1.
 */
namespace GrapeCity.SharpCells
{
    internal enum EndStyleCap
    {
        Cap = 0,
        NoCap = 1
    }
}
