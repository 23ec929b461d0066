/*
 * Chooses a merged-legend initializer from the runtime type of the legend data model. Range and
 * linear merged legends get their initializer with the definitions converted to
 * _NumbericBaseLegendEncodingDefinition arrays, and value legends get
 * _SingleDataFieldLegendEncodingDefinition arrays. queryInterface returns this instance only for
 * the "ILegendInitializerBuilder" name.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MergedLegendInitializerBuilder : ILegendInitializerBuilder
    {
        public ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            if (legend is IMergedLegendDataModel)
            {
                // The type checks run in the order range, value, linear, and the first one that
                // matches decides which initializer is built.
                if (legend is _MergedRangeLegendDataModel)
                {
                    return new _MergedRangeLegendInitializer(plotAreaView, legend as _MergedRangeLegendDataModel, (legend as _MergedRangeLegendDataModel)._definitions.asArray<_NumbericBaseLegendEncodingDefinition>());
                }
                if (legend is _MergedValueLegendDataModel)
                {
                    return new _MergedValueLegendInitializer(plotAreaView, legend as _MergedValueLegendDataModel, (legend as _MergedValueLegendDataModel)._definitions.asArray<_SingleDataFieldLegendEncodingDefinition>());
                }
                if (legend is _MergedLinearLegendDataModel)
                {
                    return new _MergedLinearLegendInitializer(plotAreaView, legend as _MergedLinearLegendDataModel, (legend as _MergedLinearLegendDataModel)._definitions.asArray<_NumbericBaseLegendEncodingDefinition>());
                }
            }
            // Null means this builder does not handle the legend: either it is not a merged
            // legend, or it is a merged type not listed above.
            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == 
            "ILegendInitializerBuilder")
            {
                return this;
            }
            return null;
        }
    }
}
