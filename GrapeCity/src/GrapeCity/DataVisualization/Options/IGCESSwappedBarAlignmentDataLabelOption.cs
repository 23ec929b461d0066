/*
 * Swapped-bar data label that adds horizontal and vertical alignment, an offset string, an
 * optional angle, an optional bubble or balloon shape and a connecting line style.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Options {
    /// <summary>
    /// @exclude
    /// </summary>
    public interface IGCESSwappedBarAlignmentDataLabelOption : IDataLabelOption {
        SwapBarHAlign hAlign { get; set; }
        VAlign vAlign { get; set; }
        string offset { get; set; }
        double? angle { get; set; }
        DataLabelShapeType? shape { get; set; }
        ILineStyleOption connectingLine { get; set; }
    }
}
