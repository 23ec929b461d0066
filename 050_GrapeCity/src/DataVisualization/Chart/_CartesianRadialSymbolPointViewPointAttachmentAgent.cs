/*
 * Computes attachment info for annotations on symbol points drawn in radial or polygonal axis
 * mode, and _filter limits the agent to those two modes. pointAttachmentInfo reads the requested
 * annotation position and passes it to _getPointInfo. That method anchors the annotation against
 * the point's bound rectangle and orients it along the line from the plot centre through that
 * rectangle. _onAttached records each attached overlay item on the point view.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianRadialSymbolPointViewPointAttachmentAgent : _PointAttachmentAgent
    {
        #region fields
        /// <summary>
        /// The point view whose bounds, series, group and plot supply all the geometry; it is fixed
        /// at construction.
        /// </summary>
        private readonly GrapeCity.DataVisualization.Chart.ISymbolCartesianPointView pointView;
        #endregion
        #region properties
        protected GrapeCity.DataVisualization.Chart.ISymbolCartesianPointView _pointView() { return this.pointView; }
        #endregion
        #region constructor

        public _CartesianRadialSymbolPointViewPointAttachmentAgent(ISymbolCartesianPointView pointView) {
            this.pointView = pointView;
        }
        #endregion
        #region public methods
        public override bool _filter(IQueryInterface obj) {
            GrapeCity.DataVisualization.Options.AxisMode b = (this._pointView()._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode())!;
            return b == GrapeCity.DataVisualization.Options.AxisMode.Polygonal || b == GrapeCity.DataVisualization.Options.AxisMode.Radial;
        }
        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj) {
            // Without an annotation position there is nothing to place, so null is returned.
            GrapeCity.DataVisualization.Chart.IAnnotationPosition? a = this._queryInterface(obj, "IAnnotationPosition")! as GrapeCity.DataVisualization.Chart.IAnnotationPosition;
            if (a != null) {
                return this._getPointInfo(this._pointView()!, a.position);
            }
            return null!;
        }
        public override void _onAttached(IOverlayItemView overlayItemView) {
            ArrayExtension.push(this._pointView()._overlayItemViews(), overlayItemView);
        }
        #endregion

        protected PointAttachInfo _getPointInfo(ICartesianPointView pointView, GrapeCity.DataVisualization.Options.AnnotationPosition position) {
            PointAttachInfo result = new PointAttachInfo(null, Vector.horizon(), Vector.vertical(), Vector.horizon(), Vector.vertical())!;
            IRectangle b = pointView._boundRectangle();
            // A point with no bound rectangle has no geometry yet and yields null.
            if (b == null) {
                return null!;
            }
            ICartesianPlotView c = pointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView();
            GrapeCity.DataVisualization.Options.AxisMode d = (c._getCartesianPlotDefinition()._getAxisMode())!;
            // Outside radial/polygonal mode, the default info with a null point is returned
            // unchanged.
            if (d != GrapeCity.DataVisualization.Options.AxisMode.Polygonal && d != GrapeCity.DataVisualization.Options.AxisMode.Radial) {
                return result;
            }
            IPoint e = (c._getCenter())!;
            IPoint f = b.center!;
            Vector h;
            Vector g;
            // A symbol sitting exactly on the plot centre gives a zero radial vector, so the
            // middle of the radial axis sweep (start + sweep/2) supplies the direction instead.
            if (f.equalsWith(e)) {
                IRadialAxisView k = (pointView._getCartesianSeriesView()._getCartesianGroupView()._verticalAxisView() as IRadialAxisView)!;
                double l = k._startAngle() + k._sweep / 2;
                h = new Vector( Math.cos(l + Math.PI / 2), Math.sin(l + Math.PI / 2) );
                g = new Vector( Math.cos(l), Math.sin(l) );
            }
            else {
                // g runs from the plot centre to the symbol centre; e.g. centre (100,100) and
                // symbol (130,60) give g = (30,-40), and h is its perpendicular.
                g = new Vector(f.x - e.x, f.y - e.y);
                h = Vector.getPerp(g, false);
            }
            // Inside passes -height/2 and Outside +height/2 of the bound rectangle to
            // Vector.endPoint along g; any other position leaves the point null.
            switch(position){
                case GrapeCity.DataVisualization.Options.AnnotationPosition.Center:
                    result.point = f.clone();
                    break;
                case GrapeCity.DataVisualization.Options.AnnotationPosition.Inside:
                    result.point = Vector.endPoint(f!, g, -b.height / 2);
                    break;
                case GrapeCity.DataVisualization.Options.AnnotationPosition.Outside:
                    result.point = Vector.endPoint(f, g, b.height / 2);
                    break;
            }
            result.xDir = h;
            result.yDir = g;
            // The offset directions come from the angle between g and the horizontal vector, so
            // they follow the symbol's radial direction.
            double i = Vector.angle(g, Vector.horizon());
            _XYDirection j = AnnotationLib._getXYDirection(pointView._getCartesianSeriesView()._getCartesianGroupView(), i)!;
            result.xOffsetDir = j.xDir;
            result.yOffsetDir = j.yDir;
            return result;
        }
    }
}
