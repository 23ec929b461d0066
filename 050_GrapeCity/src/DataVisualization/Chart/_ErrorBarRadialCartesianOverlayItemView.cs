/*
 * Builds the plus and minus error-bar shapes for one point on a radial (pie or donut style)
 * cartesian chart. It turns the point's variability into a length or a sweep along a radial axis.
 * _createContent fills each annotation through _createErrorBarPrototype, which picks the
 * horizontal or vertical radial axis by comparing axis swapping with whether the overlay is
 * Y-related. _plus and _minus read back whatever content was set, and the point is attached
 * through a donut agent and a pie agent.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _ErrorBarRadialCartesianOverlayItemView : _ErrorBarCartesianOverlayItemView, IErrorBarRadialCartesianOverlayItemView
    {
        public _ErrorBarRadialCartesianOverlayItemView(
            IErrorBarCartesianOverlayView overlayView,
            ICartesianOverlayGroupView overlayGroupView,
            IVariability varibility,
            ICartesianPointView pointView) : base(overlayView, overlayGroupView, varibility, pointView)
        { }

        /// <summary>
        /// Returns null when there is no plus annotation; otherwise returns its content, which
        /// _createContent does not set when plus is NaN.
        /// </summary>
        public IShapePrototype _plus()
        {
            if (this._plusAnnotation != null)
            {
                return this._plusAnnotation._getContent();
            }
            else
            {
                return null;
            }
        }

        public IShapePrototype _minus()
        {
            if (this._minusAnnotation != null)
            {
                return this._minusAnnotation._getContent();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A new manager is built for each point view, with the donut agent listed before the pie
        /// agent.
        /// </summary>
        protected override AttachmentAgentManager _getAttachmentAgentManagerByView(ICartesianPointView pointView)
        {
            return new AttachmentAgentManager(new AttachmentAgent[] {
                new _DonutErrorBarPointAttachmentAgent(pointView, this),
                new _PieErrorBarPointAttachmentAgent(pointView, this)
            });
        }

        private IRadialAxisView _getVerticalRadialAxis()
        {
            return this._overlayGroupView._getCartesianGroupView()._verticalAxisView() as IRadialAxisView;
        }

        private IRadialAxisView _getHorizontalRadialAxis()
        {
            return this._overlayGroupView._getCartesianGroupView()._horizontalAxisView() as IRadialAxisView;
        }

        protected override void _createContent()
        {
            if (!Functions.isNaN(this._varibility().plus))
                this._plusAnnotation._setContent(this._createErrorBarPrototype(this._varibility().plus));
            // Minus is negated so that _createErrorBarPrototype sees a negative value and builds
            // the bar in the opposite direction.
            if (!Functions.isNaN(this._varibility().minus))
                this._minusAnnotation._setContent(this._createErrorBarPrototype(-this._varibility().minus));
        }

        private IShapePrototype _createErrorBarPrototype(double value)
        {
            bool isYRelated = this._errorBarOverlayView()._isYRelated();
            bool endCap = this._errorBarOverlayView()._erroBarDefinition()._option.endCap;
            double? join = this._varibility().join;
            // When swapAxes equals isYRelated, the bar is a straight radial line on the horizontal
            // radial axis; otherwise it is an arc on the vertical radial axis.
            if (this._swapAxes() == isYRelated)
            {
                IRadialAxisView cp = this._getHorizontalRadialAxis();
                RadialLineErrorBarPrototype cv = new RadialLineErrorBarPrototype(value >= 0, endCap);
                double? cx = cp._scaleModel._value(join);
                double? cz = join.HasValue ? cp._scaleModel._value(new double?(join.Value + value)) : default(double?);
                if (cx.HasValue && cz.HasValue)
                {
                    // Length is the scaled distance between join and join+value. For example, join
                    // 10 and value -3 give |scale(7) - scale(10)|. If join or either scaled value
                    // is missing, len is left at the prototype's default.
                    cv.len = Math.abs(new double?(cz.Value - cx.Value));
                }
                return cv;
            }
            else
            {
                IRadialAxisView cp = this._getVerticalRadialAxis();
                double? cx = cp._scaleModel._value(join);
                double? cy = join.HasValue ? cp._scaleModel._value(new double?(join.Value + value)) : default(double?);
                double? delta = (cx.HasValue && cy.HasValue) ? new double?(cy.Value - cx.Value) : default(double?);
                RadErrorBarPrototype ex;
                // For a positive value the sweep is the signed scaled delta, and for a negative
                // value it is the delta negated. For example, a delta of -0.2 for value -3 gives a
                // sweep of 0.2. A missing delta leaves the sweep unset.
                if (value >= 0)
                {
                    ex = new RadErrorBarPrototype(true, endCap);
                    if (delta.HasValue)
                        ex.sweep = delta.Value;
                }
                else
                {
                    ex = new RadErrorBarPrototype(false, endCap);
                    if (delta.HasValue)
                        ex.sweep = -delta.Value;
                }
                return ex;
            }
        }
    }
}
