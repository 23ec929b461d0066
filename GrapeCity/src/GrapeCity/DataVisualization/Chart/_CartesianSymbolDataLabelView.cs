/*
 * Places data labels for symbol points in a Cartesian plot. The label stroke comes from the
 * owner's legend colour, or from the series colour when that is null. With Auto placement, the
 * label's side of the point is chosen from the value's sign, axis reversal and whether the axes
 * are swapped. Drawing re-runs layout first and skips the label only when clipping is active and
 * the label is not visible.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianSymbolDataLabelView : _XySymbolPointDataLabelView<ISymbolCartesianPointView>
    {
        public _CartesianSymbolDataLabelView(ISymbolCartesianPointView pointView, IDataLabelContent content, GrapeCity.DataVisualization.Options.IPlotConfigTextOption option)
            : base(pointView, content, option)
        {
        }

        protected override IColor _defaultStrokeColor()
        {
            // The legend colour takes precedence; the series colour is read only when the legend
            // colour is null.
            IColor stroke =
                _ownerView._legendColor ??
                _pointView._getCartesianSeriesView().color;

            return stroke;
        }


        protected override Position _calculatePosition(TextPosition textPosition, Placement textPlacement)
        {
            // Position.None sends _layoutContent to its centred branch, so the label sits over the
            // point's centre.
            if (textPosition == TextPosition.Center)
            {
                return Position.None;
            }

            if (textPlacement != Placement.Auto)
            {
                return base._calculatePosition(textPosition, textPlacement);
            }

            bool isPositive = _pointView._isPositive();//如果柱子是正值，点在柱子顶部，文本标签居上，反之亦然
            bool reversed = _pointView._reversed();

            // With swapped axes the value runs horizontally, so the sign picks Right or Left. For
            // example, a negative, non-reversed point gives Left, and a reversed one gives Right.
            if (_pointView._getPlotView() is ICartesianPlotView c && c._swapAxes())//水平摆放
            {
                if (isPositive) return reversed ? Position.Left : Position.Right;

                return reversed ? Position.Right : Position.Left;
            }
            //垂直摆放
            if (isPositive)
            {
                return reversed ? Position.Bottom : Position.Top;
            }

            return reversed ? Position.Top : Position.Bottom;
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Layout runs with no rectangle and a fresh _RenderContext, so the visibility check
            // and drawing use positions computed here.
            _layout(render, null, new _RenderContext());

            // Labels that are not visible are dropped only when a clip rectangle is set; otherwise
            // they are drawn regardless.
            if (context._dataLabelClipRectangle != null && !_isVisible()) return;

            base._drawView(render, context);
        }
    }
}
