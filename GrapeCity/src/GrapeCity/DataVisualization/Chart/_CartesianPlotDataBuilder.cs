/*
 * Turns a plot definition and data slices into an initialized plot data model. _buildPlotData
 * accepts only Cartesian definitions with non-null slices. It lets _createData choose the model
 * kind and then initializes the result before returning it. Category data wins when a category
 * encoding exists. Otherwise XY data is used when every value definition is XY-style, and
 * single-value data is used in all other cases. The three factories are virtual, so subclasses can
 * substitute model types while keeping this dispatch.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPlotDataBuilder : IPlotDataBuilder
    {
        public IPlotDataModel _buildPlotData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            // A non-Cartesian definition or null slices return null without building anything.
            if (plotDefinition is ICartesianPlotDefinition cartesianPlotDefinition && dataSlices != null)
            {
                IPlotDataModel plotData = _createData(cartesianPlotDefinition, dataSlices);
                // Guards against an overriding factory returning null. Otherwise _initialize runs
                // once before the model is handed out.
                if (plotData != null)
                { 
                    plotData._initialize();
                    return plotData;
                }
            }
            return null;
        }

        protected IPlotDataModel _createData(ICartesianPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            // A category encoding takes precedence, whatever the style of the value definitions.
            var categoryEncodingDefinition = plotDefinition._encodingsDefinition._getCartesianCategoryEncodingDefinition();
            if (categoryEncodingDefinition != null)
            {
                return _createCategoryData(plotDefinition, categoryEncodingDefinition, dataSlices);
            }
            else
            {
                // A single non-XY value definition sends the whole plot to single-value data. For
                // example, two XY definitions plus one plain one yield the single-value model.
                bool hasValues = plotDefinition._valueDefinitions().every(valueDefinition => valueDefinition is IXyStyleValueEncodingDefinition);
                if (hasValues)
                {
                    return _createXyData(plotDefinition, dataSlices);
                }
                else
                {
                    return _createSingleValueData(plotDefinition, dataSlices);
                }
            }
        }

        protected virtual IPlotDataModel _createCategoryData(ICartesianPlotDefinition plotDefinition, ICartesianCategoryEncodingDefinition categoryEncodingDefinition, IDataSlices dataSlices)
        {
            return new _CartesianCategoryPlotDataModel(dataSlices, plotDefinition, categoryEncodingDefinition);
        }

        protected virtual IPlotDataModel _createSingleValueData(ICartesianPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            return new _CartesianSingleValuePlotDataModel(dataSlices, plotDefinition);
        }

        protected virtual IPlotDataModel _createXyData(ICartesianPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            return new _CartesianXyPlotDataModel(dataSlices, plotDefinition);
        }
    }
}
