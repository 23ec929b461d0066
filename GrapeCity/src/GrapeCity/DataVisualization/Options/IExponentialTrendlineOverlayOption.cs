/*
 * Exponential trendline that adds an optional intercept and forecast settings.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Options {
    public interface IExponentialTrendlineOverlayOption : ITrendlineOverlayOption {
        double? intercept {get; set;}
        ITrendlineForecastOption forecast { get; set; }
    }
}
