/*
 * Lays out and draws the smart data labels of one cartesian plot. Labels are not built ahead of
 * time; each draw rebuilds them from the plot's filtered point views and lays each one out. It
 * then passes them to _SmartLabelManager.arountCircle with the plot center and a radius of half
 * the shorter side. The arranged list is kept in labelViews, which _drawView renders right after
 * calling _layoutContent.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SmartDataLabelOverlayView : _BaseOverlayView<ICartesianPlotView, IDataLabelDefinition>
    {
        public _SmartDataLabelOverlayView(ICartesianPlotView ownerView, IDataLabelDefinition definition)
               : base(ownerView, definition)
        {
        }

        /// <summary>
        /// Left empty because labels are built during layout in _layoutContent.
        /// </summary>
        public override void _buildOverlayItemViews()
        {
        }

        public override void useData()
        {
        }

        private List<IRadialSmartDataLabelView> _buildLabelViews()
        {
            var result = new List<IRadialSmartDataLabelView>();
            foreach (var pointView in this._ownerView._filterPointViews())
            {
                var labelView = this._buildLabelView(pointView);

                if (labelView == null)
                {
                    continue;
                }

                result.Add(labelView);

                // Stores the label on its point view so the point can reach its own label.
                pointView._dataLabelView(labelView);
            }

            return result;
        }

        private IRadialSmartDataLabelView _buildLabelView(IPointView pointView)
        {
            return this._definition._getDataLabelView(pointView) as IRadialSmartDataLabelView;
        }

        /// <summary>
        /// Holds the arranged labels from the latest layout; it stays null until _layoutContent has
        /// run.
        /// </summary>
        private List<IRadialSmartDataLabelView> labelViews;

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            var itemViews = this._buildLabelViews();

            foreach (var e in itemViews)
            {
                e._layoutLabel(render, context);
            }

            var plotView = this._ownerView;
            var bounds = plotView._rectangle();

            // Example: bounds of 400 by 300 give r = 150.
            double r = bounds.width < bounds.height ? bounds.width / (double)2 : bounds.height / 2;
            this.labelViews = _SmartLabelManager.arountCircle(itemViews, r, plotView._cx(), plotView._cy());

            // For bar radial plots, the list returned by the first arrangement is laid out and
            // arranged a second time.
            if (plotView is IBarCartesianPlotView)
            {
                foreach (var e in this.labelViews)
                {
                    e._layoutLabel(render, context);
                }

                this.labelViews = _SmartLabelManager.arountCircle(this.labelViews, r, plotView._cx(), plotView._cy());
            }
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // When the context turns label rendering off, both layout and drawing are skipped.
            if (!context._renderLabel)
            {
                return;
            }

            this._layoutContent(render, context);

            foreach (var view in this.labelViews)
            {
                view._render(render, context);
            }
        }
    }
}
