/*
 * Resolves a data point's color. It uses the point's own color, or the plot palette's default
 * color if the point has none, and then, for CSS colors only, applies the point's lightness
 * override. _buildColor casts the incoming view to TPointView and runs these steps in that order,
 * so the lightness override also applies to palette fallbacks.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PointColorBuilder<TPointView> : IPointColorBuilder
        where TPointView : IPointView
    {
        public IColor _buildColor(IPointView pointView)
        {
            TPointView _pointView = _toPointView(pointView);
            var color = _calculateColor(_pointView);
            return _calculateLightness(_pointView, color);
        }

        /// <summary>
        /// Subclasses can override this conversion; the default is a plain cast, which throws
        /// InvalidCastException when the view is not a TPointView.
        /// </summary>
        protected virtual TPointView _toPointView(IPointView pointView)
        {
            return (TPointView)pointView;
        }

        protected IColor _calculateLightness(TPointView pointView,IColor color)
        {
            var lightness = pointView.lightness;
            if (color is ICssColor cssColor)
            {
                if (lightness.HasValue)
                {
                    // The color goes through HSLA so that only its lightness is replaced: hue,
                    // saturation and alpha are kept, and the result is rebuilt as a new _CssColor
                    // from the RGBA CSS string.
                    var nativeColor = _NativeColorUtility._buildNativeColor(cssColor.color);
                    var hsla = _NativeColorUtility._toHsla(nativeColor);
                    double lightValue = (double)lightness.Value;
                    color = new _CssColor(_NativeColorUtility._toRgbaFromHsla(new _HslaNativeColor(hsla._hue, hsla._saturation, lightValue, hsla._alpha))._toCss());
                }
            }

            return color;
        }

        protected virtual IColor _calculateColor(TPointView pointView)
        {
            IColor color = pointView.color;
            if (color == null)
            {
                color = pointView._getPlotView()._getDefinition()._paletteColorProvider._defaultColor();
            }

            return color;
        }
    }
}
