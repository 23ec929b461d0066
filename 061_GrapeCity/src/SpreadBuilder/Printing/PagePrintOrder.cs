namespace GrapeCity.SpreadBuilder.Printing
{
    /// <summary>
    /// Order in which the pages of a sheet print; OverThenDown is the SETUP record's fLeftToRight
    /// bit set.
    /// </summary>
    public enum PagePrintOrder
    {
        DownThenOver = 0,
        OverThenDown = 1
    }
}
