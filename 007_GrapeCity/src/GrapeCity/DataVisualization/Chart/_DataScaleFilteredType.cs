using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Infrastructure;

namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Empty is a third state apart from FilterIn and FilterOut.
    /// </summary>
    public enum _DataScaleFilteredType {
        FilterIn,
        FilterOut,
        Empty
    }

}
