/*
 * Values run implicitly from zero, so Count is 0 and DataPointIndex is 4.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.Chart.Draw
{
    internal enum SeriesIndexes
    {
        Count,
        Value,
        XValue,
        YValue,
        DataPointIndex,
    }
}
