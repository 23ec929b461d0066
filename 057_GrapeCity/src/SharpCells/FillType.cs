/*
 * Fill kinds numbered 0 to 6 in alphabetical order, starting from Background.
 */
namespace GrapeCity.SharpCells
{
    internal enum FillType
    {
        Background = 0,
        Gradient = 1,
        Mixed = 2,
        Patterned = 3,
        Picture = 4,
        Solid = 5,
        Textured = 6
    }
}
