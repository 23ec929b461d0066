/*
 * Abstract base for legend data model builders; it holds an optional adopter that subclasses pass
 * into the models they build.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public abstract class _LegendDataModelBuilder : ILegendDataModelBuilder
  {
    protected ILegendAdopter _adopter;
    public abstract ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy);
    public _LegendDataModelBuilder(ILegendAdopter adopter = null)
    {
      _adopter = adopter;
    }
  }
}
