namespace GrapeCity.SharpCells.Common
{
    using System.ComponentModel;

    /// <summary>
    /// How a chart plots empty cells. Written from its callers (the chart model defaults to Zero);
    /// the numbers are the Excel constants.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum DisplayBlanksAs
    {
        NotPlotted = 1,
        Zero = 2,
        Interpolated = 3
    }
}
