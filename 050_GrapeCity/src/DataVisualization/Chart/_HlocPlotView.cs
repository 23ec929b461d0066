/*
 * Provides the HLOC plot view and its builder. The plot view reuses the stock plot base and only
 * supplies an _HlocGroupView for each cartesian group data model. The builder creates such a view
 * only when the definition is an _HlocPlotDefinition and returns null for any other definition.
 */
using GrapeCity.DataVisualization.Chart.Styles;
using GrapeCity.DataVisualization.Chart.Models;
using GrapeCity.DataVisualization.Chart.Components;
using GrapeCity.DataVisualization.Chart.Palettes;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    #region _HlocPlotView
    public class _HlocPlotView<TOwnerView> : _BaseStockPlotView<TOwnerView>, IHlocPlotView where TOwnerView : IPlotListLayoutView
    {
        public _HlocPlotView(TOwnerView layoutView, _HlocPlotDefinition definition, ICartesianPlotDataModel plotData) : base(layoutView, definition, plotData)
        {
        }

        protected override ICartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data)
        {
            return new _HlocGroupView(this, data);
        }
    }

    public class _HlocPlotViewBuilder : IPlotViewBuilder
    {
        public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel plotData)
        {
            // The plot data is cast with as, so a data model that is not ICartesianPlotDataModel
            // reaches the constructor as null.
            if (plotDefinition is _HlocPlotDefinition)
                return new _HlocPlotView<IPlotListLayoutView>(layoutView, plotDefinition as _HlocPlotDefinition, plotData as ICartesianPlotDataModel);

            return null;
        }
    }
    #endregion
}
