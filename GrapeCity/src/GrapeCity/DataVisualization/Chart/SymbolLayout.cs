/*
 * Chooses between the two symbol layout modes, Zoom and Stretch.
 */
namespace GrapeCity.DataVisualization.Chart {
    public enum SymbolLayout {
        Zoom,
        Stretch
    }
}
