/*
 * Three small chart-axis enums: where an axis crosses, primary or secondary group, and axis type,
 * where Value is 1 and SeriesAxis is 2.
 */
namespace GrapeCity.SharpCells
{
    internal enum AxisCrosses
    {
        Automatic = 0,
        Minimum = 1,
        Maximum = 2,
        Custom = 3,
    }

    internal enum AxisGroup
    {
        Primary = 0,
        Secondary = 1
    }

    internal enum AxisType
    {
        Category = 0,
        SeriesAxis = 2,
        Value = 1,
    }
}
