/*
 * Bar shape codes come in pairs, 0–1, 256–257 and 512–513, so they are not a dense range.
 */
namespace GrapeCity.SharpCells
{
    internal enum BarShape
    {
        Box = 0,
        ConeToPoint = 257,
        PyramidToMax = 512,
        ConeToMax = 513,
        Cylinder = 1,
        PyramidToPoint = 256
    }
}
