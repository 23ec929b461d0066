/*
 * Measures the parts of a line axis across its thickness: the axis line, tick marks, tick labels,
 * group-label rows, unit label and title. Orientation picks the dimension used throughout: height
 * for a horizontal axis, width for a vertical one. Methods that apply text styles wrap that work
 * in render.beginTransform and render.restoreTransform, so style changes do not carry over to
 * later drawing. Tick-label sizing goes to tickLabelLayoutPolicy. Group-label measurement also
 * appends each row's height to _axisLabelHeightList.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView where TCoordinateSystemView : ICoordinateSystemView
    {
        /// <summary>
        /// An axis counts as empty only when none of its dimensions is an IDataFieldDimension and
        /// it has no label views; one data-field dimension is enough to make it non-empty.
        /// </summary>
        protected bool _isEmpty()
        {
            bool isEmpty = false;
            bool noDataField = true;
            foreach (IDimension dimension in _getDimensions())
            {
                if (dimension is IDataFieldDimension)
                {
                    noDataField = false;
                    break;
                }
            }
            if (noDataField && _labelViews().Count == 0)
            {
                isEmpty = true;
            }
            return isEmpty;
        }

        protected double _measureLine(IRender render, ISize suggestedSize)
        {
            return _getAxisLineWidth();
        }

        /// <summary>
        /// Takes the larger of the major and minor tick extents below the axis. With a suggested
        /// size, it caps that at the cross-axis room. For example, major 5 and minor 3 on a
        /// vertical axis with suggested width 4 gives 4. A zero or negative suggested dimension
        /// caps it at 0.
        /// </summary>
        protected double _measureTicks(IRender render, ISize suggestedSize)
        {
            double height = _getTickHeightBelowAxis(_majorTicks(), _majorTickSize());
            double minorHeight = _getTickHeightBelowAxis(_minorTicks(), _minorTickSize());
            height = Math.Max(height, minorHeight);
            if (suggestedSize == null)
            {
                return height;
            }
            if (_orientation() == Orientation.Vertical)
            {
                height = Math.Min(height, suggestedSize.width > 0f ? suggestedSize.width : 0);
            }
            else
            {
                height = Math.Min(height, suggestedSize.height > 0f ? suggestedSize.height : 0);
            }
            return height;
        }

        /// <summary>
        /// For a vertical axis, the label's height becomes the width and its width divided by scale
        /// becomes the height; a horizontal axis divides the width by scale instead. The unrotated
        /// width and height are returned only at angle 0; every other angle returns them swapped.
        /// The acos of availableSize.height over width is NaN when that ratio falls outside -1 to
        /// 1.
        /// </summary>
        private ISize FitLabelRectangle(ISize labelSize, ISize availableSize, double scale, double angle)
        {
            double width, height;
            if (this._orientation() == Orientation.Vertical)
            {
                width = labelSize.height;
                height = labelSize.width / scale;
            }
            else
            {
                width = labelSize.width / scale;
                height = labelSize.height;
            }
            double limitAngle = Math.acos(availableSize.height / width) * 180 / Math.PI;
            if (angle == 0)
            {
                return new Size(width, height);
            }
            if (angle >= 90)
            {
                return new Size(height, width);
            }
            else if (angle <= -90)
            {
                return new Size(height, width);
            }
            if (Functions.isNaN(limitAngle))
            {
                return new Size(height, width);
            }
            if (Math.abs(limitAngle) >= Math.abs(angle))
            {
                return new Size(height, width);
            }
            return new Size(height, width);
        }

        protected ISize _measureLabels(IRender render, ISize suggestedSize)
        {
            return this.tickLabelLayoutPolicy._measure(this, _majorTickLabelViews(), _axisLabelLayoutPolicy, render, suggestedSize);
        }

        /// <summary>
        /// Each group-label row is as tall as its tallest rotated label plus twice the default
        /// label padding, and the total is the sum of the rows.
        /// </summary>
        protected double _measureGroupLabels(IRender render, ISize suggestedSize)
        {
            var groupLabelViews = _groupLabelViews();
            if (groupLabelViews.Count == 0)
            {
                return 0;
            }
            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, _labelStyle());
            double totalHeight = 0;
            // Rows with no entry in angles, or a null entry, are measured at angle 0.
            List<double?> angles = _groupLabelAngles();
            double padding = this._definition._getDefaultLabelPadding() * 2;
            for (int i = 0; i < groupLabelViews.Count; i++)
            {
                double rowHeight = 0, angle = 0;
                if (angles.Count > i && angles[i].HasValue)
                {
                    angle = angles[i].Value;
                }
                var labels = groupLabelViews[i];
                foreach (IAxisGroupLabelView label in labels)
                {
                    ISize overflowSize = null;
                    // Labels that can overflow get a size limit. When _labelsOverflowSize gives
                    // none, the fallback is a clone of suggestedSize with the full padding taken
                    // off its height, so suggestedSize must not be null here.
                    if (label._textOverflow() != GrapeCity.DataVisualization.Options.TextOverflow.None)
                    {
                        overflowSize = _labelsOverflowSize(render, suggestedSize, label, labels.Count, angle);
                        if (overflowSize == null)
                        {
                            overflowSize = suggestedSize.clone();
                            overflowSize.height -= padding;
                        }
                    }
                    var labelSize = label._measure(render, overflowSize).Size;
                    double radians = angle * Math.PI / 180;
                    if (_orientation() == Orientation.Horizontal)
                    {
                        // This is the height of the rotated label's bounding box. For example, a
                        // 40 by 10 label at 90 degrees measures 40 plus padding, and at 0 degrees
                        // it measures 10 plus padding.
                        rowHeight = Math.Max(labelSize.width * Math.abs(Math.sin(radians)) + labelSize.height * Math.abs(Math.cos(radians)) + padding, rowHeight);
                    }
                    else
                    {
                        rowHeight = Math.Max(labelSize.width * Math.abs(Math.cos(radians)) + labelSize.height * Math.abs(Math.sin(radians)) + padding, rowHeight);
                    }
                }
                // Row heights are recorded in _axisLabelHeightList even when the result below is
                // forced to 0.
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(_axisLabelHeightList, new double[] { rowHeight });
                totalHeight += rowHeight;
            }
            double result = totalHeight;
            // With labels positioned None and the group grid set to None or Inside, the group
            // labels take no room on the axis.
            if (_labels() == GrapeCity.DataVisualization.Options.AxisPosition.None && (_groupGrid() == GrapeCity.DataVisualization.Options.TickMark.None || _groupGrid() == GrapeCity.DataVisualization.Options.TickMark.Inside))
            {
                result = 0;
            }
            render.restoreTransform();
            return result;
        }

        /// <summary>
        /// A unit label is measured only when labels are shown and its option text is neither null
        /// nor empty; otherwise it takes a 0 by 0 size.
        /// </summary>
        protected virtual ISize _measureUnitLabel(IRender render, ISize suggestedSize)
        {
            var labelView = _unitLabelView();
            if (_labels() != GrapeCity.DataVisualization.Options.AxisPosition.None && (labelView != null && labelView._getOption().text != null && labelView._getOption().text != ""))
            {
                return labelView._measure(render, suggestedSize).Size;
            }
            return new Size(0, 0);
        }

        protected ISize _measureTitle(IRender render, ISize suggestedSize)
        {
            var titleView = _titleView();
            if (titleView == null)
            {
                return new Size(0, 0);
            }
            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, _titleStyle());
            var result = titleView._measure(render, suggestedSize);
            render.restoreTransform();
            return result.Size;
        }

        /// <summary>
        /// Unlike _measureTitle, this method returns only the title's cross-axis extent: its height
        /// on a horizontal axis and its width on a vertical one. It returns 0 when there is no
        /// title view.
        /// </summary>
        public double _getTitleHeight(IRender render, ISize suggestedSize = null)
        {
            var titleView = _titleView();
            if (titleView == null)
            {
                return 0;
            }
            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, _titleStyle());
            var result = titleView._measure(render, suggestedSize);
            render.restoreTransform();
            if (_orientation() == Orientation.Horizontal)
            {
                return result.Size.height;
            }
            return result.Size.width;
        }

        /// <summary>
        /// The caller's suggestedSize is changed in place: first the axis line width, then the tick
        /// height is taken off its cross-axis dimension. The ticks are therefore measured against
        /// the room left after the line, and the label against the room left after both.
        /// </summary>
        public ISize _measureLabelSize(IRender render, ISize suggestedSize, IAxisTickLabelView label)
        {
            render.beginTransform();
            // Axis style, text style and then label style are applied to the render in that order,
            // before any text is measured.
            _OptionUtility._applyStyleOption(render, _style());
            _OptionUtility._applyTextStyleOption(render, _textStyle());
            _OptionUtility._applyTextStyleOption(render, _labelStyle());
            bool isHorizontal = _orientation() == Orientation.Horizontal;
            var lineWidth = _measureLine(render, suggestedSize);
            if (isHorizontal)
            {
                suggestedSize.height -= lineWidth;
            }
            else
            {
                suggestedSize.width -= lineWidth;
            }
            var tickHeight = _measureTicks(render, suggestedSize);
            if (isHorizontal)
            {
                suggestedSize.height -= tickHeight;
            }
            else
            {
                suggestedSize.width -= tickHeight;
            }
            var result = this.tickLabelLayoutPolicy._calculateLabelSize(this, label, _axisLabelLayoutPolicy, render, suggestedSize);
            render.restoreTransform();
            return result;
        }

        /// <summary>
        /// Shrinks suggestedSize in the same way as _measureLabelSize. It then asks the layout
        /// policy for the largest size among all major tick label views, rather than for a single
        /// label.
        /// </summary>
        public ISize _measureMaxLabelSize(IRender render, ISize suggestedSize)
        {
            render.beginTransform();
            _OptionUtility._applyStyleOption(render, _style());
            _OptionUtility._applyTextStyleOption(render, _textStyle());
            _OptionUtility._applyTextStyleOption(render, _labelStyle());
            bool isHorizontal = _orientation() == Orientation.Horizontal;
            var lineWidth = _measureLine(render, suggestedSize);
            if (isHorizontal)
            {
                suggestedSize.height -= lineWidth;
            }
            else
            {
                suggestedSize.width -= lineWidth;
            }
            var tickHeight = _measureTicks(render, suggestedSize);
            if (isHorizontal)
            {
                suggestedSize.height -= tickHeight;
            }
            else
            {
                suggestedSize.width -= tickHeight;
            }
            var result = this.tickLabelLayoutPolicy._calculateMaxLabelSize(this, _majorTickLabelViews(), _axisLabelLayoutPolicy, render, suggestedSize);
            render.restoreTransform();
            return result;
        }
    }
}
