/*
 * Works out which side of the plot an axis and its labels sit on, hides axis labels that collide,
 * and works out label sizes for text overflow handling. getViewPosition and getLabelPosition turn
 * the AxisPosition settings plus the orientation into Top, Bottom, Left or Right, and labels fall
 * back to the axis side when their own setting is null. _overlapAxis first thins out labels that
 * intersect an earlier visible label. Then, when the render context enables overlap checking, it
 * runs _checkOverlap on the remaining labels and appends their rectangles to the context's
 * _axisLabels list. The remaining methods pass the layout policy's answers through, or prepare a
 * measured size for it.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary> @internal
    /// _BaseLineAxisView is base of _AxisView and _PolarAxisView.
    /// </summary>
    /// <typeparam name="TCoordinateSystemView"></typeparam>
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>,ILineAxisView where TCoordinateSystemView : ICoordinateSystemView
    {
        /// <summary> @internal
        /// </summary>
        /// <returns> @internal
        /// </returns>
        public Position getViewPosition()
        {
            // A None position yields no placement whatever the orientation.
            if(_position() == AxisPosition.None)
            {
                return Position.None;
            }

            // On a horizontal axis Near maps to Bottom and any other value maps to Top, so
            // Horizontal plus Near gives Bottom.
            if(_orientation() == Orientation.Horizontal)
            {
                if(_position() == AxisPosition.Near)
                {
                    return Position.Bottom;
                }
                else
                {
                    return Position.Top;
                }
            }
            else if(_orientation() == Orientation.Vertical)
            {
                if(_position() == AxisPosition.Near)
                {
                    return Position.Left;
                }
                else
                {
                    return Position.Right;
                }
            }
            // Reached only when the orientation is neither horizontal nor vertical.
            return Position.None;
        }

        /// <summary> @internal
        /// </summary>
        /// <returns> @internal
        /// </returns>
        public virtual Position getLabelPosition()
        {
            var labels = _labels();
            // An explicit None on the labels hides them even when the axis line itself is placed.
            if(labels == AxisPosition.None)
            {
                return Position.None;
            }
            // A null labels setting means the labels share the axis line's side.
            if(!labels.HasValue)
            {
                return this.getViewPosition();
            }
            // Uses the same mapping as getViewPosition but is driven by the labels value, so
            // labels can sit opposite the line. A horizontal axis at Near (Bottom) with labels set
            // to Far gives Top.
            if(_orientation() == Orientation.Horizontal)
            {
                if(labels == AxisPosition.Near)
                {
                    return Position.Bottom;
                }
                else
                {
                    return Position.Top;
                }
            }
            else if(_orientation() == Orientation.Vertical)
            {
                if(labels == AxisPosition.Near)
                {
                    return Position.Left;
                }
                else
                {
                    return Position.Right;
                }
            }
            return Position.None;
        }

        /// <summary> @internal
        /// </summary>
        /// <param name="context"></param>
        protected void _overlapAxis(IRenderContext context)
        {
            var labels = _labelViews();
            // Each visible label hides the run of following labels that intersect it. Labels
            // already hidden are skipped as anchors. If label 0 overlaps label 1 and label 1
            // overlaps label 2, but label 0 does not overlap label 2, then 0 hides 1, the run
            // stops at 2, 1 is skipped, and 2 stays visible.
            for(var i = 0;i < labels.Count;i++)
            {
                IAxisLabelView label;
                var j = 0;
                var labelB = labels.get(i);
                if(labelB == null || !labelB._isVisible() || labelB._getRotatedRectangle() == null)
                {
                    continue;
                }

                label = labelB;
                for(j = i + 1;j < labels.Count;j++)
                {
                    var labelA = labels.get(j);
                    if(labelA == null || labelA._getRotatedRectangle() == null)
                    {
                        // A missing label or rectangle ends the run (break), rather than being
                        // stepped over.
                        break;
                    }

                    if(!_ShapeUtil._whetherIntersect(label._getRotatedRectangle(), labelA._getRotatedRectangle()))
                    {
                        break;
                    }

                    labelA._visible = false;
                }
            }

            if(context._checkOverlap)
            {
                // Surviving rectangles go into a fresh temporary list and are copied into
                // context._axisLabels only after the loop ends.
                context._tmpAxisLabels = new List<_RectangleShape>();
                for(var i = 0;i < labels.Count;i++)
                {
                    var labelB = labels.get(i);
                    if(labelB == null || !labelB._isVisible() || labelB._getRotatedRectangle() == null)
                    {
                        continue;
                    }

                    // Labels that _checkOverlap flags are hidden and are not recorded in the
                    // context.
                    if(_checkOverlap(context, labelB._getRotatedRectangle(), _overlappingLabels()))
                    {
                        labelB._visible = false;
                        continue;
                    }

                    context._tmpAxisLabels.push(labelB._getRotatedRectangle());
                }

                // Appending rather than replacing means _axisLabels grows with every call made on
                // the same context.
                var tmp_0 = context._tmpAxisLabels.GetEnumerator();
                try
                {
                    for(;tmp_0.MoveNext();)
                    {
                        var item = tmp_0.Current;
                        context._axisLabels.push(item);
                    }
                }
                finally
                {
                    tmp_0.Dispose();
                }

                // Leaves the temporary list empty once the call returns.
                context._tmpAxisLabels = new List<_RectangleShape>();
            }
        }

        /// <summary>
        /// @internal
        /// </summary>
        /// <returns></returns>
        public bool _isLabelViewsOverlapped()
        {
            // Only reports overlap and hides nothing. Every pair of visible labels is compared,
            // labels without a rectangle are stepped over with continue, and the method returns
            // true at the first intersection.
            var labels = _labelViews().filter(label => label._isVisible());
            for(var i = 0;i < labels.Count;i++)
            {
                var label = labels.get(i);
                if(label == null || !label._isVisible() || label._getRotatedRectangle() == null)
                {
                    continue;
                }

                for(var j = i + 1;j < labels.Count;j++)
                {
                    var labelA = labels.get(j);
                    if(labelA == null || labelA._getRotatedRectangle() == null)
                    {
                        continue;
                    }

                    if(_ShapeUtil._whetherIntersect(label._getRotatedRectangle(), labelA._getRotatedRectangle()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary> @internal
        /// </summary>
        /// <returns> @internal
        /// </returns>
        public double _getLayoutCount()
        {
            return this._axisLabelLayoutPolicy._layoutCount();
        }

        /// <summary> @internal
        /// </summary>
        /// <returns> @internal
        /// </returns>
        public double _autoChangeAngle()
        {
            return this._axisLabelLayoutPolicy._autoChangeAngle(this._autoAngle);
        }

        /// <summary> @internal
        /// </summary>
        /// <returns> @internal
        /// </returns>
        public TextOverflow? _autoChangeOverflow()
        {
            // The overflow mode is chosen by the policy from the corrected angle returned by
            // _getCorrectAngle.
            return this._axisLabelLayoutPolicy._autoOverflow(_getCorrectAngle());
        }

        /// <summary> @internal
        /// </summary>
        /// <param name="render"></param>
        /// <param name="baseSize"></param>
        /// <param name="labelView"></param>
        /// <param name="labelViewsCount"></param>
        /// <param name="labelAngle"></param>
        /// <returns></returns>
        protected ISize _labelsOverflowSize(IRender render, ISize baseSize, IAxisLabelView labelView, double labelViewsCount, double labelAngle)
        {
            ISize customSize, size, _ref;
            var isAngleHorizontal = _orientation() == Orientation.Horizontal;
            var space = 0.0;
            var padding = _labelStyle().padding;
            // space is the padding across the label's thickness, left plus right for a vertical
            // axis and top plus bottom for a horizontal one. With no padding it is twice the
            // default, so a default padding of 4 gives 8.
            if(_orientation() == Orientation.Vertical)
            {
                space = padding != null ? padding.left.value + padding.right.value : _definition._getDefaultLabelPadding() * 2;
            }
            else if(_orientation() == Orientation.Horizontal)
            {
                space = padding != null ? padding.top.value + padding.bottom.value : _definition._getDefaultLabelPadding() * 2;
            }

            // With no overflow handling there is no custom size. This check comes after space is
            // computed, so that work is discarded.
            if(labelView._textOverflow() == TextOverflow.None)
            {
                return null;
            }

            _ref = labelView._measure(render, null)._size;
            // For a vertical axis width and height are swapped, so height always holds the extent
            // that space is taken from. A vertical baseSize of 100×40 becomes 40×100, and its
            // height drops to 92 when space is 8.
            if(isAngleHorizontal)
            {
                size = baseSize.clone();
            }
            else
            {
                size = new Size(baseSize.height, baseSize.width);
            }

            size.height -= space;
            customSize = this._labelSizeOnWrap(size, _ref, labelViewsCount, labelAngle);

            // Overflow modes other than Wrap use the computed size as is. Wrap also needs the
            // label to confirm, through the layout policy, that it can wrap into that size, and
            // returns null otherwise.
            if(labelView._textOverflow() != TextOverflow.Wrap)
            {
                return customSize;
            }

            if(!labelView._canLabelWrap(_axisLabelLayoutPolicy, render, customSize))
            {
                return null;
            }

            return customSize;
        }

        /// <summary> @internal
        /// </summary>
        /// <param name="render"></param>
        /// <param name="rectangle"></param>
        /// <param name="context"></param>
        protected virtual void _layoutLabelViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var labelViews = _majorTickLabelViews();
            // Only the major-tick label views are handed to j._layout, together with this view,
            // the layout policy, the render, the rectangle and the context.
            this.j._layout(this, labelViews, this._axisLabelLayoutPolicy, render, rectangle, context);
        }

        /// <summary> @internal
        /// </summary>
        /// <returns></returns>
        protected bool _isNear()
        {
            // Only a labels value of Far overrides the axis position. With the axis at Far and
            // labels at Near the result is still false, and a None or null labels value leaves the
            // axis result unchanged.
            var isLabelPosNear = this._position() == AxisPosition.Near;
            var labels = _labels();
            if(labels == AxisPosition.Far)
            {
                isLabelPosNear = false;
            }

            return isLabelPosNear;
        }
    }
}
