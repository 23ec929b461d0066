/*
 * Point editing kinds Auto, Corner, Smooth and Symmetric, numbered 0 to 3.
 */
namespace GrapeCity.SharpCells
{
    internal enum EditingType
    {
        Auto = 0,
        Corner = 1,
        Smooth = 2,
        Symmetric = 3,
    }
}
