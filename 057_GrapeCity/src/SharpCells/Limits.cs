/*
 * Which file format's limits apply: XLS is 0 and XLSX is 1.
 */
namespace GrapeCity.SharpCells
{
    internal enum Limits
    {
        XlsLimits = 0,
        XlsxLimits = 1
    }
}
