/*
 * Traversal order: DownThenOver is 0 and OverThenDown is 1.
 */
namespace GrapeCity.SharpCells
{
    enum Order
    {
        DownThenOver = 0,
        OverThenDown = 1
    }
}
