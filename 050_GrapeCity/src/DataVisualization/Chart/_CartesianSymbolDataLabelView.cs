/*
 * Places and draws data labels for symbol points in a Cartesian plot. It gives the label a
 * fallback stroke colour and maps a text position and placement to a side of the point. The
 * inherited Inside layout in _XySymbolPointDataLabelView uses that side to place the text box and
 * the connector ends. Drawing first re-runs that layout.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianSymbolDataLabelView : _XySymbolPointDataLabelView<ISymbolCartesianPointView>
    {
        public _CartesianSymbolDataLabelView(ISymbolCartesianPointView pointView, IDataLabelContent content, IPlotConfigTextOption option) : base(pointView, content, option)
        {
        }

        /// <summary>
        /// The series colour is used only when the owner view has no legend colour.
        /// </summary>
        protected override IColor _defaultStrokeColor()
        {
            IColor result = _ownerView._legendColor;
            if (result == null)
            {
                result = _pointView._getCartesianSeriesView().color;
            }
            return result;
        }

        protected override Position _calculatePosition(TextPosition textPosition, Placement textPlacement)
        {
            // Center text maps to Position.None whatever the placement. For Inside placement, None
            // falls into the default case of _layoutContent, which centres the label on the point.
            if (textPosition == TextPosition.Center)
            {
                return Position.None;
            }
            switch (textPlacement)
            {
                case Placement.Inside:
                    var plotView = _pointView._getPlotView() as ICartesianPlotView;
                    var isPositive = _pointView._isPositive();
                    var reversed = _pointView._reversed();
                    // When the value is positive and _reversed() is false, the side is Right with
                    // swapped axes and Top otherwise. A negative value or _reversed() flips the
                    // side, and the two together cancel out.
                    if (plotView._swapAxes())
                    {
                        if (isPositive)
                        {
                            return reversed ? Position.Left : Position.Right;
                        }
                        else
                        {
                            return reversed ? Position.Right : Position.Left;
                        }
                    }
                    else
                    {
                        if (isPositive)
                        {
                            return reversed ? Position.Bottom : Position.Top;
                        }
                        else
                        {
                            return reversed ? Position.Top : Position.Bottom;
                        }
                    }
                default:
                    return base._calculatePosition(textPosition, textPlacement);
            }
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Layout is redone with a null rectangle and a fresh _RenderContext, not the caller's
            // context, before anything is drawn.
            _layout(render, null, new _RenderContext());
            // Drawing is skipped only when the caller's context has a clip rectangle and
            // _isVisible is false.
            if (context._dataLabelClipRectangle == null || _isVisible())
            {
                base._drawView(render, context);
            }
        }
    }
}
