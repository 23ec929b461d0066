namespace GrapeCity.SpreadBuilder.Imaging
{
    /// <summary>
    /// Direction a floating line is drawn in, as the BIFF8 line quadrant (iqu) codes: 1 and 2 run
    /// right to left, 2 and 3 run bottom to top.
    /// </summary>
    public enum ObjectDirection
    {
        UpperLeftToLowerRight = 0,
        UpperRightToLowerLeft = 1,
        LowerRightToUpperLeft = 2,
        LowerLeftToUpperRight = 3
    }
}
