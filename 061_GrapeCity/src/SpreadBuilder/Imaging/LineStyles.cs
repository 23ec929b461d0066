namespace GrapeCity.SpreadBuilder.Imaging
{
    /// <summary>
    /// Dash style of a floating line, in the order of the Office drawing line dash codes;
    /// OldTransparent is the BIFF7 transparent code, written as 0xff.
    /// </summary>
    public enum LineStyles
    {
        Solid = 0,
        SmallDash = 1,
        SquareDot = 2,
        SmallDashSquareDot = 3,
        SmallDashSquareDotSquareDot = 4,
        RoundDot = 5,
        Dash = 6,
        LongDash = 7,
        DashDot = 8,
        LongDashDot = 9,
        LongDashDotDot = 10,
        LooselySpacedSquareDot = 11,
        OldTransparent = 0xff
    }
}
