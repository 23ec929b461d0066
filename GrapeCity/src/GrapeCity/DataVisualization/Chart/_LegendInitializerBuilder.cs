/*
 * Picks a legend initializer for a single legend model by matching the model's concrete type
 * together with its definition's type. It tries range, value, linear and overlay pairs in that
 * order. A null result lets the initializer registry move on to its next builder.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendInitializerBuilder : ILegendInitializerBuilder, IQueryInterface
    {
        public ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            // Merged models, other non-single models and null are all declined here.
            if (!(legend is ISingleLegendDataModel))
            {
                return null;
            }
            var legendModel = legend as ISingleLegendDataModel;
            ILegendDefinition modelDefinition = legendModel._definition;
            // Both type checks must pass for a branch to apply. A range model whose definition is
            // not numeric-based falls through to the later checks and returns null unless one of
            // them matches.
            if (legendModel is _RangeDataPointItemizedLegendDataModel && modelDefinition is _NumbericBaseLegendEncodingDefinition)
            {
                return new _RangeLegendInitializer(plotAreaView, legendModel as _RangeDataPointItemizedLegendDataModel, modelDefinition as _NumbericBaseLegendEncodingDefinition);
            }
            if (legendModel is _ValueDataPointItemizedLegendDataModel && modelDefinition is _SingleDataFieldLegendEncodingDefinition)
            {
                return new _ValueLegendInitializer(plotAreaView, legendModel as _ValueDataPointItemizedLegendDataModel, modelDefinition as _SingleDataFieldLegendEncodingDefinition);
            }
            if (legendModel is _ColorLinearPointLegendDataModel && modelDefinition is _NumbericLegendEncodingDefinition)
            {
                return new _LinearLegendInitializer(plotAreaView, legendModel as _ColorLinearPointLegendDataModel, modelDefinition as _NumbericLegendEncodingDefinition);
            }
            // Overlay models need no check on the definition's type, and the definition is passed
            // as it stands, even if null.
            if (legendModel is _OverlayItemizedLegendDataModel)
            {
                return new _OverlayLegendInitializer(plotAreaView, legendModel as _OverlayItemizedLegendDataModel, modelDefinition);
            }
            return null;
        }

        /// <summary>
        /// Only "ILegendInitializerBuilder" is answered; any other name returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ILegendInitializerBuilder")
            {
                return this;
            }
            return null;
        }
    }
}
