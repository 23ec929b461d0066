namespace GrapeCity.SpreadBuilder.Cells
{
    /// <summary>
    /// Kind of BIFF cell record a cell is written as.
    /// </summary>
    public enum CellTypes
    {
        Blank,
        Number,
        Label,
        BoolErr
    }
}
