/*
 * Vertical axis for the swing layout, drawn as a strip of labels centred between two mirrored plot
 * halves. _measure sizes the strip from the widest label plus horizontal padding. _layoutContent
 * receives a rectangle with width and height swapped and swaps them back. It lays labels out only
 * while the coordinate system supplies a content rectangle in the context. Each label is centred
 * horizontally in the strip at the y position its tick value maps to. Rendering draws only the
 * label views.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SwingVerticalLineAxisView : _VerticalLineAxisView<ICartesianCoordinateSystemView>
    {
        public _SwingVerticalLineAxisView(ICartesianCoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition) : base(coordinateSystemView, axisDefinition)
        {
            
        }

        public override IAxisViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            // The suggested height becomes the width of the result, matching the swapped
            // orientation the layout policy uses.
            var p = new Size(suggestedSize.height, 0);

            this._scaleModel._scale._refresh();

            // Clears the whole label height list so the single value pushed below is the only
            // entry.
            ArrayExtension.splice<double>(this._axisLabelHeightList, 0, default(int?), new double[] { });

            // 绘制开始
            render.beginTransform();
            // 设置为轴样式
            _OptionUtility._applyStyleOption(render, this._style());
            _OptionUtility._applyTextStyleOption(render, this._textStyle());

            double n = 0;
            ISize u = null;
            if (this._labels() != AxisPosition.None)
            {
                var e = this._labelStyle().padding;
                // The default padding counts twice, once for each side. Example: a default padding
                // of 5 and labels 30 wide give n = 30 + 10 = 40.
                var padding = e == null ? this._definition._getDefaultLabelPadding() * 2 : e.left.value + e.right.value;
                u = this._measureLabels(render, suggestedSize);
                n += u.width;
                // Padding is added only when the labels take up some width, so an axis with no
                // visible labels measures 0.
                if (n > 0)
                {
                    n += padding;
                }
            }

            // This changes the caller's suggestedSize, taking the label strip out of the space
            // left for later measuring.
            suggestedSize.width -= n;
            ArrayExtension.push<double>(this._axisLabelHeightList, new double[] { n });
            render.restoreTransform();

            if (!this._isEmpty())
            {
                p.height = n;
            }
            else
            {
                p.height = this._emptyAxisHeight;
            }

            // An axis positioned None takes no space but still returns its label metrics.
            ISize actualSize = this._position() == AxisPosition.None ? new Size(0, 0) : p;
            return new _AxisViewMetricsResult(actualSize, new Size(p.width, 0), new Size(p.width, n), u, null);
        }
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var t = context._lineCartesianCoordinateSystemContent;
            // The rectangle arrives as (left, top, plot height, strip width) and is swapped back
            // to (strip width, plot height).
            this._updateRectangle(new Rect(rectangle.left, rectangle.top, rectangle.height, rectangle.width));
            // Without a content rectangle only the axis rectangle is updated and no labels are
            // laid out. This happens for any call outside the layout policy's
            // _layoutVerticalAxisView.
            if (t == null)
            {
                return;
            }
            // Negative sizes are clamped to 0 on the shared context rectangle itself, which also
            // becomes the plot rectangle.
            if (t.width < 0)
            {
                t.width = 0;
            }
            if (t.height < 0)
            {
                t.height = 0;
            }
            this._scaleModel._scale._refresh();
            this._plotRectangle = t;
            this._layoutLabelViews(render, new Rect(rectangle.left, rectangle.top, rectangle.height, rectangle.width), context);
            // Overlap handling runs unless overlapping labels are set to Show.
            if (this._overlappingLabels() != OverlappingLabels.Show)
            {
                this._overlapAxis(context);
            }
            this._setMargin();
        }
        protected override void _layoutLabelViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, this._textStyle());
            _OptionUtility._applyTextStyleOption(render, this._labelStyle());

            var labelViews = this._majorTickLabelViews();
            var angle = this._getCorrectAngle().Value;
            var maxWidth = 0d;
            // The first pass measures every label before any positions are computed, so the sizes
            // read in the second pass are current.
            foreach (var labelView in labelViews)
            {
                if (this._labels() != AxisPosition.None)
                {
                    var overflowSize = this._labelsOverflowSize(render, rectangle.size, labelView, labelViews.Count, this._getCorrectAngle().Value);
                    labelView._measure(render, overflowSize);
                    maxWidth = Math.Max(labelView._textView()._getMeasureInfo().Size.width, maxWidth);
                }
            }

            foreach (var labelView in labelViews)
            {
                ISize labelSize = this._labels() != AxisPosition.None ? labelView._textView()._getMeasureInfo().Size : new Size(0, 0);
                var y = this._scaleModel._scale.value(labelView.tick);
                // Ticks with no mapped position, or a NaN one, are hidden and skipped.
                if (!y.HasValue || isNaN(y))
                {
                    labelView._visible = false;
                    continue;
                }

                // The default label padding applies to each side unless the label style gives
                // explicit left and right padding.
                double left = this._definition._getDefaultLabelPadding(), right = this._definition._getDefaultLabelPadding();
                var padding = this._labelStyle().padding;
                if (padding != null)
                {
                    left = padding.left.value;
                    right = padding.right.value;
                }

                var contentRect = new Rect(rectangle.left + left, rectangle.top, rectangle.width - left - right, rectangle.height);
                var radian = _Util.degree2Rad(angle);
                // Example: a strip at left 180, 40 wide, with 5 padding per side has a content
                // rectangle from 185 to 215, so labels centre at x = 200.
                var location = new Point(contentRect.center.x, y.Value);
                labelView._setRotatedRectangle(new _RectangleShape(location.x, location.y, labelSize.width, labelSize.height, radian));
                labelView._setTextLocation(location);
                labelView._setTextAngle(angle);
                // The layout box is the label size centred on its location.
                labelView._layout(render, new Rect(location.x - labelSize.width / 2, location.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
            }
            render.restoreTransform();
        }
        /// <summary>
        /// Only the label views are rendered for this axis.
        /// </summary>
        protected override void _renderContentGroup(IRender groupRender, IRenderContext context)
        {
            this._renderLabelViews(groupRender, context);
        }
    }
}
