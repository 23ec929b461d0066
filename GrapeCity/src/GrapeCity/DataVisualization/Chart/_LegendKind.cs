/*
 * Legend kinds, each a distinct bit from 1 to 32, so values OR-ed together never collide.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public enum _LegendKind {
        PlotColor = 1 << 0,
        PlotShape = 1 << 1,
        PlotSize = 1 << 2,
        OverlayColor = 1 << 3,
        BackgroundColor = 1 << 4,
        Lightness = 1 << 5
    }

}
