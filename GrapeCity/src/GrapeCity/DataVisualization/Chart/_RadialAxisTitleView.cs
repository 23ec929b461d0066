/*
 * Sets the padding, position and rotation of a radial axis title. _initTextPadding picks
 * configured or orientation-based padding, and _layout either places the title along the axis
 * start angle or centers it at the bottom of the rectangle. For the start-angle placement, _layout
 * stores a text angle and location that _drawView reads back to build the rotation, so _layout
 * must run before _drawView.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    /// <internalonly/>
    public class _RadialAxisTitleView : _BaseAxisTitleView
    {
        public _RadialAxisTitleView(IAxisView axisView) :
            base(axisView)
        {
        }

        protected override void _initTextPadding()
        {
            // Configured padding wins; otherwise horizontal axes get zero on every side, and other
            // axes get the definition's default title padding on top and bottom only.
            if (_axisView()._getDefinition()._option.titleStyle.padding == null)
            {
                var p = new _PaddingOption();
                if (_axisView()._getDefinition()._orientation == Orientation.Horizontal)
                {
                    p.left = new _ValueOption()
                    {
                        type = ValueOptionType.Pixel,
                        value = 0
                    };
                    p.right = new _ValueOption()
                    {
                        type = ValueOptionType.Pixel,
                        value = 0
                    };
                    p.top = new _ValueOption()
                    {
                        type = ValueOptionType.Pixel,
                        value = 0
                    };
                    p.bottom = new _ValueOption()
                    {
                        type = ValueOptionType.Pixel,
                        value = 0
                    };
                }
                else
                {
                    p.left = new _ValueOption()
                    {
                        type = ValueOptionType.Pixel,
                        value = 0
                    };
                    p.right = new _ValueOption()
                    {
                        type = ValueOptionType.Pixel,
                        value = 0
                    };
                    p.top = new _ValueOption()
                    {
                        type = ValueOptionType.Pixel,
                        value = _axisView()._getDefinition()._getDefaultTitlePadding()
                    };
                    p.bottom = new _ValueOption()
                    {
                        type = ValueOptionType.Pixel,
                        value = _axisView()._getDefinition()._getDefaultTitlePadding()
                    };
                }
                _setTextPadding(p);
                return;
            }
            _setTextPadding(_axisView()._getDefinition()._option.titleStyle.padding);
        }

        public override void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The title is hidden, without calling base layout, when the rectangle is empty, the
            // axis position is None, or the text has no measure info.
            if (rectangle.height <= 0 || rectangle.width <= 0)
            {
                _visible = false;
                return;
            }

            if (_axisView().position == AxisPosition.None)
            {
                _visible = false;
                return;
            }

            if (_textView()._getMeasureInfo() == null)
            {
                _visible = false;
                return;
            }

            // Near gives sign +1 and any other position -1, which selects the side of the axis
            // line the title sits on.
            var horizontal = _axisView().position == AxisPosition.Near;
            var size = _textView()._getMeasureInfo().Size;

            switch (_axisView()._getDefinition()._orientation)
            {
                case Orientation.Horizontal:
                    {
                        var view = (((IRadialAxisView)_axisView()));
                        var axisLineWidth = view._getAxisLineWidth();

                        var startAngle = view._startAngle();
                        // An origin angle, when present, replaces the start angle as the title's
                        // direction.
                        var originAngle = view._getOriginAngle();
                        if (originAngle != null)
                            startAngle = (double)view._getOriginAngle();

                        // The anchor starts at the ring's mid radius along the start angle, then
                        // moves perpendicular to that ray by the axis line width; start angle 0,
                        // radius 100, inner ratio 0.5, center (0, 0), line width 1 and Near give
                        // (75, -1).
                        var cx = Math.cos(startAngle) * (view._radius + view._innerRadius * view._radius) / 2 + view._cx + (horizontal ? 1 : -1) * Math.sin(+startAngle) * axisLineWidth;
                        var cy = Math.sin(startAngle) * (view._radius + view._innerRadius * view._radius) / 2 + view._cy - (horizontal ? 1 : -1) * Math.cos(startAngle) * axisLineWidth;
                        var anchorHeight = view._axisLabelHeight;

                        // It then steps out by the axis label height so the title clears the
                        // labels: label height 10 takes (75, -1) to (75, -11).
                        var ax = cx + (horizontal ? 1 : -1) * (Math.sin(+startAngle) * anchorHeight);
                        var ay = cy - (horizontal ? 1 : -1) * (Math.cos(startAngle) * anchorHeight);

                        // Half the text height moves the center off the anchor and half the text
                        // width is subtracted along the ray; a 40 by 20 text in the example ends
                        // at (55, -21), the center of the rectangle passed to base layout.
                        var tx = ax + (horizontal ? 1 : -1) * Math.sin(startAngle) * size.height / 2 - Math.cos(startAngle) * size.width / 2;

                        var ty = ay - (horizontal ? 1 : -1) * Math.cos(startAngle) * size.height / 2 - Math.sin(+startAngle) * size.width / 2;

                        _setTextAngle(_Util.rad2Degree(startAngle));
                        _setTextLocation(new Point(tx, ty));

                        base._layout(render, new Rect(tx - size.width / 2, ty - size.height / 2, size.width, size.height), context);
                    }
                    break;
                default:
                    {
                        // Other orientations center the title horizontally and align it to the
                        // rectangle's bottom edge.
                        var cx = rectangle.left + rectangle.width / 2 - size.width / 2;
                        var cy = rectangle.bottom - size.height;
                        base._layout(render, new Rect(cx, cy, size.width, size.height), context);
                    }
                    break;
            }
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            var view = _axisView() as IRadialAxisView;
            var startAngle = view._startAngle();
            var originAngle = view._getOriginAngle();

            IMatrix matrix = null;
            IPoint location = null;
            double? textAngle = null;
            var clockwise = false;
            if (originAngle != null)
            {
                startAngle = (double)view._getOriginAngle();
            }
            // Adds whole turns until the angle is non-negative.
            while (startAngle < 0)
            {
                startAngle = startAngle + _Utility._PI2;
            }
            location = _getTextLocation();
            textAngle = _getTextAngle();
            // A start angle pointing into the left half, where the cosine is negative, rotates the
            // text by its angle minus 180 degrees, a half turn from the right-half rotation.
            if (Math.cos(startAngle) < 0)
            {
                clockwise = true;
            }
            if (textAngle != null && location != null)
            {
                if (clockwise)
                {
                    matrix = _MatrixUtility._buildRotateMatrix(_Util.degree2Rad(textAngle.Value - 180), location);
                }
                else if (textAngle != 0)
                {
                    // On the right half a zero text angle builds no matrix, so the text view
                    // renders with a null transform.
                    matrix = _MatrixUtility._buildRotateMatrix(_Util.degree2Rad(textAngle.Value), location);
                }
            }
            _textView()._transform = matrix;
            _textView()._render(render, context);
        }
    }
}
