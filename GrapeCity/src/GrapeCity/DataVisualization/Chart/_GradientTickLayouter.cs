/*
 * Lays out the ticks and labels of a gradient legend bar, either horizontally or vertically, and
 * sizes the area they need. Layout must run first: it sets each tick's actualDistance along the
 * bar and sets Size. _translateTo then places the block, and _layoutTicks uses the bar and tick
 * rectangles derived from Size and that origin to fill in each tick's line end points and label
 * positions. The first and last ticks' _sumSide halves are added as margins before and after the
 * bar.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using TsMath = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _GradientTickLayouter
    {
        public ISize Size {
            get;
            set;
        }
        public const double TICK_LEN = 5;
        public static readonly double BAR_TICK_SPACE = 10;
        private List<GradientLegendMetrics> _spaces = new List<GradientLegendMetrics>();

        /// <summary>
        /// Layout reads the first tick's value as the data minimum and the last tick's value as the
        /// maximum, so the list is expected in ascending value order.
        /// </summary>
        private readonly List<_GradientLegendTick> _sortedTicks;
        private readonly bool _isHorizontal;
        private readonly double _barThickness;
        private double _left = 0;
        private double _top = 0;


        public _GradientTickLayouter(List<_GradientLegendTick> ticks, double thickness, bool isHorizontal)
        {
            _sortedTicks = ticks;
            _barThickness = thickness;
            _isHorizontal = isHorizontal;
        }

        public void Layout(IRender render)
        {
            // With no ticks, the block is a square one bar thick, and no distances are computed.
            if (_sortedTicks.Count == 0)
            {
                Size = new Size(_barThickness, _barThickness);
                return;
            }

            // A single tick yields no pairs, so min stays 0 and totalDistance becomes 0.
            _spaces = _tickSpaces(_sortedTicks);
            var min = _spaces.Count > 0 ? _spaces[0].RangeToExtentRatio() : 0;
            int minIndex = 0;
            int spaceIndex = 1;

            // Finds the adjacent pair with the smallest RangeToExtentRatio. That pair sets the
            // scale for the whole bar, so the tightest pair gets exactly its AverageExtent and the
            // other pairs get at least as much.
            while (spaceIndex < _spaces.Count)
            {
                var space = _spaces[spaceIndex];
                if (min > space.RangeToExtentRatio())
                {
                    min = space.RangeToExtentRatio();
                    minIndex = spaceIndex;
                }
                spaceIndex++;
            }

            var dataMin = _sortedTicks[0].value;
            var dataRange = _sortedTicks[_sortedTicks.Count - 1].value - dataMin;
            // Scales the full data range by that pair's extent per unit of value. For example, a
            // range of 100 with AverageExtent 40 and ValueRange 50 gives a bar length of 80.
            var totalDistance = _spaces.Count > 0 ? dataRange * _spaces[minIndex].AverageExtent() / _spaces[minIndex].ValueRange() : 0;
            var totalRange = 0d;

            foreach (var item in _sortedTicks)
            {
                // Places each tick linearly along the bar. In that example, value 50 lands at 40.
                // If all values are equal, dataRange is 0 and every tick is placed at 0 instead of
                // dividing by zero.
                item.actualDistance = dataRange != 0 ? totalDistance * (item.value - dataMin) / dataRange : 0;
                totalRange = TsMath.Max(item._maxSide(), totalRange);
            }

            // Adds a fixed 10 across the bar, beyond the largest _maxSide of any tick.
            totalRange += 10;
            // The bar length alone is not the full extent; half of the end ticks' _sumSide is
            // added on each side.
            totalDistance += _startSpaceSum() + _endSpaceSum();

            if(_isHorizontal)
            {
                Size = new Size(totalDistance, totalRange + _barThickness);
            }
            else
            {
                Size = new Size(totalRange + _barThickness, totalDistance);
            }

        }




        public void _translateTo(double left, double top)
        {
            _left = left;
            _top = top;
        }

        public IRectangle _getTickRect()
        {
            var left = this._left;
            var top = this._top;

            if (_isHorizontal)
            {
                // The tick area is everything in Size except the bar's thickness, lying below a
                // horizontal bar or to the right of a vertical one.
                return new Rect(left, top + _barThickness, Size.width, Size.height - _barThickness);
            }
            else
            {
                return new Rect(left + _barThickness, top, Size.width - _barThickness, Size.height);
            }
        }
        public IRectangle _getBarRect()
        {
            var left = this._left;
            var top = this._top;
            if (_isHorizontal == true)
            {
                // The bar is inset by the end-tick margins so that actualDistance 0 falls on the
                // first tick's position.
                left = left + _startSpaceSum();
                var width = Size.width - _startSpaceSum() - _endSpaceSum();
                return new Rect(left, top, width, _barThickness);
            }
            else
            {
                top = top + _startSpaceSum();
                var height = Size.height - _startSpaceSum() - _endSpaceSum();
                return new Rect(left, top, _barThickness, height);
            }
        }

        public void _layoutTicks()
        {
            var barBounds = _getBarRect();
            var tickBounds = _getTickRect();

            if (this._isHorizontal)
            {
                foreach (var tick in _sortedTicks)
                {
                    var centerX = barBounds.left + tick.actualDistance;
                    // The label is centred one TICK_LEN below the bar, with half its height added
                    // to reach its centre.
                    var centerY = barBounds.bottom + TICK_LEN + tick.size.height / 2;
                    tick.end = new Point(centerX, barBounds.bottom);
                    tick.start = new Point(centerX, barBounds.bottom + TICK_LEN);
                    tick.labelCenter = new Point(centerX, centerY);
                    tick.labelLeftBottom = new Point(centerX - (tick.size.width / 2), centerY + tick.size.height / 2);
                }
            }
            else
            {
                foreach (var tick in _sortedTicks)
                {
                    var centerX = tickBounds.left + BAR_TICK_SPACE + tick.size.width / 2;
                    // Vertical distances are measured upward from the bar's bottom edge, so the
                    // smallest value sits lowest.
                    var centerY = barBounds.bottom - tick.actualDistance;
                    tick.end = new Point(tickBounds.left, centerY);
                    tick.start = new Point(tickBounds.left + TICK_LEN, centerY);
                    tick.labelCenter = new Point(centerX, centerY);
                    tick.labelLeftBottom = new Point(centerX - (tick.size.width / 2), centerY + tick.size.height / 2);
                }
            }
        }

        private double _startSpaceSum()
        {
            if (_sortedTicks.Count == 0)
            {
                return 0;
            }
            return _sortedTicks[0]._sumSide() / 2;
        }
        private double _endSpaceSum()
        {
            if (_sortedTicks.Count == 0)
            {
                return 0;
            }

            return _sortedTicks[_sortedTicks.Count - 1]._sumSide() / 2;
        }

        private List<GradientLegendMetrics> _tickSpaces(List<_GradientLegendTick> tes)
        {
            var res = new List<GradientLegendMetrics>();
            // Builds one metrics object per adjacent tick pair, giving Count − 1 entries. The
            // caller guarantees at least one tick.
            var e = tes[0];

            for (var i = 1; i < tes.Count; i++)
            {
                ArrayExtension.push(res, new GradientLegendMetrics(e, tes[i]));
                e = tes[i];
            }
            return res;
        }
    }
}
