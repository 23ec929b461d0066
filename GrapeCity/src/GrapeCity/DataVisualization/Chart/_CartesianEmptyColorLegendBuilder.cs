/*
 * Wraps any legend definition in an _EmptyColorLegendDataModel with the builder's adopter, without
 * consulting the option pick policy.
 */
namespace GrapeCity.DataVisualization.Chart
{
  /// @private
  public class _CartesianEmptyColorLegendBuilder : _LegendDataModelBuilder
  {
    public _CartesianEmptyColorLegendBuilder(ILegendAdopter adopter = null) : base(adopter)
    {
    }

    public override ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
    {
      return new _EmptyColorLegendDataModel(legendEncodingDefinition, _adopter);
    }
  }
}
