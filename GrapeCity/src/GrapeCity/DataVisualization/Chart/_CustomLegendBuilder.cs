/*
 * Builds an itemized legend data model for custom legend encodings. It uses the color legend
 * option that the pick policy returns for the plot option's name. Any other kind of definition
 * yields null.
 */
namespace GrapeCity.DataVisualization.Chart
{
  /// @private
  public class _CustomLegendBuilder : _LegendDataModelBuilder
  {
    public _CustomLegendBuilder(ILegendAdopter adopter = null) : base(adopter)
    {
    }

    public override ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
    {
      if (legendEncodingDefinition is ICustomLegendEncodingDefinition)
      {
        return new _CustomValueDataPointItemizedLegendDataModel((legendEncodingDefinition as ICustomLegendEncodingDefinition), legendOptionPickPolicy._getOption(legendEncodingDefinition._plotDefinition._plotOption.name, GrapeCity.DataVisualization.Options.LegendType.Color), _adopter);
      }

      return null;
    }
  }
}
