/*
 * Page break reach: Full is 0 and Partial is 1.
 */
namespace GrapeCity.SharpCells
{
    internal enum PageBreakExtent
    {
        Full = 0,
        Partial = 1,
    }
}
