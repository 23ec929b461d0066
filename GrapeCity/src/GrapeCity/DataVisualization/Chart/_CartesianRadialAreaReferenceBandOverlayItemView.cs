/*
 * Draws a reference band on a radial plot as a ring segment around the plot centre. _layoutContent
 * maps the band's start and end through the axis scale models and stores two pairs in fields: an
 * angular range in _min and _max, and a radial range in _polarMin and _polarMax. _drawView reads
 * only those fields, so it shows whatever the latest layout stored. Which axis gives the angle and
 * which gives the radius depends on option.axis and on _swapAxes().
 */
using System;
using GrapeCity.DataVisualization.TypeScript;
#nullable disable warnings
#pragma warning disable 0109
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianRadialAreaReferenceBandOverlayItemView : _BaseReferenceBandCartesianOverlayItemView
    {
        /// <summary>
        /// Angular bounds passed to drawDonut as the arc start and sweep. They may be in either
        /// order.
        /// </summary>
        private double _min;
        private double _max;
        /// <summary>
        /// Radial bounds passed to drawDonut. _drawView orders the pair itself, so they may be
        /// stored in either order.
        /// </summary>
        private double _polarMin;
        private double _polarMax;
        public _CartesianRadialAreaReferenceBandOverlayItemView(IReferenceBandCartesianOverlayView overlayView
        , ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView)
        {
        }
        /// <summary>
        /// The locals start at 0 and are copied to the fields only at the end. If a scale model
        /// yields null, every field becomes 0, the sweep is 0, and nothing is drawn.
        /// </summary>
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            double min = 0d;
            double max = 0d;
            double polarMin = 0d;
            double polarMax = 0d;
            var start = _cartesianReferenceBandOverlayView()._start();
            var end = _cartesianReferenceBandOverlayView()._end();
            if (Functions.isNaN(start) || Functions.isNaN(end))
            {
                // Returning here leaves the fields as the previous layout set them, or 0 before
                // any layout.
                return;
            }
            var group = _overlayGroupView._getCartesianGroupView();
            var option = _cartesianReferenceBandOverlayView()._referenceBandOverlayDefinition()._option;
            var horizontalAxisView = group._horizontalAxisView();
            var verticalAxisView = group._verticalAxisView();
            double? temp = null;
            double? temp1 = null;
            double? minV = null;
            double? maxV = null;
            // With the enum's default axis value and no swap, the band's start and end come from
            // the horizontal axis. Across these branches, whichever axis carries the band, the
            // other axis's full minimum-to-maximum range fills the remaining dimension.
            if (option.axis == default(Options.AxisType))
            {
                if (_swapAxes())
                {
                    minV = verticalAxisView._scaleModel._value(start);
                    maxV = verticalAxisView._scaleModel._value(end);
                    temp = horizontalAxisView._scaleModel._value(horizontalAxisView._scaleModel._minimum);
                    temp1 = horizontalAxisView._scaleModel._value(horizontalAxisView._scaleModel._maximum);
                    if (minV.HasValue && maxV.HasValue && temp.HasValue && temp1.HasValue)
                    {
                        min = minV.Value;
                        max = maxV.Value;
                        // The minimum and maximum are stored crosswise here. This is harmless
                        // because _drawView passes the larger radius first either way.
                        polarMin = temp1.Value;
                        polarMax = temp.Value;
                    }
                }
                else
                {
                    minV = horizontalAxisView._scaleModel._value(start);
                    maxV = horizontalAxisView._scaleModel._value(end);
                    temp = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._minimum);
                    temp1 = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._maximum);
                    if (minV.HasValue && maxV.HasValue && temp.HasValue && temp1.HasValue)
                    {
                        min = temp.Value;
                        max = temp1.Value;
                        polarMin = minV.Value;
                        polarMax = maxV.Value;
                    }
                }
            }
            else if (_swapAxes())
            {
                minV = horizontalAxisView._scaleModel._value(start);
                maxV = horizontalAxisView._scaleModel._value(end);
                if (minV.HasValue && maxV.HasValue)
                {
                    // Here the band covers a full turn, from 0 to _Utility._PI2, and only its
                    // radial extent comes from the band's start and end.
                    min = 0d;
                    max = _Utility._PI2;
                    polarMin = maxV.Value;
                    polarMax = minV.Value;
                }
            }
            else
            {
                minV = verticalAxisView._scaleModel._value(start);
                maxV = verticalAxisView._scaleModel._value(end);
                temp = horizontalAxisView._scaleModel._value(horizontalAxisView._scaleModel._minimum);
                temp1 = horizontalAxisView._scaleModel._value(horizontalAxisView._scaleModel._maximum);
                if (minV.HasValue && maxV.HasValue && temp.HasValue && temp1.HasValue)
                {
                    min = minV.Value;
                    max = maxV.Value;
                    polarMin = temp.Value;
                    polarMax = temp1.Value;
                }
            }
            // All four fields are written together, so angle and radius always come from the same
            // layout pass.
            _min = min;
            _max = max;
            _polarMin = polarMin;
            _polarMax = polarMax;
        }
        /// <summary>
        /// The band is only drawn when its angular sweep is not zero. For example, angles 1.2 and
        /// 0.5 give a sweep of 0.7 that starts at 0.5, the smaller of _min and _max.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Paired with restoreTransform at the end. That call runs even when the sweep is zero,
            // so the render calls stay balanced.
            render.beginTransform();
            Nullable<double> opacity = _getOpacity();
            IColor fillColor = _getFillColor();
            IColor strokeColor = _getStrokeColor();
            Nullable<double> strokeWidth = _getStrokeWidth();
            string strokeDash = _getStrokeDash();
            double x = 0d;
            double y = 0d;
            // This takes the absolute sweep because _min and _max can come in either order from
            // the scale models; the arc then starts at the smaller one.
            var temp = _max - _min;
            var arcStart = _min;
            if (temp < 0d)
            {
                temp = -temp;
                arcStart = _max;
            }
            // Each style property is set only when the view supplies a value. A null leaves
            // whatever the render already has.
            if (opacity != null)
            {
                render.fillOpacity = opacity;
            }
            if (fillColor != null)
            {
                render.fill = fillColor;
            }
            if (strokeColor != null)
            {
                render.stroke = strokeColor;
            }
            if (strokeWidth != null)
            {
                render.strokeWidth = strokeWidth;
            }
            if (strokeDash != null)
            {
                render.strokeDasharray = strokeDash;
            }
            var plot = _cartesianReferenceBandOverlayView()._getCartesianPlotView();
            x = plot._getCenter().x;
            y = plot._getCenter().y;
            // When the sweep is zero, for example when the scale gave 0 for both ends, no shape is
            // drawn.
            if (temp != 0d)
            {
                // The larger radius always goes in the third argument. For radii 40 and 90 the
                // call receives 90, then 40.
                if (_polarMax > _polarMin)
                {
                    render.drawDonut(x, y, _polarMax, _polarMin, arcStart, temp, null, null);
                }
                else
                {
                    render.drawDonut(x, y, _polarMin, _polarMax, arcStart, temp, null, null);
                }
            }
            render.restoreTransform();
        }
    }
}
