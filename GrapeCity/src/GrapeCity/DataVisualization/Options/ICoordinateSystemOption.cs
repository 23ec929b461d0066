/*
 * Coordinate system settings: a list of plot names and a layout mode string.
 */
using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options {
    public interface ICoordinateSystemOption : IOption {
        List<string> plots { get; set; }
        string layoutMode { get; set; }
    }

}
