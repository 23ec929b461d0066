namespace GrapeCity.SpreadBuilder.Imaging
{
    /// <summary>
    /// Border line of a picture; the values are the BIFF8 OBJ line style codes, and None is
    /// written as 0xff.
    /// </summary>
    public enum ImageLineStyle : byte
    {
        Solid = 0,
        Dash = 1,
        Dot = 2,
        DashDot = 3,
        DashDotDot = 4,
        None = 5
    }
}
