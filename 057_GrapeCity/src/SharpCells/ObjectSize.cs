/*
 * Sizing choices: fit to page, full page or screen size, numbered 0 to 2.
 */
namespace GrapeCity.SharpCells
{
    internal enum ObjectSize
    {
        FitToPage = 0,
        FullPage = 1,
        ScreenSize = 2
    }
}
