/*
 * Pairs an optional series style with an optional marker for one data point. IsBlank is true only
 * when both are null, and PointStyleSet uses it to decide whether an override replaces the
 * default.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal class PointStyle
    {
        public PointStyle()
        {
        }

        public PointStyle(StyleBase seriesStyle, SeriesMarker marker)
            : this()
        {
            this.seriesStyle = seriesStyle;
            this.marker = marker;
        }

        public SeriesMarker Marker
        {
            get { return marker; }
            set { marker = value; }
        }

        public StyleBase SeriesStyle
        {
            get { return seriesStyle; }
            set { seriesStyle = value; }
        }

        public bool IsBlank
        {
            get { return marker == null && seriesStyle == null; }
        }

        SeriesMarker marker;
        StyleBase seriesStyle;
    }
}
