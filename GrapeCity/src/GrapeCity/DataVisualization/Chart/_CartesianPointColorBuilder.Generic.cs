/*
 * Resolves the fill color of a cartesian chart point. It uses the point's own color first, then
 * its series' color, then a fallback. The generic base class falls back to the palette's default
 * color from the plot definition. The text-point subclass falls back to the default CSS style
 * color instead. Both accept only views implementing their point interface.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextCartesianPointColorBuilder<TPointView> : _CartesianPointColorBuilder<TPointView> where TPointView : ITextCartesianPointView
    {
        protected override TPointView _toPointView(IPointView pointView)
        {
            if (pointView is ITextCartesianPointView)
            {
                return (TPointView)pointView;
            }
            // A view without the text point interface is rejected with an unknown-code runtime
            // error.
            throw new RuntimeError(ErrorCode.Unknown);
        }

        protected override IColor _calculateColor(TPointView pointView)
        {
            IColor color = pointView.color;
            if (color == null)
            {
                var seriesView = pointView._getCartesianSeriesView();
                color = seriesView.color;

                if (color == null)
                {
                    // Reached only when both point and series colors are null; text points skip
                    // the palette and use the stock style color.
                    color = _CssColor._defaultStyleColor();
                }
            }

            return color;
        }
    }

    public class _CartesianPointColorBuilder<TPointView> : _PointColorBuilder<TPointView> where TPointView : ICartesianPointView
    {
        protected override TPointView _toPointView(IPointView pointView)
        {
            if (pointView is ICartesianPointView)
            {
                return (TPointView)pointView;
            }
            // Non-cartesian views are rejected here with the same unknown-code runtime error.
            throw new RuntimeError(ErrorCode.Unknown);
        }

        protected override IColor _calculateColor(TPointView pointView)
        {
            IColor color;
            color = pointView.color;
            if (color == null)
            {
                var seriesView = pointView._getCartesianSeriesView();
                color = seriesView.color;
                if (color == null)
                {
                    // Last fallback, reached only when neither point nor series has a color: the
                    // plot definition's palette supplies its default color.
                    color = pointView._getPlotView()._getDefinition()._paletteColorProvider._defaultColor();
                }
            }
            return color;
        }
    }
}
