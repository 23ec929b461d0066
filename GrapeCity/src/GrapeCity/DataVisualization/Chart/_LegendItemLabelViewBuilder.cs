/*
 * Shares one label-view builder across callers and creates a label view bound to a given legend
 * item view.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendItemLabelViewBuilder : ILegendItemLabelViewBuilder
    {
        /// <summary>
        /// Synchronized on a static method locks the type, so concurrent first calls create only
        /// one builder.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ILegendItemLabelViewBuilder _legendItemLabelViewBuilder()
        {
            if (_legendItemLabelViewBuilder_ == null)
                _legendItemLabelViewBuilder_ = new _LegendItemLabelViewBuilder();
            return _legendItemLabelViewBuilder_;
        }

        public ILegendItemLabelView _buildLegendItemLabelView(ILegendItemView ownerView)
        {
            return new _LegendItemLabelView(ownerView);
        }

        private static ILegendItemLabelViewBuilder _legendItemLabelViewBuilder_;
    }
}
