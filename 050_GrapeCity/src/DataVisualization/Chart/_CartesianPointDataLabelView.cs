/*
 * Chooses a default stroke colour for Cartesian point data labels and places an outside-end label
 * on one side of its point. The side depends on the point's sign, on whether the point is
 * reversed, and on whether the plot swaps its axes. Centre text gets no position. Placements other
 * than OutEnd use the base class's logic.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _CartesianPointDataLabelView<TPointView> : _XyPointDataLabelView<TPointView> where TPointView : ICartesianPointView
    {
        public _CartesianPointDataLabelView(TPointView pointView, IDataLabelContent content, IPlotConfigTextOption option) : base(pointView, content, option)
        {
            
        }

        protected override IColor _defaultStrokeColor()
        {
            // The owner's legend colour wins when it is set; otherwise the label takes the colour
            // of the point's Cartesian series.
            return _ownerView._legendColor ?? _pointView._getCartesianSeriesView().color;
        }

        protected override Position _calculatePosition(TextPosition textPosition, Placement textPlacement)
        {
            // Centred text is checked first, so it gets Position.None even when the placement is
            // OutEnd.
            if (textPosition == TextPosition.Center)
            {
                return Position.None;
            }
            if (textPlacement != Placement.OutEnd)
            {
                return base._calculatePosition(textPosition, textPlacement);
            }
            // Only OutEnd reaches this point; the label goes beyond the end of the point's value
            // in the direction the value grows.
            ICartesianPlotView planeView = _pointView._getPlotView() as ICartesianPlotView;
            bool isPositive = _pointView._isPositive();
            bool reversed = _pointView._reversed();
            if (planeView._swapAxes())
            {
                // With swapped axes values run horizontally. For example, a positive, non-reversed
                // point goes Right, and a reversed one goes Left.
                return isPositive ? (reversed ? Position.Left : Position.Right) : (reversed ? Position.Right : Position.Left);
            }
            else
            {
                // On normal axes a positive, non-reversed point goes Top and a negative one
                // Bottom; reversal flips both.
                return isPositive ? (reversed ? Position.Bottom : Position.Top) : (reversed ? Position.Top : Position.Bottom);
            }
        }
    }
}
