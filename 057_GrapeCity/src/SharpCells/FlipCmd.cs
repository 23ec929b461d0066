/*
 * Flip direction as two values: Horizontal is 0 and Vertical is 1.
 */
namespace GrapeCity.SharpCells
{
    enum FlipCmd
    {
        Horizontal = 0,
        Vertical = 1
    }
}
