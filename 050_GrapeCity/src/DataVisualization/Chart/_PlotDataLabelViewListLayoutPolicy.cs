/*
 * Lays out a plot's data labels one by one, in list order, through an overridable per-label step;
 * subclasses can change that step and use the stored plot view.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotDataLabelViewListLayoutPolicy<TPlotView> : IPlotDataLabelViewListLayoutPolicy where TPlotView : IPlotView
    {
        /// <summary>
        /// The base class never reads this; it is there for subclasses.
        /// </summary>
        protected readonly TPlotView _plotView;
        public _PlotDataLabelViewListLayoutPolicy(TPlotView plotView)
        {
            _plotView = plotView;
        }

        public virtual void _layoutDataLabelViewList(IRender render, List<IDataLabelView> labels, IRenderContext context)
        {
            foreach (var label in labels)
            {
                _layoutDataLabel(render, label, context);
            }
        }

        /// <summary>
        /// Treats the label as a point data label and lays it out with null as the second argument.
        /// </summary>
        protected virtual void _layoutDataLabel(IRender render, IDataLabelView label, IRenderContext context)
        {
            (label as IPointDataLabelView)._layout(render, null, context);
        }
    }
}
