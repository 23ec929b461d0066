/*
 * Builds the plus and minus error-bar shapes for a point on an x-y chart. _createContent makes a
 * rectangular prototype for each non-NaN side of the point's variability and stores it on the
 * matching annotation. Its length is the distance between the scaled join and the scaled join plus
 * offset, on the x or y axis that the overlay's isYRelated flag picks. The point is tied to its
 * bars through two rectangular attachment agents.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ErrorBarXyCartesianOverlayItemView : _ErrorBarCartesianOverlayItemView, IErrorBarXyCartesianOverlayItemView
    {
        public _ErrorBarXyCartesianOverlayItemView(IErrorBarCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView,
            IVariability varibility, ICartesianPointView pointView)
            : base(overlayView, overlayGroupView, varibility, pointView)
        {
        }

        protected override AttachmentAgentManager _getAttachmentAgentManagerByView(ICartesianPointView pointView)
        {
            return new AttachmentAgentManager(new AttachmentAgent[] {
                new _RectangularReplaceJoinErrorBarPointAttachmentAgent(pointView, this),
                new _RectangularErrorBarPointAttachmentAgent(pointView, this)
            });
        }

        /// <summary>
        /// false selects the x axis view and true the y axis view of the group.
        /// </summary>
        public IAxisView _getAxisBy(bool isYRelated)
        {
            var cartesianGroupView = _overlayGroupView._getCartesianGroupView();
            if (isYRelated == false)
            {
                return cartesianGroupView._xAxisView();
            }
            else
            {
                return cartesianGroupView._yAxisView();
            }
        }

        protected override void _createContent()
        {
            if (!Functions.isNaN(_varibility().plus))
            {
                _plusAnnotation._setContent(this._createRectangularPrototype(_varibility().plus));
            }
            if (!Functions.isNaN(_varibility().minus))
            {
                // Negated so the builder sees a negative offset and flags the shape as the minus
                // side.
                _minusAnnotation._setContent(this._createRectangularPrototype(-_varibility().minus));
            }
        }

        private IShapePrototype _createRectangularPrototype(double offset)
        {
            var endCap = _errorBarOverlayView()._erroBarDefinition()._option.endCap;
            var isYRelated = _errorBarOverlayView()._isYRelated();
            var join = _varibility().join;
            // Direction lives in the offset >= 0 flag; barLen below holds only the magnitude.
            var overlay = new RectangularErrorBarPrototype(isYRelated, offset >= 0, endCap);
            var axis = _getAxisBy(isYRelated);
            var value = axis._scaleModel._value(join.HasValue ? join.Value : 0);
            var join2 = axis._scaleModel;
            double? valueResult;
            // With no join value the bar is measured from 0, like its start position above.
            if (join.HasValue == false)
            {
                valueResult = join2._value(0 + offset);
            }
            else
            {
                valueResult = join2._value(join.Value + offset);
            }
            // A null scaled value counts as 0. Example: join 5, offset -2 on a scale mapping v to
            // 10v gives 50 and 30, so len is -20 and barLen 20.
            var len = (valueResult == null ? 0 : (double)valueResult.Value) - (value == null ? 0 : (double)value.Value);
            overlay.barLen = Math.abs(len);
            return overlay;
        }
    }
}
