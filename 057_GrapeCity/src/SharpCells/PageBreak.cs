/*
 * Page break kinds: none is 0, automatic 1 and manual 2.
 */
namespace GrapeCity.SharpCells
{
    internal enum PageBreak
    {
        None = 0,
        Automatic = 1,
        Manual = 2
    }
}
