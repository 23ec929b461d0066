/*
 * Lays out an axis's tick labels in several stacked rows instead of one. Labels are dealt to rows
 * in turn by index modulo the row count, and each row is measured through the base single-row
 * policy. The row sizes are then combined: the widest row sets the width, and the row heights are
 * added together. Layout places each row against the near or far edge of a shrinking rectangle.
 * When any axis dimension carries more than one data field, all three entry points defer entirely
 * to the base policy.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MultiRowTickLabelLayoutPolicy : _DefaultTickLabelLayoutPolicy
    {
        /// <summary>
        /// Number of label rows. A value of zero makes measuring return an empty size and makes
        /// layout place nothing.
        /// </summary>
        private readonly int row;

        public _MultiRowTickLabelLayoutPolicy(int row)
        {
            this.row = row;
        }

        /// <summary>
        /// Works out the unrotated extent of the row block. For example, five labels in two rows
        /// put labels 0, 2 and 4 in row 0 and labels 1 and 3 in row 1. Row sizes of 30x10 and 50x12
        /// combine to 50x22.
        /// </summary>
        public override ISize _calculateMaxLabelSize(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize)
        {
            if (this._hasMultipleDataFields(axis))
            {
                return base._calculateMaxLabelSize(axis, labels, axisLabelLayoutPolicy, render, suggestedSize);
            }

            if (this.row == 0)
            {
                return new Size(0, 0);
            }

            // Each row index gets its own list before distribution, so every row exists even when
            // there are fewer labels than rows and some rows stay empty.
            var maps = new _Map<int, List<IAxisTickLabelView>>();
            for (var i = 0; i < this.row; i++)
            {
                var list = new List<IAxisTickLabelView>();
                maps._set(i, list);
            }

            for (var i = 0; i < labels.Count; i++)
            {
                maps._get(i % this.row).push(labels[i]);
            }

            var all = new Size(0, 0);
            for (var i = 0; i < this.row; i++)
            {
                var res = base._calculateMaxLabelSize(axis, maps._get(i), axisLabelLayoutPolicy, render, suggestedSize);
                if (res.width > all.width)
                {
                    all.width = res.width;
                }
                all.height += res.height;
            }

            return all;
        }

        /// <summary>
        /// Works like the max-size calculation, but turns each row's size into the bounding box of
        /// that size rotated by the axis angle before combining the rows.
        /// </summary>
        public override ISize _measure(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize)
        {
            if (this._hasMultipleDataFields(axis))
            {
                return base._measure(axis, labels, axisLabelLayoutPolicy, render, suggestedSize);
            }

            if (this.row == 0)
            {
                return new Size(0, 0);
            }

            // The axis text style is applied before the label style, so the label style's settings
            // are the last ones set while the labels are measured. restoreTransform at the end
            // undoes both.
            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.textStyle);
            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.labelStyle);

            var maps = new _Map<int, List<IAxisTickLabelView>>();
            for (var i = 0; i < this.row; i++)
            {
                var list = new List<IAxisTickLabelView>();
                maps._set(i, list);
            }

            for (var i = 0; i < labels.Count; i++)
            {
                maps._get(i % this.row).push(labels[i]);
            }

            var all = new Size(0, 0);
            for (var i = 0; i < this.row; i++)
            {
                var res = base._calculateMaxLabelSize(axis, maps._get(i), axisLabelLayoutPolicy, render, suggestedSize);
                // A missing axis angle counts as unrotated.
                var angle = axis._getCorrectAngle() ?? 0;
                var width = res.width;
                var height = res.height;
                if (angle != 0)
                {
                    // This is the bounding box of the rotated rectangle. At 90 degrees a 40x10 row
                    // becomes 10 wide and 40 tall. At 30 degrees it becomes about 39.6 wide and
                    // 28.7 tall.
                    var radian = angle * Math.PI / 180;
                    height = res.width * Math.abs(Math.sin(radian)) + res.height * Math.abs(Math.cos(radian));
                    width = res.width * Math.abs(Math.cos(radian)) + res.height * Math.abs(Math.sin(radian));
                }
                all.width = Math.Max(all.width, width);
                all.height += height;
            }

            render.restoreTransform();

            return all;
        }

        /// <summary>
        /// Places the labels one row at a time. After each row, the target rectangle is trimmed by
        /// that row's extent, so the next row sits beyond it.
        /// </summary>
        public override void _layout(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, IRectangle rectangle, IRenderContext context)
        {
            if (this._hasMultipleDataFields(axis))
            {
                base._layout(axis, labels, axisLabelLayoutPolicy, render, rectangle, context);
                return;
            }

            if (this.row == 0)
            {
                return;
            }

            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.textStyle);
            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.labelStyle);

            var maps = new _Map<int, List<IAxisTickLabelView>>();
            for (var i = 0; i < this.row; i++)
            {
                var list = new List<IAxisTickLabelView>();
                maps._set(i, list);
            }

            for (var i = 0; i < labels.Count; i++)
            {
                maps._get(i % this.row).push(labels[i]);
            }

            double angle;
            var correctAngle = axis._getCorrectAngle();
            if (correctAngle != null)
            {
                angle = correctAngle.Value;
            }
            else
            {
                angle = 0;
            }

            var radian = _Util.degree2Rad(angle);
            var padding = this._getPadding(axis);

            var isNear = this._isNear(axis);
            var targetRect = rectangle.clone();

            // First pass: measure every label in the row so the row's largest width and height are
            // known. When labels are hidden by AxisPosition.None, nothing is measured and both
            // maxima stay 0.
            for (var i = 0; i < this.row; i++)
            {
                var labelsInLayout = maps._get(i);
                var maxHeight = 0.0;
                var maxWidth = 0.0;
                foreach (var label in labelsInLayout)
                {
                    if (axis._labels() != AxisPosition.None)
                    {
                        label._setAutoOverflow(axis._autoOverflow);
                        // The overflow size is computed from the rectangle that remains after
                        // earlier rows, and from this row's label count rather than the whole
                        // axis.
                        var suggestedSizeForLabel1 = this._labelsOverflowSize(axis, axisLabelLayoutPolicy, render, targetRect.size, label, labelsInLayout.Count, angle);
                        label._measure(render, suggestedSizeForLabel1);

                        var measureResult = label._textView()._getMeasureInfo().Size;
                        maxHeight = Math.Max(measureResult.height, maxHeight);
                        maxWidth = Math.Max(measureResult.width, maxWidth);
                    }
                }

                // This is the row's height after rotation. At angle 0 it equals maxHeight, and at
                // 90 degrees it equals maxWidth.
                var toReduce = maxWidth * Math.sin(Math.abs(radian)) + maxHeight * Math.cos(Math.abs(radian));

                foreach (var label in labelsInLayout)
                {
                    ISize suggestedSizeForLabel;
                    // With labels hidden, a label still goes through placement, but with a zero
                    // size.
                    if (axis._labels() == AxisPosition.None)
                    {
                        suggestedSizeForLabel = new Size(0, 0);
                    }
                    else
                    {
                        suggestedSizeForLabel = label._textView()._getMeasureInfo().Size;
                    }

                    var value = axis._scaleModel._value(label.tick);
                    // A tick without a usable scale value is hidden and not placed. It was still
                    // measured in the first pass, so it can still widen the row extent.
                    if (value == null || Functions.isNaN(value))
                    {
                        label._visible = false;
                        continue;
                    }

                    var p = new Point(value.Value, 0);
                    // Near labels hang from the top edge plus padding. Far labels stand on the
                    // bottom edge minus padding.
                    if (isNear)
                    {
                        p.y = targetRect.top + padding.top;
                        label._setRotatedRectangle(_RectangleShape._fromTopConnectingPoint(p, suggestedSizeForLabel, radian));
                        label._setTextLocation(p);
                        label._setTextAngle(angle);
                        label._layout(render, _fromTopConnectingPoint(p, suggestedSizeForLabel, angle), context);
                    }
                    else
                    {
                        p.y = targetRect.bottom - padding.bottom;
                        label._setRotatedRectangle(_RectangleShape._fromBottomConnectingPoint(p, suggestedSizeForLabel, radian));
                        label._setTextLocation(p);
                        label._setTextAngle(angle);
                        label._layout(render, _fromBottomConnectingPoint(p, suggestedSizeForLabel, angle), context);
                    }
                }

                // For near rows the top moves down past the row just placed. In both cases the
                // height shrinks by the same amount.
                if (isNear)
                {
                    targetRect.top += toReduce;
                }
                targetRect.height -= toReduce;
            }

            render.restoreTransform();
        }

        /// <summary>
        /// Returns true as soon as any dimension that exposes data field definitions has more than
        /// one of them. Returns false when there are no dimensions or none qualify.
        /// </summary>
        private bool _hasMultipleDataFields(IAxisView axis)
        {
            foreach(var item in axis._getDimensions())
            {
                if(item is IMultiDataFieldsDimension)
                {
                    if(((IMultiDataFieldsDimension)item)._getDataFieldDefinitions().Length > 1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
