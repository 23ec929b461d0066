namespace GrapeCity.SpreadBuilder.Printing
{
    /// <summary>
    /// Page orientation of a sheet; Portrait is the SETUP record's fPortrait bit set.
    /// </summary>
    public enum PagePrintOrientation
    {
        Landscape = 0,
        Portrait = 1
    }
}
