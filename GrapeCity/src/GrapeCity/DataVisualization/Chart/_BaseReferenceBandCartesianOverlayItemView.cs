/*
 * Draws a reference band on a cartesian overlay: a rectangle that covers a start-to-end range on
 * one axis and the whole scale range of the other axis. The abstract base reads stroke, fill,
 * width, dash and opacity from the band overlay's option style. When a style value is missing, it
 * falls back to a default stroke style that is built lazily. It also skips drawing during the
 * label pass. The area subclass computes four corner points in _layoutContent and keeps them in
 * ___xs and ___ys, which _drawView then fills and strokes as a polygon.
 */
using System.Collections.Generic;

using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

using static GrapeCity.DataVisualization.Chart._OptionUtility;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseReferenceBandCartesianOverlayItemView : _CartesianOverlayItemView<IReferenceBandCartesianOverlayView>, IReferenceBandCartesianOverlayItemView
    {
        public _BaseReferenceBandCartesianOverlayItemView(IReferenceBandCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView)
        {
        }
        /// <summary>
        /// In the label pass this returns without drawing anything, so bands take no part in
        /// labeling; otherwise it defers to the base rendering.
        /// </summary>
        public override void _render(IRender render, IRenderContext context)
        {
            if (context._renderLabel)
            {
                return;
            }
            base._render(render, context);
        }
        /// <summary>
        /// Gives the owner view typed as the band overlay; layout and every style getter reach
        /// start, end, fill and the option through it.
        /// </summary>
        public IReferenceBandCartesianOverlayView _cartesianReferenceBandOverlayView()
        {
            var value = _ownerView;
            return value;
        }
        #region color,  stroke __ referenced by original view because original view shouldn't care about view range specific behavior.
        /// <summary>
        /// Uses the option's stroke, converted by _colorFromOption, when it is set; otherwise it
        /// uses the default style's stroke.
        /// </summary>
        protected IColor _getStrokeColor()
        {
            var option = _cartesianReferenceBandOverlayView()._referenceBandOverlayDefinition()._option;
            var style = option.style;
            return (style != null && style.stroke != null) ? _colorFromOption(style.stroke) : _defaultStyle().stroke;
        }
        protected IColor _getFillColor()
        {
            // Fill is taken from the overlay view itself rather than from the option style.
            var fillColor = _cartesianReferenceBandOverlayView()._fillColor();
            return fillColor;
        }
        protected double? _getStrokeWidth()
        {
            var option = _cartesianReferenceBandOverlayView()._referenceBandOverlayDefinition()._option;
            var style = option.style;
            // Only the top component of the option's strokeWidth is used as the band's width.
            return (style != null && style.strokeWidth != null) ? style.strokeWidth.top : _defaultStyle().strokeWidth;
        }
        protected string _getStrokeDash()
        {
            var option = _cartesianReferenceBandOverlayView()._referenceBandOverlayDefinition()._option;
            var style = option.style;
            // An empty dash string counts as unset and falls back to the default dash.
            return (style != null && style.strokeDasharray != null && style.strokeDasharray != "") ? style.strokeDasharray : _defaultStyle().strokeDasharray;
        }
        protected double? _getOpacity()
        {
            var option = _cartesianReferenceBandOverlayView()._referenceBandOverlayDefinition()._option;
            var style = option.style;
            // With no option opacity, the default style's fillOpacity is used, because the value
            // ends up in render.fillOpacity.
            return style != null && style.opacity != null ? style.opacity : _defaultStyle().fillOpacity;
        }
        private IStyle _referenceBandStyle;
        /// <summary>
        /// Built on the first request and cached, so every later call returns the same instance.
        /// </summary>
        protected IStyle _defaultStyle()
        {
            if (_referenceBandStyle == null)
            {
                _referenceBandStyle = _StyleUtility._buildStrokeStyle(null, "#666666", 0, null, null);
            }
            return _referenceBandStyle;
        }
        #endregion
    }
    public class _CartesianAreaReferenceBandOverlayItemView : _BaseReferenceBandCartesianOverlayItemView
    {
        /// <summary>
        /// Polygon coordinates in render space, written by _layoutContent; a NaN start or end
        /// leaves the earlier values in place.
        /// </summary>
        protected List<double> ___xs;
        protected List<double> ___ys;
        public _CartesianAreaReferenceBandOverlayItemView(IReferenceBandCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView)
        {
        }
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            var start = _cartesianReferenceBandOverlayView()._start();
            var end = _cartesianReferenceBandOverlayView()._end();
            if (Functions.isNaN(start))
            {
                return;
            }
            if (Functions.isNaN(end))
            {
                return;
            }
            IPolyline line = new _Polyline(new List<double>(), new List<double>());
            var groupView = _overlayGroupView._getCartesianGroupView();
            var option = _cartesianReferenceBandOverlayView()._referenceBandOverlayDefinition()._option;
            var horizontalAxisView = groupView._horizontalAxisView();
            var verticalAxisView = groupView._verticalAxisView();
            // Picks the screen axis the band runs along. An X-axis band lies on the horizontal
            // axis unless axes are swapped, and a Y-axis band lies there only when they are
            // swapped. For example, axis X with no swap gives true.
            var bandOnHorizontalAxis = option.axis == AxisType.X ? !_swapAxes() : _swapAxes();
            if (bandOnHorizontalAxis)
            {
                // Start and end become horizontal positions, while y1 and y2 are the vertical
                // scale's minimum and maximum, so the band spans the full plot height.
                var x1 = horizontalAxisView._scaleModel._value(start);
                var x2 = horizontalAxisView._scaleModel._value(end);
                var y1 = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._minimum);
                var y2 = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._maximum);
                // If any mapping yields null, no points are pushed and an empty polygon is stored.
                if (x1 != null && x2 != null && y1 != null && y2 != null)
                {
                    // The corners (x1,y1), (x1,y2), (x2,y2), (x2,y1) trace the rectangle in order.
                    line.InterpolatedXs.push(x1.Value);
                    line.InterpolatedYs.push(y1.Value);
                    line.InterpolatedXs.push(x1.Value);
                    line.InterpolatedYs.push(y2.Value);
                    line.InterpolatedXs.push(x2.Value);
                    line.InterpolatedYs.push(y2.Value);
                    line.InterpolatedXs.push(x2.Value);
                    line.InterpolatedYs.push(y1.Value);
                }
            }
            else
            {
                // Here x1 and x2 are vertical positions and y1 and y2 are horizontal extremes; the
                // pushes below swap them into screen x and y, so the band spans the full width.
                var x1 = verticalAxisView._scaleModel._value(start);
                var x2 = verticalAxisView._scaleModel._value(end);
                var y1 = horizontalAxisView._scaleModel._value(horizontalAxisView._scaleModel._minimum);
                var y2 = horizontalAxisView._scaleModel._value(horizontalAxisView._scaleModel._maximum);
                if (x1 != null && x2 != null && y1 != null && y2 != null)
                {
                    line.InterpolatedXs.push(y1.Value);
                    line.InterpolatedYs.push(x1.Value);
                    line.InterpolatedXs.push(y2.Value);
                    line.InterpolatedYs.push(x1.Value);
                    line.InterpolatedXs.push(y2.Value);
                    line.InterpolatedYs.push(x2.Value);
                    line.InterpolatedXs.push(y1.Value);
                    line.InterpolatedYs.push(x2.Value);
                }
            }
            // Stored even when empty, which replaces any polygon from an earlier layout.
            ___xs = line.InterpolatedXs;
            ___ys = line.InterpolatedYs;
        }
        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Render state set below is bracketed by this call and restoreTransform.
            render.beginTransform();
            var opacity = _getOpacity();
            var fill = _getFillColor();
            var stroke = _getStrokeColor();
            var strokeWidth = _getStrokeWidth();
            var strokeDasharray = _getStrokeDash();
            // A null value leaves the render's current setting unchanged.
            if (opacity != null)
            {
                render.fillOpacity = opacity;
            }
            if (fill != null)
            {
                render.fill = fill;
            }
            if (stroke != null)
            {
                render.stroke = stroke;
            }
            if (strokeWidth != null)
            {
                render.strokeWidth = strokeWidth;
            }
            if (strokeDasharray != null)
            {
                render.strokeDasharray = strokeDasharray;
            }
            render.drawPolygon(___xs, ___ys, null, null);
            render.restoreTransform();
        }
    }
}
