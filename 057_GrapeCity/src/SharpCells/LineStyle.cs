/*
 * Line styles 0 to 7 plus Undefined at -4142; Count (8) equals the number of styles from 0 to 7.
 */
namespace GrapeCity.SharpCells
{
    using System;

    internal enum LineStyle
    {
        Undefined = -4142,
        Continuous = 0,
        Dash = 1,
        DashDot = 2,
        DashDotDot = 3,
        Dot = 4,
        Double = 5,
        SlantDashDot = 6,
        None = 7,
        Count = 8
    }
}
