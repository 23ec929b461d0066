/*
 * Measures the parts of a line axis for layout: the axis line, tick marks, tick labels, rows of
 * group labels, the unit label and the title. Sizes are taken across the axis, meaning height for
 * a horizontal axis and width for a vertical one. Each text measurement runs between
 * render.beginTransform and render.restoreTransform and applies its style options in between, so a
 * font set for one part does not carry into the next. The two label size methods first take the
 * line width and then the tick height out of the suggested size, and pass what is left on through
 * j.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView where TCoordinateSystemView : ICoordinateSystemView
    {
        /// <summary>
        /// Reports the axis as empty only when no dimension is an IDataFieldDimension and there are
        /// no label views. One data field dimension is enough to make it non-empty, which is why
        /// the loop stops at the first one.
        /// </summary>
        protected bool _isEmpty()
        {
            var isEmpty = false;
            var hasNoDataFields = true;
            foreach (var dimension in this._getDimensions())
            {
                if (dimension is IDataFieldDimension)
                {
                    hasNoDataFields = false;
                    break;
                }
            }
            if (hasNoDataFields && this._labelViews().Count == 0)
            {
                isEmpty = true;
            }
            return isEmpty;
        }

        /// <summary>
        /// The line's share of the cross-axis space is its stroke width; render and suggestedSize
        /// do not affect it.
        /// </summary>
        protected double _measureLine(IRender render, ISize suggestedSize)
        {
            return this._getAxisLineWidth();
        }

        /// <summary>
        /// Takes the larger of the major and minor tick extents below the axis and caps it at the
        /// available cross-axis space. For example, major 6 and minor 3 with a suggested height of
        /// 4 on a horizontal axis gives 4. A zero or negative suggested dimension caps it at 0, and
        /// a null suggestedSize leaves it uncapped.
        /// </summary>
        protected double _measureTicks(IRender render, ISize suggestedSize)
        {
            var majorHeight = this._getTickHeightBelowAxis(this._majorTicks(), this._majorTickSize());
            var minorHeight = this._getTickHeightBelowAxis(this._minorTicks(), this._minorTickSize());
            var height = System.Math.Max(majorHeight, minorHeight);
            if (suggestedSize != null)
            {
                if (this._orientation() == Orientation.Horizontal)
                {
                    height = System.Math.Min(height, suggestedSize.height > 0 ? suggestedSize.height : 0);
                }
                else
                {
                    height = System.Math.Min(height, suggestedSize.width > 0 ? suggestedSize.width : 0);
                }
            }
            return height;
        }

        private ISize _getRotatedSize(ISize size, ISize bounds, double divisor, double angle)
        {
            double length;
            double thickness;
            if (this._orientation() == Orientation.Vertical)
            {
                length = size.height;
                thickness = size.width / divisor;
            }
            else
            {
                length = size.width / divisor;
                thickness = size.height;
            }
            if (angle == 0d)
            {
                return new Size(length, thickness);
            }
            return new Size(thickness, length);
        }

        protected ISize _measureLabels(IRender render, ISize suggestedSize)
        {
            return this.j._measure(this, this._majorTickLabelViews(), this._axisLabelLayoutPolicy, render, suggestedSize);
        }

        /// <summary>
        /// Measures each row of group labels and returns their summed height. Each row's height is
        /// also appended to _axisLabelHeightList, one entry per row in row order.
        /// </summary>
        protected double _measureGroupLabels(IRender render, ISize suggestedSize)
        {
            var groupLabelViews = this._groupLabelViews();
            if (groupLabelViews.Count == 0)
            {
                return 0;
            }
            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, this._labelStyle());
            var totalHeight = 0d;
            var angles = this._groupLabelAngles();
            // The label padding is applied on both sides, so it counts twice in every row height.
            var padding = this._definition._getDefaultLabelPadding() * 2d;
            for (var index = 0; index < groupLabelViews.Count; index++)
            {
                var rowHeight = 0d;
                var angle = 0d;
                // Rows with no angle entry, or with a null entry, are measured unrotated at 0
                // degrees.
                if (angles.Count > index)
                {
                    var angleValue = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<double?>(angles, index);
                    if (angleValue.HasValue)
                    {
                        angle = angleValue.Value;
                    }
                }
                var row = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<System.Collections.Generic.List<IAxisGroupLabelView>>(groupLabelViews, index);
                foreach (var label in row)
                {
                    ISize availableSize = null;
                    // Clipped labels are measured with a null available size. Other labels get an
                    // overflow size, or failing that the suggested size minus the padding.
                    if (label._textOverflow() != TextOverflowType.Clip)
                    {
                        availableSize = this._labelsOverflowSize(render, suggestedSize, label, row.Count, angle);
                        if (availableSize == null)
                        {
                            availableSize = suggestedSize.clone();
                            availableSize.height -= padding;
                        }
                    }
                    var labelSize = label._measure(render, availableSize)._size;
                    var radians = angle * GrapeCity.DataVisualization.TypeScript.Math.PI / 180d;
                    if (this._orientation() == Orientation.Horizontal)
                    {
                        // This is the extent across the axis of a label's rotated bounding box.
                        // For example, a 40 by 10 label at 90 degrees with padding 4 gives 40·1 +
                        // 10·0 + 4 = 44, and at 0 degrees it gives 10 + 4 = 14. The tallest label
                        // sets the row height.
                        rowHeight = System.Math.Max(labelSize.width * System.Math.Abs(System.Math.Sin(radians)) + labelSize.height * System.Math.Abs(System.Math.Cos(radians)) + padding, rowHeight);
                    }
                    else
                    {
                        // For a vertical axis the sine and cosine swap roles, because the
                        // cross-axis extent is the box's width.
                        rowHeight = System.Math.Max(labelSize.width * System.Math.Abs(System.Math.Cos(radians)) + labelSize.height * System.Math.Abs(System.Math.Sin(radians)) + padding, rowHeight);
                    }
                }
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(this._axisLabelHeightList, rowHeight);
                totalHeight += rowHeight;
            }
            double result;
            // When labels are hidden, the rows still take space if the group grid is drawn, but
            // not when it is None or Inside.
            if (this._labels() != GrapeCity.DataVisualization.Options.AxisPosition.None)
            {
                result = totalHeight;
            }
            else if (this._groupGrid() == GrapeCity.DataVisualization.Options.TickMark.None || this._groupGrid() == GrapeCity.DataVisualization.Options.TickMark.Inside)
            {
                result = 0d;
            }
            else
            {
                result = totalHeight;
            }
            render.restoreTransform();
            return result;
        }

        /// <summary>
        /// Returns a zero size when labels are hidden, when there is no unit label view, or when
        /// its text is null or empty. Otherwise it returns the view's own measured size.
        /// </summary>
        protected virtual ISize _measureUnitLabel(IRender render, ISize suggestedSize)
        {
            var unitLabelView = this._unitLabelView();
            var labels = this._labels();
            if (labels == GrapeCity.DataVisualization.Options.AxisPosition.None || unitLabelView == null || unitLabelView._getOption().text == null || unitLabelView._getOption().text == "")
            {
                return new Size(0, 0);
            }
            return unitLabelView._measure(render, suggestedSize)._size;
        }

        protected ISize _measureTitle(IRender render, ISize suggestedSize)
        {
            var titleView = this._titleView();
            if (titleView == null)
            {
                return new Size(0, 0);
            }
            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, this._titleStyle());
            var metrics = titleView._measure(render, suggestedSize);
            render.restoreTransform();
            return metrics._size;
        }

        /// <summary>
        /// Same measurement as _measureTitle, but only the cross-axis dimension is returned: height
        /// for a horizontal axis, width for a vertical one.
        /// </summary>
        public double _getTitleHeight(IRender render, ISize suggestedSize = null)
        {
            var titleView = this._titleView();
            if (titleView == null)
            {
                return 0d;
            }

            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, this._titleStyle());
            var metrics = titleView._measure(render, suggestedSize);
            render.restoreTransform();
            if (this._orientation() == Orientation.Horizontal)
            {
                return metrics._size.height;
            }
            return metrics._size.width;
        }

        /// <summary>
        /// Note that the line and tick space is subtracted in place from the caller's suggestedSize
        /// object, so the caller sees the reduced size afterwards.
        /// </summary>
        public ISize _measureLabelSize(IRender render, ISize suggestedSize, IAxisTickLabelView label)
        {
            render.beginTransform();
            // The general style, the text style and then the label style are applied in this order
            // before any measuring, so the label font is in effect for the calculation.
            _OptionUtility._applyStyleOption(render, this._style());
            _OptionUtility._applyTextStyleOption(render, this._textStyle());
            _OptionUtility._applyTextStyleOption(render, this._labelStyle());
            var isHorizontal = this._orientation() == Orientation.Horizontal;
            var lineWidth = this._measureLine(render, suggestedSize);
            if (isHorizontal)
            {
                suggestedSize.height -= lineWidth;
            }
            else
            {
                suggestedSize.width -= lineWidth;
            }
            // Ticks are measured against the size already reduced by the line width. For example,
            // with a horizontal suggested height of 50, a line of 1 and ticks of 5, the label
            // calculation receives 44.
            var ticksHeight = this._measureTicks(render, suggestedSize);
            if (isHorizontal)
            {
                suggestedSize.height -= ticksHeight;
            }
            else
            {
                suggestedSize.width -= ticksHeight;
            }
            var size = this.j._calculateLabelSize(this, label, this._axisLabelLayoutPolicy, render, suggestedSize);
            render.restoreTransform();
            return size;
        }

        /// <summary>
        /// Follows the same steps as _measureLabelSize, including changing suggestedSize in place.
        /// The difference is that it measures all major tick label views together and returns the
        /// maximum label size.
        /// </summary>
        public ISize _measureMaxLabelSize(IRender render, ISize suggestedSize)
        {
            render.beginTransform();
            _OptionUtility._applyStyleOption(render, this._style());
            _OptionUtility._applyTextStyleOption(render, this._textStyle());
            _OptionUtility._applyTextStyleOption(render, this._labelStyle());
            var isHorizontal = this._orientation() == Orientation.Horizontal;
            var lineWidth = this._measureLine(render, suggestedSize);
            if (isHorizontal)
            {
                suggestedSize.height -= lineWidth;
            }
            else
            {
                suggestedSize.width -= lineWidth;
            }
            var ticksHeight = this._measureTicks(render, suggestedSize);
            if (isHorizontal)
            {
                suggestedSize.height -= ticksHeight;
            }
            else
            {
                suggestedSize.width -= ticksHeight;
            }
            var size = this.j._calculateMaxLabelSize(this, this._majorTickLabelViews(), this._axisLabelLayoutPolicy, render, suggestedSize);
            render.restoreTransform();
            return size;
        }
    }
}
