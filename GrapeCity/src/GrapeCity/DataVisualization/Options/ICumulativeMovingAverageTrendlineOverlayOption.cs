/*
 * Trendline overlay that adds only an optional period.
 */
namespace GrapeCity.DataVisualization.Options {
    public interface ICumulativeMovingAverageTrendlineOverlayOption : ITrendlineOverlayOption {
        double? period { get; set; }
    }
}
