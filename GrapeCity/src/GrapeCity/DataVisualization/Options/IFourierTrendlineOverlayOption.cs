/*
 * Fourier trendline with an optional integer period, an order and forecast settings.
 */
namespace GrapeCity.DataVisualization.Options {
    public interface IFourierTrendlineOverlayOption : ITrendlineOverlayOption {
        int? period { get; set; }
        int order { get; set; }
        ITrendlineForecastOption forecast { get; set; }
    }
}
