/*
 * Builds the legend data model for parallel plots: each call wraps the given legend definition,
 * together with the adopter handed to the constructor, in a new _EmptyColorLegendDataModel.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _ParallelEmptyColorLegendBuilder
    /// </summary>
    public class _ParallelEmptyColorLegendBuilder : _LegendDataModelBuilder
    {
        /// <summary>
        /// _ParallelEmptyColorLegendBuilder
        /// </summary>
        public _ParallelEmptyColorLegendBuilder(ILegendAdopter adopter=null):base(adopter)
        {

        }
        /// <summary>
        /// _buildLegendDataModel
        /// </summary>
        public override ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition,
            ILegendOptionPickPolicy legendOptionPickPolicy)
        {

            // The adopter given to the constructor, which defaults to null, reaches the model
            // through the inherited _adopter field.
            return new _EmptyColorLegendDataModel(
                legendEncodingDefinition,
                _adopter
            );
        }
    }
}
