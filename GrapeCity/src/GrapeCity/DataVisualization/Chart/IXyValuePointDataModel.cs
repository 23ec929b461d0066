using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// @exclude
    /// </summary>
    public interface IXyValuePointDataModel : ICartesianPointDataModel {

        /// <summary>
        /// @internal.
        /// </summary>
        DataValueType value { get; }

        /// <summary>
        /// @internal.
        /// </summary>
        double? _getValue();

        /// <summary>
        /// @internal.
        /// </summary>
        void _updateDimensionValue(double? value);
    }
}
