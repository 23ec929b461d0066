namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Fill rule of a path: non-zero winding or even-odd.
    /// </summary>
    public enum PathFillType
    {
        Nonzero,
        Evenodd
    }
}
