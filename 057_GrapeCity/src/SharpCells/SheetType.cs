namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Kind of a sheet. Written from its callers: the BOUNDSHEET writer writes the default value as
    /// type 2 (chart), Excel4MacroSheet as 1 and the others as 0 (worksheet), so Chart is 0.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum SheetType
    {
        Chart = 0,
        Worksheet = 1,
        Excel4MacroSheet = 2
    }
}
