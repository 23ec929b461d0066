/*
 * Builds a plot data model for Cartesian plots from a plot definition and its data slices.
 * _buildPlotData returns null for anything that is not a Cartesian definition or has no slices.
 * Otherwise it has _createData pick a model and initializes that model before returning it.
 * _createData gives category data when a category encoding exists, XY data when every value
 * definition is XY-style, and single-value data otherwise. The three virtual factories let
 * subclasses supply other model types.
 */
using GrapeCity.DataVisualization.Common;
using GrapeCity.Enterprise.Data.Common;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.DataVisualization.TypeScript;


namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPlotDataBuilder : IPlotDataBuilder
    {
        #region IPlotDataBuilder Members

        public IPlotDataModel _buildPlotData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
        {

            // Non-Cartesian definitions and null slices both give null instead of an exception, so
            // callers must check the result.
            if (plotDefinition is ICartesianPlotDefinition && dataSlices != null)
            {
                IPlotDataModel plotData = _createData(plotDefinition as ICartesianPlotDefinition, dataSlices);
                // _initialize runs here after construction, so every model this method returns has
                // been initialized. If a subclass factory returns null, the whole build returns
                // null.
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
            // The order of checks matters because a category encoding wins even when all value
            // definitions are XY-style. A definition with a category encoding and two XY value
            // encodings gets category data, and the same definition without the category encoding
            // gets XY data.
            var categoryEncodingDefinition = plotDefinition._encodingsDefinition._getCartesianCategoryEncodingDefinition();
            if (categoryEncodingDefinition != null)
            {
                return _createCategoryData(plotDefinition, categoryEncodingDefinition, dataSlices);
            }
            else if (plotDefinition._valueDefinitions().every(valueDefinition => valueDefinition is IXyStyleValueEncodingDefinition))
            {
                return _createXyData(plotDefinition, dataSlices);
            }

            // Reached when there is no category encoding and at least one value definition is not
            // XY-style.
            return _createSingleValueData(plotDefinition, dataSlices);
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
        #endregion
    }
}
