/*
 * Declares four operation kinds, Intersection, Union, Difference and Xor, numbered 0 to 3.
 */
namespace TelveVan.Geometry
{
    internal enum OperationType
    {
        Intersection,
        Union,
        Difference,
        Xor
    }
}
