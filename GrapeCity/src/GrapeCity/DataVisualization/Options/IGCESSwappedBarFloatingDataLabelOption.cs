/*
 * Floating swapped-bar data label that adds a minimum inside padding, an outside padding and a
 * connecting line style.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Options {
    /// <summary>
    /// @exclude
    /// </summary>
    public interface IGCESSwappedBarFloatingDataLabelOption : IDataLabelOption {
        double minPaddingInside { get; set; }
        double paddingOutside { get; set; }
        ILineStyleOption connectingLine { get; set; }
    }
}
