using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {

    /// <summary>
    /// @exclude
    /// </summary>
    public interface IXyValueEncodingDefinition : IXyStyleValueEncodingDefinition, IValueEncodingDefinition {

        /// <summary>
        /// @internal.
        /// </summary>
        IDataFieldDefinition _getDataFieldDefinition();

        /// <summary>
        /// @internal.
        /// </summary>
        Aggregate _getAggregate();
    }


}
