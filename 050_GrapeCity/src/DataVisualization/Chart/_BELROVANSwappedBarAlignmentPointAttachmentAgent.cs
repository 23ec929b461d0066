/*
 * Finds where a data label attaches to a bar when the cartesian plot's axes are swapped. _filter
 * accepts a query only when the plot's axis mode is neither polygonal nor radial and the plot view
 * swaps axes. pointAttachmentInfo then turns the alignments stored at construction into an anchor
 * on the bar's rectangle. The query object passed in is ignored by both methods.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANSwappedBarAlignmentPointAttachmentAgent: _PointAttachmentAgent {
        private readonly _BarXyCartesianPointView _barPointView;
        private readonly GrapeCity.DataVisualization.Options.SwapBarHAlign _hAlign;
        private readonly GrapeCity.DataVisualization.Options.VAlign _vAlign;

        protected _BarXyCartesianPointView _pointView(){
return _barPointView;}
        public override bool _filter(IQueryInterface obj) {

            ICartesianPlotView plotView = _pointView()._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView();
            GrapeCity.DataVisualization.Options.AxisMode mode = plotView._getCartesianPlotDefinition()._getAxisMode();

            switch (mode) {
                case GrapeCity.DataVisualization.Options.AxisMode.Polygonal:
                case GrapeCity.DataVisualization.Options.AxisMode.Radial:
                return false;
                default:
                return (plotView._swapAxes());
            }
        }
        public override PointAttachInfo  pointAttachmentInfo(IQueryInterface obj) {
           return this._getPointInfo(_pointView(), _hAlign, _vAlign); 
        }

        public _BELROVANSwappedBarAlignmentPointAttachmentAgent(_BarXyCartesianPointView pointView, GrapeCity.DataVisualization.Options.SwapBarHAlign hAlign, GrapeCity.DataVisualization.Options.VAlign vAlign){
_barPointView = pointView; _hAlign = hAlign; _vAlign = vAlign;}

        protected PointAttachInfo  _getPointInfo(_BarXyCartesianPointView pointView, GrapeCity.DataVisualization.Options.SwapBarHAlign hAlign, GrapeCity.DataVisualization.Options.VAlign vAlign) {
            IRectangle rect = pointView._rectangle();
            IPoint p = new Point(0, 0);

            // True when the bar's positivity matches a non-reversed y axis: a positive bar on a
            // normal axis or a negative bar on a reversed one. Outside then becomes Right, and
            // otherwise Left.
            var isLtr = pointView._isPositive() == (!pointView._getCartesianSeriesView()._getCartesianGroupView()._yAxisView()._scaleModel._getReversed());

            if (hAlign == GrapeCity.DataVisualization.Options.SwapBarHAlign.Outside) {
                if (isLtr) {
                    hAlign = GrapeCity.DataVisualization.Options.SwapBarHAlign.Right;
                }
                else {
                    hAlign = GrapeCity.DataVisualization.Options.SwapBarHAlign.Left;
                }
            }

            // Any vAlign other than Middle or Bottom, such as Top, takes the rectangle's top edge.
            if (vAlign == GrapeCity.DataVisualization.Options.VAlign.Middle) {
                p.y = rect.center.y;
            }
            else if (vAlign == GrapeCity.DataVisualization.Options.VAlign.Bottom) {
                p.y = rect.bottom;
            }
            else {
                p.y = rect.top;
            }

            // Any hAlign left over, Right included, falls to the right edge; for a rectangle with
            // left 10 and width 40, Left gives x 10 and Right gives x 50.
            if (hAlign == GrapeCity.DataVisualization.Options.SwapBarHAlign.Center) {
                p.x = rect.center.x;
            }
            else if (hAlign == GrapeCity.DataVisualization.Options.SwapBarHAlign.Left) {
                p.x = rect.left;
            }
            else {
                p.x = rect.right;
            }

            // The direction vectors are fixed and do not depend on the bar's sign or the axis
            // reversal.
            return new PointAttachInfo ( p, Vector.horizon(), Vector.vertical(), Vector.horizon(), Vector.vertical().reverse() );
        }
    }
}
