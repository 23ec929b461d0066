/*
 * Lays out the title of a line axis and sets its text padding from the axis orientation and side.
 * _initTextPadding either builds a default padding when the title style has none, or reuses the
 * given padding: as-is on horizontal axes, turned a quarter turn on vertical ones, in opposite
 * directions for the near and far sides. _layout hides the title when it has no room, no axis
 * position or no cached suggested-size metrics. Otherwise it places a title-sized rectangle
 * against the edges of the given rectangle and passes it to the base layout.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineAxisTitleView : _BaseAxisTitleView
    {
        public _LineAxisTitleView(IAxisView axisView) : base(axisView) { }
        protected override void _initTextPadding()
        {
            var isNear = this._axisView().position == AxisPosition.Near;
            var padding = this._axisView()._getDefinition()._option.titleStyle.padding;
            // The default is not rotated for vertical axes, so its zero left/right and default
            // top/bottom insets apply as written whatever the orientation.
            if (this._axisView()._getDefinition()._option.titleStyle.padding == null) {
                var defaultPadding = new _PaddingOption(default(JsonElement?), false);
                defaultPadding.left = new _ValueOption(default(JsonElement?), false) { type = ValueOptionType.Pixel, value = 0d };
                defaultPadding.right = new _ValueOption(default(JsonElement?), false) { type = ValueOptionType.Pixel, value = 0d };
                defaultPadding.top = new _ValueOption(default(JsonElement?), false) { type = ValueOptionType.Pixel, value = this._axisView()._getDefinition()._getDefaultTitlePadding() };
                defaultPadding.bottom = new _ValueOption(default(JsonElement?), false) { type = ValueOptionType.Pixel, value = this._axisView()._getDefinition()._getDefaultTitlePadding() };
                this._setTextPadding(defaultPadding);
            }
            else {
                if (this._axisView()._getDefinition()._orientation == Orientation.Horizontal) {
                    this._setTextPadding(padding);
                }
                else if (isNear) {
                    this._setTextPadding(new _PaddingOption(default(JsonElement?), false) {
                        left = padding.bottom,
                        right = padding.top,
                        top = padding.left,
                        bottom = padding.right
                    });
                }
                else {
                    // Far vertical axis turns the other way from the near case, so the given top
                    // becomes the left inset and the given right becomes the top.
                    this._setTextPadding(new _PaddingOption(default(JsonElement?), false) {
                        left = padding.top,
                        right = padding.bottom,
                        top = padding.right,
                        bottom = padding.left
                    });
                }
            }
        }
        public override void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // A non-positive height or width, a position of None or missing cached metrics all
            // leave the title hidden without calling the base layout.
            if (rectangle.height <= 0) {
                this._visible = false;
                return;
            }
            if (rectangle.width <= 0) {
                this._visible = false;
                return;
            }
            if (this._axisView().position == AxisPosition.None) {
                this._visible = false;
                return;
            }
            if (this._cachedMetricsResultWithSuggestedSize == null) {
                this._visible = false;
                return;
            }
            var isHorizontal = this._axisView()._getDefinition()._orientation == Orientation.Horizontal;
            var isNear = this._axisView().position == AxisPosition.Near;
            // The height is the larger of the measured text height and the cached suggested
            // height, so the rectangle is never shorter than the text.
            var measureResult = this._textView()._getMeasureInfo().Size;
            var sizeResult = this._cachedMetricsResultWithSuggestedSize.Size;
            if (isHorizontal) {
                var size = new Size(
                  sizeResult.width,
                  GrapeCity.DataVisualization.TypeScript.Math.Max(measureResult.height, sizeResult.height)
                );
                // Centred across the given width; e.g. left 0, width 100, title width 40 gives x
                // 30.
                var x = rectangle.left + (rectangle.width - size.width) / 2;
                var y = rectangle.top;
                // Near side hugs the bottom edge when there is spare height (top 0, height 50,
                // title 20 gives y 30); otherwise it stays at the top and spills downward.
                if (isNear) {
                    if (rectangle.height > size.height) {
                        y = rectangle.bottom - size.height;
                    }
                }
                else {
                    // Far side stays at the top unless the title is taller than the rectangle, in
                    // which case its bottom is aligned with the rectangle bottom.
                    if (rectangle.height < size.height) {
                        y = rectangle.bottom - size.height;
                    }
                }
                base._layout(
                  render,
                  new Rect(x, y, size.width, size.height),
                  context
                );
            }
            else {
                // Width and height are swapped from the cached metrics, matching text turned
                // sideways on a vertical axis.
                var size = new Size(
                  sizeResult.height,
                  GrapeCity.DataVisualization.TypeScript.Math.Max(measureResult.height, sizeResult.width)
                );
                // x and y here are the centre of the title, not its corner; y is always the
                // vertical middle of the rectangle.
                var x = rectangle.left + size.width / 2;
                var y = rectangle.top + rectangle.height / 2;
                if (isNear) {
                    if (rectangle.width < size.width) {
                        x = rectangle.right - size.width / 2;
                    }
                }
                else {
                    // Far side is pushed to the right edge when there is spare width, e.g. left 0,
                    // width 40, title width 20 gives centre x 30.
                    if (rectangle.width > size.width) {
                        x = rectangle.right - size.width / 2;
                    }
                }
                // The same centre point is given to the text and, after subtracting half the size,
                // used as the corner of the rectangle passed to the base layout.
                this._setTextLocation(new Point(x, y));
                base._layout(
                  render,
                  new Rect(
                    x - size.width / 2,
                    y - size.height / 2,
                    size.width,
                    size.height
                  ),
                  context
                );
            }
        }
    }
}
