namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// What the bubble size of a bubble chart stands for. Written from its callers (the chart model
    /// defaults to SizeIsArea); the numbers are the Excel constants.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum SizeRepresents
    {
        SizeIsArea = 1,
        SizeIsWidth = 2
    }
}
