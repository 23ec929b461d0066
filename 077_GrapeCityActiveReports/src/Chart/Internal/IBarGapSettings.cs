/*
 * Exposes a readable and writable float ratio for the gap between bars.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal interface IBarGapSettings
    {
        float BarGapRatio { get; set; }
    }
}
