/*
 * Lays out the title of a line axis. It builds the title's text padding from the axis title style,
 * turning the padding sides for vertical axes, and hides the title when the area is empty, the
 * axis has no position or no cached metrics exist. Horizontal titles are centred across the area
 * and placed at its top or bottom. Vertical titles get a centre point through _setTextLocation and
 * a rectangle around that point, and both paths end in the base layout.
 */
using GrapeCity.DataVisualization.Options;
using static GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LineAxisTitleView : _BaseAxisTitleView
    {
        public _LineAxisTitleView(IAxisView axisView) : base(axisView)
        {
        }

        protected override void _initTextPadding()
        {
            var padding = _axisView()._getDefinition()._option.titleStyle.padding;
            // With no configured padding, left and right get zero and top and bottom get the
            // definition's default title padding.
            if (padding == null)
            {
                _setTextPadding(new _PaddingOption(null, false)
                {
                    left = new _ValueOption(null, false) { type = ValueOptionType.Pixel, value = 0 },
                    right = new _ValueOption(null, false) { type = ValueOptionType.Pixel, value = 0 },
                    top = new _ValueOption(null, false) { type = ValueOptionType.Pixel, value = _axisView()._getDefinition()._getDefaultTitlePadding() },
                    bottom = new _ValueOption(null, false) { type = ValueOptionType.Pixel, value = _axisView()._getDefinition()._getDefaultTitlePadding() }
                });
                return;
            }
            // True for Near axes; it picks which turn of the padding sides a vertical axis uses.
            var position = _axisView().position == AxisPosition.Near;
            if (_axisView()._getDefinition()._orientation == Orientation.Horizontal)
            {
                _setTextPadding(padding);
            }
            else if (position)
            {
                // Near vertical axes map the configured sides bottom to left, top to right, left
                // to top and right to bottom.
                _setTextPadding(new _PaddingOption(null, false) { left = padding.bottom, right = padding.top, top = padding.left, bottom = padding.right });
            }
            else
            {
                // Far vertical axes turn the other way.
                _setTextPadding(new _PaddingOption(null, false) { left = padding.top, right = padding.bottom, top = padding.right, bottom = padding.left });
            }
        }

        public override void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            if (rectangle.height <= 0)
            {
                _visible = false;
                return;
            }
            if (rectangle.width <= 0)
            {
                _visible = false;
                return;
            }
            if (_axisView().position == AxisPosition.None)
            {
                _visible = false;
                return;
            }
            // Without the cached size from measuring, the title stays hidden.
            if (_cachedMetricsResultWithSuggestedSize == null)
            {
                _visible = false;
                return;
            }

            var isHorizontal = _axisView()._getDefinition()._orientation == Orientation.Horizontal;
            var position = _axisView().position == AxisPosition.Near;
            var measureSize = _textView()._getMeasureInfo()._size;
            var renderSize = _cachedMetricsResultWithSuggestedSize._size;

            if (isHorizontal)
            {
                var twcSize = new Size(renderSize.width, Max(measureSize.height, renderSize.height));
                // Centres the title across the area, e.g. left 10, width 200 and title width 80
                // give left 70.
                var left = rectangle.left + (rectangle.width - twcSize.width) / 2;
                var top = rectangle.top;
                if (position)
                {
                    // Near titles move to the bottom edge when the area is taller than them.
                    if (rectangle.height > twcSize.height)
                    {
                        top = rectangle.bottom - twcSize.height;
                    }
                }
                else
                {
                    // Far titles stay at the top unless the area is too short. Their bottom then
                    // meets the area's bottom, and their top rises above the area.
                    if (rectangle.height < twcSize.height)
                    {
                        top = rectangle.bottom - twcSize.height;
                    }
                }
                base._layout(render, new Rect(left, top, twcSize.width, twcSize.height), context);
                return;
            }
            else
            {
                // The rendered width and height are swapped because the title is turned.
                var tSize = new Size(renderSize.height, Max(measureSize.height, renderSize.width));
                // Here left is the centre x, half a title width in from the left edge.
                var left = rectangle.left + tSize.width / 2;
                var top = rectangle.top + rectangle.height / 2;
                if (position)
                {
                    if (rectangle.width < tSize.width)
                    {
                        left = rectangle.right - tSize.width / 2;
                    }
                }
                else
                {
                    if (rectangle.width > tSize.width)
                    {
                        left = rectangle.right - tSize.width / 2;
                    }
                }
                var location = new Point(left, top);

                _setTextLocation(location);
                // The rectangle is centred on the point, e.g. centre (30, 100) with size 20 by 60
                // gives Rect(20, 70, 20, 60).
                base._layout(render, new Rect(left - tSize.width / 2, top - tSize.height / 2, tSize.width, tSize.height), context);
            }
        }
	}
}
