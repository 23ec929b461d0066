/*
 * Lays out and draws smart radial data labels for a cartesian plot. When the render context asks
 * for labels, the layout step asks the definition for a label view per filtered point and stores
 * each view on its point. It lays each view out, then passes the views to
 * _SmartLabelManager.arountCircle with the plot center and a radius of half the plot's shorter
 * side. The list that call returns is the one rendered. The list is rebuilt on every draw.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _SmartDataLabelOverlayView : _BaseOverlayView<ICartesianPlotView, IDataLabelDefinition> {
        /// <summary>
        /// Holds the label views from the most recent layout pass; it is assigned only in
        /// _layoutContent.
        /// </summary>
        private List<IRadialSmartDataLabelView> _dataLabelViews;

        public _SmartDataLabelOverlayView(ICartesianPlotView ownerView, IDataLabelDefinition definition) : base(ownerView, definition) {
        }

        public override void _buildOverlayItemViews() {
        }

        public override void useData() {
        }

        /// <summary>
        /// Points for which the definition returns no radial view are skipped, so the result can be
        /// shorter than the filtered point list.
        /// </summary>
        private List<IRadialSmartDataLabelView> _useData() {
            var result = new List<IRadialSmartDataLabelView>();

            var pointViews = _ownerView._filterPointViews();

            foreach (var pointView in pointViews) {
                var radialSmartDataLabelView = this._getSmartDataLabelView(pointView);

                if (radialSmartDataLabelView != null) {
                    result.push(radialSmartDataLabelView);

                    pointView._dataLabelView(radialSmartDataLabelView);
                }
            }

            return result;
        }

        private IRadialSmartDataLabelView _getSmartDataLabelView(IPointView pointView) {
            // The as-cast turns any view that is not an IRadialSmartDataLabelView into null, and
            // the caller then skips it.
            return _definition._getDataLabelView(pointView) as IRadialSmartDataLabelView;
        }

        protected override void _layoutContent(IRender render, IRenderContext context) {
            double r, rad;

            var layoutViews = _useData();

            foreach (var labelView in layoutViews) {
                labelView._layoutLabel(render, context);
            }

            var plotView = this._ownerView;
            var rect = plotView._rectangle();

            // For example, a 600 by 400 plot rectangle gives r = 200.
            if (rect.width < rect.height) {
                r = rect.width / 2;
            } else {
                r = rect.height / 2;
            }

            rad = r;

            this._dataLabelViews = _SmartLabelManager.arountCircle(layoutViews, rad, plotView._cx(), plotView.GetCenterY());

            // Radial bar plots get a second pass: the placed labels are laid out again and placed
            // again, starting from the first pass's output.
            if (plotView is IBarCartesianPlotView) {
                foreach (var labelView in this._dataLabelViews) {
                    labelView._layoutLabel(render, context);
                }

                this._dataLabelViews = _SmartLabelManager.arountCircle(this._dataLabelViews, rad, plotView._cx(), plotView.GetCenterY());
            }
        }

        protected override void _drawView(IRender render, IRenderContext context) {
            if (context._renderLabel) {
                // Layout must run before rendering, because _dataLabelViews is filled only by
                // _layoutContent.
                _layoutContent(render, context);

                foreach (var drawView in this._dataLabelViews) {
                    drawView._render(render, context);
                }
            }
        }
    }
}
