/*
 * Builds an itemized legend data model for values-name legend encodings. Other kinds of definition
 * get null.
 */
namespace GrapeCity.DataVisualization.Chart
{
  /// @private
  public class _ValuesNameLegendBuilder : _LegendDataModelBuilder
  {
    public _ValuesNameLegendBuilder(ILegendAdopter adopter = null) : base(adopter)
    {
    }

    public override ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
    {
      if (legendEncodingDefinition is IValuesNameLegendEncodingDefinition)
      {
        // The option is looked up by the plot option's name with LegendType.Color, the same lookup
        // the custom legend builder uses.
        return new _ValuesNameDataPointItemizedLegendDataModel((legendEncodingDefinition as IValuesNameLegendEncodingDefinition), legendOptionPickPolicy._getOption(legendEncodingDefinition._plotDefinition._plotOption.name, GrapeCity.DataVisualization.Options.LegendType.Color), _adopter);
      }

      return null;
    }
  }
}
