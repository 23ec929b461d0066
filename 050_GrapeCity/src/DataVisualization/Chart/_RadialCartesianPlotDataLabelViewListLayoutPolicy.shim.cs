namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public class _RadialCartesianPlotDataLabelViewListLayoutPolicy<TPlotView> : _PlotDataLabelViewListLayoutPolicy<TPlotView> where TPlotView : ICartesianPlotView {
        public _RadialCartesianPlotDataLabelViewListLayoutPolicy(TPlotView plotView) : base(plotView) {
        }

        public override void _layoutDataLabelViewList(IRender render, List<IDataLabelView> labels, IRenderContext context) {
            // Every label must be a point label whose point view is a radial bar view, because the
            // comparer reads the sweep from both sides. Smaller sweeps sort first: sweeps of 30
            // and 90 give -60.
            ArrayExtension.sort<IDataLabelView>(labels, (a, b) => {
                var pda = a as IPointDataLabelView;
                var pdb = b as IPointDataLabelView;
                var pva = pda._getPointView() as IBarRadialCartesianPointView;
                var pvb = pdb._getPointView() as IBarRadialCartesianPointView;
                return pva._getSweep() - pvb._getSweep();
            });
            // Labels are placed in sorted order, so later labels are placed after the
            // smaller-sweep ones.
            foreach (var label in labels) {
                _layoutDataLabel(render, label, context);
            }
        }

        protected override void _layoutDataLabel(IRender render, IDataLabelView label, IRenderContext context) {
            // Labels of hidden bars are still sorted but never placed.
            if (!(label as IPointDataLabelView)._getPointView()._isVisible()) {
                return;
            }
            base._layoutDataLabel(render, label, context);
        }
    }
}
