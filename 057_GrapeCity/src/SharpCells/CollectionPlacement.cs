/*
 * Placement relative to a collection position: Before is 0 and After is 1.
 */
namespace GrapeCity.SharpCells
{
    internal enum CollectionPlacement
    {
        Before = 0,
        After = 1
    }
}
