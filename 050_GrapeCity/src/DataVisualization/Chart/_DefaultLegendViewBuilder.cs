/*
 * Chooses and creates the view for a legend data model. An available linear legend gets a gradient
 * view, and an available itemized legend with at least one item gets an itemized view. Every other
 * legend gets null. The itemized view comes from a virtual factory so subclasses can change its
 * type, but the gradient factory is not virtual.
 */
using GrapeCity.DataVisualization.Common;
using GrapeCity.Enterprise.Data.Common;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.DataVisualization.Chart
{
    #region Classes

    public class _DefaultLegendViewBuilder : ILegendViewBuilder, IQueryInterface
    {

        #region ILegendViewBuilder Members

        public ILegendView _buildLegendView(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            // An unavailable legend returns null before its type is checked. An available legend
            // that is neither linear nor itemized also returns null.
            if (legend._getAvailable())
            {
                // The linear check comes first, so a model that implements both legend interfaces
                // gets a gradient view.
                if (legend is ILinearLegendDataModel)
                {
                    var legendModel = legend as ILinearLegendDataModel;
                    return _createGradientLegendView(plotAreaView, legendModel);
                }
                else if (legend is IItemizedLegendDataModel)
                {
                    var legendModel = legend as IItemizedLegendDataModel;
                    // An itemized legend with zero items gets no view at all rather than an empty
                    // one.
                    if (legendModel._items().Count == 0)
                    {
                        return null;
                    }
                    else
                    {
                        return _createItemizedLegendView(plotAreaView, legendModel);
                    }
                }
            }

            return null;
        }

        protected virtual _ItemizedLegendView _createItemizedLegendView(IPlotAreaView plotAreaView, IItemizedLegendDataModel legendModel)
        {
            return new _ItemizedLegendView(plotAreaView, legendModel);
        }

        protected ILinearLegendView _createGradientLegendView(IPlotAreaView plotAreaView, ILinearLegendDataModel legendModel)
        {
            return new _GradientLegendView(plotAreaView, legendModel);
        }

        /// <summary>
        /// Only the exact, case-sensitive name "ILegendViewBuilder" returns this object. Any other
        /// name, including "IQueryInterface", gives null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ILegendViewBuilder")
            {
                return this;
            }

            return null;

        }

        #endregion

    }
    
    #endregion

}
