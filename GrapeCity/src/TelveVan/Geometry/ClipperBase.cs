/*
 * Lists edge kinds and four set operations: intersection, union, difference and XOR.
 */
namespace TelveVan.Geometry
{
    internal enum EdgeType { NORMAL, NON_CONTRIBUTING, SAME_TRANSITION, DIFFERENT_TRANSITION }

    internal enum OperationType { INTERSECTION, UNION, DIFFERENCE, XOR }
}
