/*
 * Picks a legend initializer by matching the legend data model's concrete type against the
 * encoding definition the model carries. Only single-legend models are handled here. Merged or
 * other models yield null, so the collection's loop moves on to the next builder. The linear,
 * value and range models each need a specific definition type and get null otherwise, while
 * overlay models take whatever definition they hold. queryInterface answers only for
 * ILegendInitializerBuilder.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _LegendInitializerBuilder:ILegendInitializerBuilder,IQueryInterface
  {
    public ILegendInitializer? _buildLegendInitializer(IPlotAreaView plotAreaView,ILegendDataModel legend)
    {
      
      switch(legend)
      {
        case ISingleLegendDataModel _singleLegendDataModel:
          // Every initializer below receives this definition read from the model, not one supplied
          // by the caller.
          var _definition= _singleLegendDataModel._definition;
          switch(_singleLegendDataModel)
          {
            // A linear color model needs a numeric definition; with any other definition no
            // initializer is built.
            case _ColorLinearPointLegendDataModel _legendModel:
              {
                if(_definition is _NumbericLegendEncodingDefinition)
                {
                  return new _LinearLegendInitializer(plotAreaView,_legendModel as _ColorLinearPointLegendDataModel,_definition as _NumbericLegendEncodingDefinition);
                }
                return null;
              }
            // A value-itemized model needs a single-data-field definition.
            case _ValueDataPointItemizedLegendDataModel _legendModel:
              {
                if(_definition is _SingleDataFieldLegendEncodingDefinition)
                {
                  return new _ValueLegendInitializer(plotAreaView,_legendModel as _ValueDataPointItemizedLegendDataModel,_definition as _SingleDataFieldLegendEncodingDefinition);
                }
                return null;
              }
            // A range-itemized model needs a numeric-base definition.
            case _RangeDataPointItemizedLegendDataModel _legendModel:
              {
                if(_definition is _NumbericBaseLegendEncodingDefinition)
                {
                  return new _RangeLegendInitializer(plotAreaView,_legendModel as _RangeDataPointItemizedLegendDataModel,_definition as _NumbericBaseLegendEncodingDefinition);
                }
                return null;
              }
            // The overlay initializer gets the definition without a type check.
            case _OverlayItemizedLegendDataModel _legendModel:
              return new _OverlayLegendInitializer(plotAreaView,_legendModel as _OverlayItemizedLegendDataModel,_definition);
            // Single-legend models of any other type get no initializer from this builder.
            default:
              return null;
          }
         
        default:
          return null;
      }
    }
    public IQueryInterface? queryInterface(string name)
    {
      if(name == "ILegendInitializerBuilder")
      {
        return this;
      }
     return null;
    }
  }
}
