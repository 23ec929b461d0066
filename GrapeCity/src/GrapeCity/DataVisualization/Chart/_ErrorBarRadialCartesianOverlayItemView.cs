/*
 * Builds the plus and minus error-bar shapes for a point drawn on a radial chart. _createContent
 * turns each non-NaN side of the point's variability into a shape prototype and stores it on the
 * matching annotation; the size comes from scaling the join value and the join plus the offset on
 * one axis of the cartesian group view. _plus and _minus read those shapes back. The point is tied
 * to its bars through donut and pie attachment agents.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ErrorBarRadialCartesianOverlayItemView : _ErrorBarCartesianOverlayItemView, IErrorBarRadialCartesianOverlayItemView
    {
        public _ErrorBarRadialCartesianOverlayItemView(IErrorBarCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView,
            IVariability varibility, ICartesianPointView pointView)
            : base(overlayView, overlayGroupView, varibility, pointView)
        {
        }

        /// <summary>
        /// Returns null when there is no plus annotation; otherwise it returns that annotation's
        /// content, which _createContent sets only when plus is not NaN.
        /// </summary>
        public IShapePrototype _plus()
        {
            if (_plusAnnotation != null)
            {
                return _plusAnnotation._getContent();
            }
            return null;
        }

        /// <summary>
        /// Mirrors _plus for the minus annotation.
        /// </summary>
        public IShapePrototype _minus()
        {
            if (_minusAnnotation != null)
            {
                return _minusAnnotation._getContent();
            }
            return null;
        }

        protected override AttachmentAgentManager _getAttachmentAgentManagerByView(ICartesianPointView pointView)
        {
            // Both agents get the same point view and this item view, and are held in this order.
            return new AttachmentAgentManager(new AttachmentAgent[] {
                new _DonutErrorBarPointAttachmentAgent(pointView, this),
                new _PieErrorBarPointAttachmentAgent(pointView, this)
            });
        }

        private IRadialAxisView _getRadialXAxisView()
        {
            // The vertical axis view serves as the radial axis; the "as" cast yields null if that
            // view is not an IRadialAxisView.
            return _overlayGroupView._getCartesianGroupView()._verticalAxisView() as IRadialAxisView;
        }

        private IRadialAxisView _getRadialAngularAxisView()
        {
            // The horizontal axis view serves as the angular axis, with the same null-on-mismatch
            // cast.
            return _overlayGroupView._getCartesianGroupView()._horizontalAxisView() as IRadialAxisView;
        }

        protected override void _createContent()
        {
            if (!Functions.isNaN(_varibility().plus))
            {
                _plusAnnotation._setContent(this._createRadioalPrototype(_varibility().plus));
            }
            if (!Functions.isNaN(_varibility().minus))
            {
                // The minus value is negated, so the builder sees a negative offset and marks the
                // shape as the minus side.
                _minusAnnotation._setContent(this._createRadioalPrototype(-_varibility().minus));
            }
        }

        private IShapePrototype _createRadioalPrototype(double offset)
        {
            var isYRelated = _errorBarOverlayView()._isYRelated();
            var endCap = _errorBarOverlayView()._erroBarDefinition()._option.endCap;

            var join = _varibility().join;

            // True when _swapAxes() equals isYRelated: then the offset is measured on the angular
            // axis and drawn as a radial line; otherwise it is measured on the vertical axis and
            // drawn as a sweep.
            if (!_swapAxes() != isYRelated)
            {
                var scaleView = this._getRadialAngularAxisView();
                var overlay = new RadialLineErrorBarPrototype(offset >= 0, endCap);

                var scaleModel = scaleView._scaleModel;
                var y = scaleModel._value(join);

                // With no join there is no end point, so Length keeps its default.
                double? endY = join.HasValue ? scaleModel._value(join.Value + offset) : null;
                if (y.HasValue && endY.HasValue)
                {
                    var len2 = (double)endY.Value - (double)y.Value;
                    // Only the size is stored; direction comes from the offset >= 0 flag given to
                    // the constructor.
                    overlay.Length = Math.abs(len2);
                }
                return overlay;
            }
            else
            {
                var radialView = this._getRadialXAxisView();
                var startX = radialView._scaleModel._value(join);
                double? endX = join.HasValue ? radialView._scaleModel._value(join + offset) : null;
                // The lifted subtraction is null when either scaled end is null, and sweep is then
                // left unset.
                double? len = endX - startX;
                RadErrorBarPrototype overlay;

                if (offset >= 0)
                {
                    overlay = new RadErrorBarPrototype(true, endCap);
                    if (len.HasValue)
                    {
                        overlay.sweep = (double)len.Value;
                    }
                }
                else
                {
                    overlay = new RadErrorBarPrototype(false, endCap);
                    if (len.HasValue)
                    {
                        // Negated so that a falling scaled value gives a positive sweep, e.g. join
                        // 10, offset -3 on a scale mapping v to 2v gives start 20, end 14, len -6,
                        // sweep 6.
                        overlay.sweep = -(double)len.Value;
                    }
                }
                return overlay;
            }
        }
    }
}
