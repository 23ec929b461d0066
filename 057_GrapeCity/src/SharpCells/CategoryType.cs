/*
 * Category axis scale kinds: category, automatic and time, numbered 0 to 2.
 */
namespace GrapeCity.SharpCells
{
    internal enum CategoryType
    {
        CategoryScale = 0,
        AutomaticScale = 1,
        TimeScale = 2
    }
}
