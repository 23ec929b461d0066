/*
 * Draws Excel-style waterfall connecting lines between neighbouring bars and supplies an axis view
 * builder for a swing line plot. The overlay view creates one item view for each overlay group it
 * is given and appends that view to its item list. Each item view's _drawLine takes its endpoints
 * from edges of the previous and next bars' rectangles. It picks the edges from axis reversal,
 * swapped axes and the _isNegative result. The line stays level unless the next point's
 * waterfallType is "Total". The axis builder handles only Cartesian coordinate systems and returns
 * null for anything else.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Define Waterfall connecting line overlay item.
    /// </summary>
    public class _ExcelWaterfallConnectingLineOverlayItemView : _WaterfallConnectLineOverlayItemView
    {
        public _ExcelWaterfallConnectingLineOverlayItemView(IWaterfallConnectLineOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView)
        {

        }

        /// <summary>
        /// Gives the value-axis y where a connector meets a bar: the bottom edge when the _xor of
        /// reverseY and the bar's _isNegative result is false, otherwise the top edge.
        /// </summary>
        private double _prePointY(IBarXyCartesianPointView prePoint, bool reverseY)
        {
            if (this._xor(reverseY, this._isNegative(prePoint)) == false)
            {
                return prePoint._rectangle().bottom;
            }
            else
            {
                return prePoint._rectangle().top;
            }
        }

        /// <summary>
        /// Horizontal counterpart of _prePointY, used when axes are swapped; despite its name it is
        /// applied to the previous point as well as the next.
        /// </summary>
        private double _nextPointX(IBarXyCartesianPointView nextPoint, bool reverseX)
        {
            if (this._xor(reverseX, this._isNegative(nextPoint)) == false)
            {
                return nextPoint._rectangle().left;
            }
            else
            {
                return nextPoint._rectangle().right;
            }
        }

        protected override void _drawLine(IRender render, IPointView view, IPointView nextView)
        {
            double x1, y1, x2, y2;
            // Starting at NaN means any coordinate that is never set, or that a rectangle edge
            // yields as NaN, stops the line at the check before drawing.
            x1 = y1 = x2 = y2 = Double.NaN;
            var gropView = this._overlayGroupView._getCartesianGroupView();
            var reverseX = gropView._horizontalAxisView()._scaleModel._getReversed();
            var reverseY = gropView._verticalAxisView()._scaleModel._getReversed();

            var prePoint = view as IBarXyCartesianPointView;
            var nextPoint = nextView as IBarXyCartesianPointView;
            var nextWaterfallPoint = nextView as IWaterfallPointModel;

            // The next view must be both a bar point view and a waterfall point model; if either
            // cast fails, no line is drawn.
            if (prePoint == null || nextPoint == null || nextWaterfallPoint == null)
            {
                return;
            }

            // With swapped axes the bars run horizontally, so the value coordinate is x and the
            // category gap is spanned along y.
            if (this._swapAxes())
            {
                x1 = this._nextPointX(prePoint, reverseX);
                // For a non-Total next point x2 equals x1, giving a line perpendicular to the
                // bars; only a Total point sends the line to its own value edge.
                if (nextWaterfallPoint.waterfallType == "Total")
                {
                    x2 = this._nextPointX(nextPoint, reverseX);
                }
                else
                {
                    x2 = x1;
                }

                // y runs from the previous bar's bottom to the next bar's top, and the edges swap
                // when the vertical axis is reversed, so the line always crosses the gap between
                // the two bars.
                if (reverseY)
                {
                    y1 = prePoint._rectangle().top;
                }
                else
                {
                    y1 = prePoint._rectangle().bottom;
                }

                if (reverseY)
                {
                    y2 = nextPoint._rectangle().bottom;
                }
                else
                {
                    y2 = nextPoint._rectangle().top;
                }
            }
            else
            {
                // Unswapped case: y carries the value and x spans the category gap, from the
                // previous bar's right edge to the next bar's left edge, mirrored when the
                // horizontal axis is reversed.
                y1 = this._prePointY(prePoint, reverseY);
                if (nextWaterfallPoint.waterfallType == "Total")
                {
                    y2 = this._prePointY(nextPoint, reverseY);
                }
                else
                {
                    y2 = y1;
                }

                if (reverseX)
                {
                    x1 = prePoint._rectangle().left;
                }
                else
                {
                    x1 = prePoint._rectangle().right;
                }

                if (reverseX)
                {
                    x2 = nextPoint._rectangle().right;
                }
                else
                {
                    x2 = nextPoint._rectangle().left;
                }
            }

            // Skips drawing when any endpoint is NaN.
            if (TypeScript.ArrayExtension.some(new List<double> { x1, y1, x2, y2 }, (a) => TypeScript.Functions.isNaN(a)))
            {
                return;
            }

            render.drawLine(x1, y1, x2, y2, null, null);
        }
    }

    /// <summary>
    /// Define Waterfall connecting line overlay.
    /// </summary>
    public class _ExcelWaterfallConnectingLineOverlayView : _WaterfallConnectLineOverlayView
    {
        public _ExcelWaterfallConnectingLineOverlayView(IBarCartesianPlotView plotView, IWaterfallConnectLineDefinition definition) : base(plotView, definition)
        {

        }

        /// <summary>
        /// Runs once for each overlay group, so every group gets its own Excel item view in
        /// _itemViews().
        /// </summary>
        protected override void _createOverlayItemView(ICartesianOverlayGroupView overlayGroupView)
        {
            var view = new _ExcelWaterfallConnectingLineOverlayItemView(this, overlayGroupView);
            TypeScript.ArrayExtension.push<ICartesianOverlayItemView>(this._itemViews(), view);
        }
    }

    /// <summary>
    /// Define an axis view builder for swing line plot type.
    /// </summary>
    public class _SwingLineAxisViewBuilder : IAxisViewBuilder, IQueryInterface
    {
        /// <summary>
        /// Vertical definitions get the swing-specific axis view and horizontal ones a standard
        /// horizontal line axis; non-Cartesian systems and any other orientation yield null.
        /// </summary>
        public IAxisView buildAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
        {
            if (!(coordinateSystemView is ICartesianCoordinateSystemView))
            {
                return null;
            }

            var csView = coordinateSystemView as ICartesianCoordinateSystemView;
            if (axisDefinition._orientation == Orientation.Vertical)
            {
                return new _SwingVerticalLineAxisView(csView, axisDefinition);
            }

            if (axisDefinition._orientation == Orientation.Horizontal)
            {
                return new _HorizontalLineAxisView<ICoordinateSystemView>(csView, axisDefinition);
            }

            return null;
        }

        /// <summary>
        /// Only the name "IAxisViewBuilder" resolves to this instance; any other name, including
        /// "IQueryInterface", returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IAxisViewBuilder":
                    return this;
            }

            return null;
        }
    }
}
