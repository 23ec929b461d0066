/*
 * The three outcomes of data-scale filtering: filtered in, filtered out, or empty.
 */
using GrapeCity.DataVisualization;

namespace GrapeCity.DataVisualization.Chart {
    public enum _DataScaleFilteredType {
        FilterIn,
        FilterOut,
        Empty
    }

}
