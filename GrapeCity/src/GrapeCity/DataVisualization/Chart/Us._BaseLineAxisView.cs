/*
 * Maps an axis's near or far placement and its orientation to a screen side for the axis and its
 * labels, hides axis labels whose rotated rectangles collide, and works out how much room a label
 * gets before its overflow rule applies. getLabelPosition falls back to getViewPosition when no
 * label placement is set. _overlapAxis first hides colliding neighbours within this axis; then, if
 * the render context asks for overlap checks, it tests the remaining labels through _checkOverlap
 * and adds the survivors to context._axisLabels. Label layout itself is handed to the tick label
 * layout policy together with _axisLabelLayoutPolicy.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>,  ILineAxisView
        where TCoordinateSystemView : ICoordinateSystemView
    {
        /// <summary>
        /// Horizontal axes give Bottom for Near and Top otherwise; vertical axes give Left for Near
        /// and Right otherwise; any other orientation gives None.
        /// </summary>
        public Position getViewPosition()
        {
            // None is tested before orientation, so a hidden axis reports None whatever its
            // orientation.
            if (_position() == AxisPosition.None)
                return Position.None;
            switch (_orientation())
            {
                case Orientation.Horizontal:
                    if (_position() == AxisPosition.Near)
                        return Position.Bottom;
                    return Position.Top;
                case Orientation.Vertical:
                    if (_position() == AxisPosition.Near)
                        return Position.Left;
                    return Position.Right;
            }
            return Position.None;
        }

        public virtual Position getLabelPosition()
        {
            if (_labels() == AxisPosition.None)
                return Position.None;
            if (_labels() != null)
            {
                switch (_orientation())
                {
                    case Orientation.Horizontal:
                        if (_labels() == AxisPosition.Near)
                            return Position.Bottom;
                        return Position.Top;
                    case Orientation.Vertical:
                        if (_labels() == AxisPosition.Near)
                            return Position.Left;
                        return Position.Right;
                    default:
                        return Position.None;
                }
            }
            return getViewPosition();
        }

        protected void _overlapAxis(IRenderContext context)
        {
            var axisLabelViews = _labelViews();
            // Each visible label hides the later labels for as long as they keep intersecting it.
            // If label 0 meets labels 1 and 2 but not 3, then 1 and 2 are hidden and the scan
            // stops at 3, even if label 4 would meet label 0.
            for (var i = 0; i < axisLabelViews.Count; ++i)
            {
                var axisLabel1 = axisLabelViews.get(i);
                if (axisLabel1 == null || !axisLabel1._isVisible())
                    continue;
                if (axisLabel1._getRotatedRectangle() == null)
                    continue;
                for (var j = i + 1; j < axisLabelViews.Count; ++j)
                {
                    var axisLabel2 = axisLabelViews.get(j);
                    // This is break, not continue: a null label or one without a rectangle ends
                    // the scan for the current axisLabel1.
                    if (axisLabel2 == null || axisLabel2._getRotatedRectangle() == null)
                        break;
                    if (!_ShapeUtil._whetherIntersect(axisLabel1._getRotatedRectangle(), axisLabel2._getRotatedRectangle()))
                        break;
                    axisLabel2._visible = false;
                }
            }
            if (!context._checkOverlap)
                return;
            // Survivors are gathered in a fresh list and only appended to context._axisLabels
            // after the loop ends; afterwards the temporary list is replaced with an empty one.
            context._tmpAxisLabels = new List<_RectangleShape>();
            for (var i = 0; i < axisLabelViews.Count; ++i)
            {
                var axisLabel1 = axisLabelViews.get(i);
                if (axisLabel1 == null || !axisLabel1._isVisible())
                    continue;
                if (axisLabel1._getRotatedRectangle() == null)
                    continue;
                if (!_checkOverlap(context, axisLabel1._getRotatedRectangle(), _overlappingLabels()))
                {
                    context._tmpAxisLabels.push(axisLabel1._getRotatedRectangle());
                    continue;
                }
                axisLabel1._visible = false;
            }
            foreach (var axisLabel in context._tmpAxisLabels)
                context._axisLabels.push(axisLabel);
            context._tmpAxisLabels = new List<_RectangleShape>();
        }
        /// <summary>
        /// Unlike _overlapAxis, this compares every pair of visible labels, skips nulls instead of
        /// stopping, hides nothing, and returns true at the first intersecting pair.
        /// </summary>
        public bool _isLabelViewsOverlapped()
        {
            var axisLabelViews = _labelViews().filter(_ =>_._visible).ToList();
            for (var i = 0; i < axisLabelViews.Count; ++i)
            {
                var axisLabel1 = axisLabelViews.get(i);
                if (axisLabel1 == null)
                    continue;
                if (!axisLabel1._isVisible())
                    continue;
                if (axisLabel1._getRotatedRectangle() == null)
                    continue;
                for (var j = i + 1; j < axisLabelViews.Count; ++j)
                {
                    var axisLabel2 = axisLabelViews.get(j);
                    if (axisLabel2 == null)
                        continue;
                    if (axisLabel2._getRotatedRectangle() == null)
                        continue;
                    if (_ShapeUtil._whetherIntersect(axisLabel1._getRotatedRectangle(), axisLabel2._getRotatedRectangle()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public double _getLayoutCount()
        {
            return _axisLabelLayoutPolicy._layoutCount();
        }

        public double _autoChangeAngle()
        {
            return _axisLabelLayoutPolicy._autoChangeAngle(_autoAngle);
        }

        public TextOverflow? _autoChangeOverflow()
        {
            return _axisLabelLayoutPolicy._autoOverflow(_getCorrectAngle());
        }

        /// <summary>
        /// Returns null when the label's overflow mode is Overflow, or when it is Wrap and the
        /// label cannot wrap into the fitted size.
        /// </summary>
        protected ISize _labelsOverflowSize(IRender render, ISize baseSize, IAxisLabelView labelView, double labelViewsCount, double labelAngle)
        {
            bool shouldChangeHeight = _orientation() == Orientation.Horizontal;
            var heightCut = 0d;
            var padding = _labelStyle().padding;
            ISize tmp = null,textMeasureSize = null,size;
            // The padding cut runs across the axis: left plus right for vertical axes, top plus
            // bottom for horizontal ones, or twice the default padding when no padding is set.
            if (_orientation() == Orientation.Vertical)
                heightCut = (padding != null) ? padding.left.value + padding.right.value : _definition._getDefaultLabelPadding() * 2;
            else if (_orientation() == Orientation.Horizontal)
                heightCut = (padding != null) ? padding.top.value + padding.bottom.value : _definition._getDefaultLabelPadding() * 2;
            if (labelView._textOverflow() == TextOverflow.Overflow)
                return tmp;
            textMeasureSize = labelView._measure(render, null).Size;
            // Vertical axes swap width and height, so that size.height always holds the extent
            // across the axis. For example, a vertical base of 80 by 200 with padding 5 and 5
            // becomes 200 wide and 70 high.
            size = shouldChangeHeight ? baseSize.clone() : new Size(baseSize.height, baseSize.width);
            size.height -= heightCut;
            tmp = FitLabelRectangle(size, textMeasureSize, labelViewsCount, labelAngle);
            if (labelView._textOverflow() != TextOverflow.Wrap)
                return tmp;
            if (!labelView._canLabelWrap(_axisLabelLayoutPolicy, render, tmp))
            {
                tmp = null;
            }
            return tmp;
        }

        protected virtual void _layoutLabelViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var majorTickLabelViews = _majorTickLabelViews();
            // The policy receives this view, the major tick labels, the label layout policy and
            // the render context.
            this.tickLabelLayoutPolicy._layout(this, majorTickLabelViews, _axisLabelLayoutPolicy, render, rectangle, context);
        }
        /// <summary>
        /// True only when the axis is Near and labels are not explicitly Far; a null or None label
        /// setting still counts as near.
        /// </summary>
        protected bool _isNear()
        {
            return _position() == AxisPosition.Near && _labels() != AxisPosition.Far;
        }
    }
}
