/*
 * Lays out a legend list pinned to one edge of its container and shrinks a copy of that container
 * down to the legend's band. The base class supplies the measured item sizes, the scroll flag and
 * the group size limits. This subclass picks the orientation from the position and turns the sizes
 * into a rectangle that it hands to _updateRectangle.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _FixedLegendListView : _BaseLegendListView
    {
        public _FixedLegendListView(ILegendLayerView legendLayerView, List<ILegendView> legendViews, LegendPosition position) : base(legendLayerView, legendViews)
        {
            _position = position;
        }

        public LegendPosition _position { get; set; }

        /// <summary>
        /// Left and Right give a vertical stack, and every other position gives a horizontal one;
        /// _layoutRectangle uses this to choose its main and cross axes.
        /// </summary>
        protected override bool _isVertical()
        {
            switch (_position)
            {
                case LegendPosition.Left:
                case LegendPosition.Right:
                    {
                        return true;
                    }
                default: break;
            }
            return false;
        }

        protected override void _layoutRectangle(List<ISize> originalSizes, List<ISize> sizes, List<ILegendView> views, IRectangle containerRect, double allSpace)
        {
            // The main-axis length starts from the caller's allSpace and adds each item's size
            // without its margins; margins count only on the cross axis.
            double accumulatedSpace = allSpace;
            double availableSpace = 0;
            var count = views.Count;
            for (var i = 0; i < count; i++)
            {
                var item = views.get(i);
                var size = sizes.get(i);
                var margin = item._margin();
                if (_isVertical())
                {
                    accumulatedSpace += size.height;
                    // The cross-axis thickness is the widest item plus its margins: widths 50 and
                    // 60 with 5 on each side give 70.
                    availableSpace = Math.Max(size.width + margin.left + margin.right, availableSpace);
                }
                else
                {
                    accumulatedSpace += size.width;
                    availableSpace = Math.Max(size.height + margin.top + margin.bottom, availableSpace);
                }
            }
            ISize actualSize;
            if (_isVertical())
            {
                // When scrolling is on, a group max width caps the thickness and a fixed group
                // width replaces it; if both are set, the max wins.
                if (_scrollable())
                {
                    var _groupMaxWidthV = _groupMaxWidth();
                    var _groupWidthV = _groupWidth();
                    if (_groupMaxWidthV != null)
                    {
                        availableSpace = Math.Min((double)_groupMaxWidthV, availableSpace);
                    }
                    else if (_groupWidthV != null)
                    {
                        availableSpace = (double)_groupWidthV;
                    }
                }
                // The length is clamped to the container: items 20 and 30 high in a container 40
                // high give a 70x40 legend.
                actualSize = new Size(availableSpace, Math.Min(accumulatedSpace, containerRect.height));
            }
            else
            {
                if (_scrollable())
                {
                    var _groupMaxHeightV = _groupMaxHeight();
                    var _groupHeightV = _groupHeight();
                    if (_groupMaxHeightV != null)
                    {
                        availableSpace = Math.Min((double)_groupMaxHeightV, availableSpace);
                    }
                    else if (_groupHeightV != null)
                    {
                        availableSpace = (double)_groupHeightV;
                    }
                }
                actualSize = new Size(Math.Min(accumulatedSpace, containerRect.width), availableSpace);
            }
            // The band is cut from a copy of the container at its edge. Right and Bottom move the
            // origin to the far side, so a right edge of 500 and a width of 70 give left 430. Any
            // other position keeps the whole container.
            var rectContainer = containerRect.clone();
            switch (_position)
            {
                case LegendPosition.Left:
                    rectContainer.width = actualSize.width;
                    break;
                case LegendPosition.Right:
                    rectContainer.left = containerRect.right - actualSize.width;
                    rectContainer.width = actualSize.width;
                    break;
                case LegendPosition.Top:
                    rectContainer.height = actualSize.height;
                    break;
                case LegendPosition.Bottom:
                    rectContainer.height = actualSize.height;
                    rectContainer.top = containerRect.bottom - actualSize.height;
                    break;
                default: break;
            }
            _updateRectangle(rectContainer);
        }
    }
}
