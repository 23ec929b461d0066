/*
 * Builds the plus and minus error-bar shapes for one point on a rectangular X/Y chart, measuring
 * each bar as a scaled length along the X or Y axis. _createContent passes the point's plus value
 * and its negated minus value to _createErrorBarPrototype. That method picks the axis through
 * _getAxisBy and records the direction and end caps on the prototype. The point is attached
 * through a join-replacing rectangular agent, followed by a plain rectangular agent.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _ErrorBarXyCartesianOverlayItemView : _ErrorBarCartesianOverlayItemView, IErrorBarXyCartesianOverlayItemView
    {
        public _ErrorBarXyCartesianOverlayItemView(
            IErrorBarCartesianOverlayView overlayView,
            ICartesianOverlayGroupView overlayGroupView,
            IVariability varibility,
            ICartesianPointView pointView)
            : base(overlayView, overlayGroupView, varibility, pointView)
        { }

        protected override AttachmentAgentManager _getAttachmentAgentManagerByView(ICartesianPointView pointView)
        {
            return new AttachmentAgentManager(new AttachmentAgent[] {
                new _RectangularReplaceJoinErrorBarPointAttachmentAgent(pointView, this),
                new _RectangularErrorBarPointAttachmentAgent(pointView, this)
            });
        }

        /// <summary>
        /// Both axis views come from the overlay group's cartesian group view; isYRelated alone
        /// decides between the Y and X axis.
        /// </summary>
        public IAxisView _getAxisBy(bool isYRelated)
        {
            ICartesianGroupView groupView = this._overlayGroupView._getCartesianGroupView();
            IAxisView a;
            if (isYRelated)
            {
                a = groupView._yAxisView();
            }
            else
            {
                a = groupView._xAxisView();
            }
            return a;
        }

        protected override void _createContent()
        {
            if (!Functions.isNaN(this._varibility().plus))
                this._plusAnnotation._setContent(this._createErrorBarPrototype(this._varibility().plus));
            // This uses the same NaN guard as plus; the minus value is negated so the prototype is
            // built pointing the other way.
            if (!Functions.isNaN(this._varibility().minus))
                this._minusAnnotation._setContent(this._createErrorBarPrototype(-this._varibility().minus));
        }

        private IShapePrototype _createErrorBarPrototype(double value)
        {
            bool endCap = this._errorBarOverlayView()._erroBarDefinition()._option.endCap;
            bool isYRelated = this._errorBarOverlayView()._isYRelated();
            IAxisView cp = this._getAxisBy(isYRelated);
            double? join = this._varibility().join;
            RectangularErrorBarPrototype cv = new RectangularErrorBarPrototype(isYRelated, value >= 0, endCap);
            // A missing join counts as 0, and a missing scaled value also counts as 0, so a
            // prototype is always returned. For example, join 5 and value 2 give |scale(7) -
            // scale(5)|.
            double? cx = cp._scaleModel._value(new double?(join.HasValue ? join.Value : 0));
            IAxisScaleModel cy = cp._scaleModel;
            double cz = join.HasValue ? join.Value : 0;
            double? dc = cy._value(new double?(cz + value));
            double end = dc.HasValue ? dc.Value : 0;
            double len = end - (cx.HasValue ? cx.Value : 0);
            // The absolute value keeps barLen non-negative; direction is carried by the value >= 0
            // flag given to the constructor.
            cv.barLen = Math.abs(new double?(len));
            return cv;
        }
    }
}
