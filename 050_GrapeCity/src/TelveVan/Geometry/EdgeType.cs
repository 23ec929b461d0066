/*
 * Declares four internal edge type values: NORMAL, NON_CONTRIBUTING, SAME_TRANSITION and
 * DIFFERENT_TRANSITION.
 */
namespace TelveVan.Geometry
{
    internal enum EdgeType
    {
        NORMAL,
        NON_CONTRIBUTING,
        SAME_TRANSITION,
        DIFFERENT_TRANSITION
    }
}
