/*
 * Resolves the style for each data point. The indexer asks the optional per-point provider first
 * and falls back to the default style when the provider is absent, returns null, or returns a
 * blank style. The default is never null, because assigning null creates an empty PointStyle.
 * DefaultMarker and DefaultSeriesStyle read and write that default's fields directly.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal class PointStyleSet
    {
        public PointStyleSet()
        {
            // ensure Default contains not null value
            Default = null;
        }

        public PointStyle Default
        {
            get
            {
                return defaultStyle;
            }
            set
            {
                defaultStyle = value == null ? new PointStyle() : value;
            }
        }

        public SeriesMarker DefaultMarker
        {
            get
            {
                return defaultStyle.Marker;
            }
            set
            {
                defaultStyle.Marker = value;
            }
        }

        public StyleBase DefaultSeriesStyle
        {
            get
            {
                return defaultStyle.SeriesStyle;
            }
            set
            {
                defaultStyle.SeriesStyle = value;
            }
        }

        public PointStyle this[int i]
        {
            get
            {
                var pointStyle = GetOverrideStyle(i);
                if (pointStyle != null)
                    if (!pointStyle.IsBlank)
                        return pointStyle;
                return Default;
            }
        }

        /// <summary>
        /// Unlike the indexer, this counts an override only when it has a series style; an override
        /// with just a marker does not count.
        /// </summary>
        public bool IsStyleSpecified(int i)
        {
            var pointStyle = GetOverrideStyle(i);
            return pointStyle != null && pointStyle.SeriesStyle != null;
        }

        public IPointStyleProvider PerPointStyleOverrides
        {
            get
            {
                return styleOverrides;
            }
            set
            {
                styleOverrides = value;
            }
        }

        public bool HasPerPointStyles
        {
            get
            {
                return styleOverrides != null;
            }
        }

        PointStyle GetOverrideStyle(int index)
        {
            // A missing provider yields null, which both callers treat as no override.
            return styleOverrides?.GetPointStyle(index);
        }

        private PointStyle defaultStyle;
        private IPointStyleProvider styleOverrides;
    }
}
