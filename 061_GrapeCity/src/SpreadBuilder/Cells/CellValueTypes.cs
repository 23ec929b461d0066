namespace GrapeCity.SpreadBuilder.Cells
{
    /// <summary>
    /// Kind of value a cell holds. The Open XML writer indexes its cell data types by this value,
    /// so the order up to Date must stay as it is; Blank is never used as an index.
    /// </summary>
    public enum CellValueTypes
    {
        Boolean,
        Number,
        Error,
        SharedString,
        String,
        Date,
        Blank
    }
}
