/*
 * Draws a 2D area series from segments of already-projected points and builds its legend entries.
 * DrawSegment drops a point that shares its X with its neighbour at either end of the segment. It
 * then picks a backdrop, preferring the style's Highlight over its Fill, and draws the remaining
 * points as one PlainLine. CreateLegendItem copies the same style parts into a LegendEntry.
 * Convert reports the vertical range of a cardinal spline through the series data by delegating to
 * LineSeriesRenderer.GetCurveBounds.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Provides glyph for area 2D chart.
    /// </summary>
    internal sealed class AreaSeriesRenderer : BarSeriesBase2, ICoordinateConverter
    {
        public AreaSeriesRenderer(LabelLayer layer)
            : base(layer)
        { }

        /// <summary>
        /// Lists glyph-specific legend markers.
        /// </summary>
        /// <param name="series">Series which legend markers to be listed of.</param>
        public override LegendMarker[] GetLegendItems(SeriesDescriptor series) {
            return BuildLegendItems(series, StdLegendMarkers.Area);
        }

        /// <summary>
        /// Only an OutlineStyle element sets Symbol, Fill and Line; any other element gives an
        /// entry with just the marker kind, caption and marker style.
        /// </summary>
        public override LegendMarker CreateLegendItem(StdLegendMarkers markerKind, ElementStyle element, string caption, SeriesMarker markersSource) {
            LegendEntry cp;
            
            cp = new LegendEntry();
            cp.Markers = markerKind;
            cp.Text = caption;
            cp.Style = markersSource;

            if (element is OutlineStyle) {
                OutlineStyle outline = (OutlineStyle)element;
                cp.Symbol = outline.Highlight;
                cp.Fill = new LineBorderElement(outline.Outline, 0);
                cp.Line = outline.Stroke;
            }

            return new LegendMarker2(cp);
        }

        protected override void DrawSegment(GraphicsStateBase r, ArrayList al, SeriesDescriptor s) {
            // Series whose style is not an OutlineDonutStyle draw nothing.
            if (!(s.Style is OutlineDonutStyle)) {
                return;
            }
            if (al.Count < 2) {
                return;
            }
            int count = al.Count;
            int start = 0;
            // If the last two points share an X, the last one is dropped; for example, five points
            // whose last two both have X = 40 leave count at 4.
            if (((PointF)al[count - 1]).X == ((PointF)al[count - 2]).X) {
                count --;
            }
            // The same check at the front skips the first point by copying from index 1; if both
            // ends are duplicated, five points become three, copied from al[1] to al[3].
            if (((PointF)al[0]).X == ((PointF)al[1]).X) {
                count --;
                start = 1;
            }
            // Trimming can leave fewer than two points, and then there is nothing to draw.
            if (count < 2) {
                return;
            }
            PointF[] points = new PointF[count];
            for (int j = 0; j < count; j ++) {
                points[j] = (PointF)(al[j + start]);
            }

            Backdrop backdrop = null;
            OutlineDonutStyle bar = (OutlineDonutStyle)(s.Style);
            // The Highlight's bokl takes precedence over the Fill's; if neither is set, the
            // backdrop stays null.
            if (bar.Highlight != null) {
                backdrop = bar.Highlight.bokl;
            }
            else if (bar.Fill != null)
                backdrop = bar.Fill.bokl;

            // The width passed here is BarWidth multiplied by the style's Gap.
            PlainLine area = new PlainLine(bar.Stroke, backdrop, BarWidth * bar.Gap, bar.OuterRatio, points);
            // A bnon with Weight 0 is cleared so that it does not count as something to draw in
            // the check below.
            if (area.bnon != null && area.bnon.Weight == 0) {
                area.bnon = null;
            }

            // The shape is drawn only if bnon or bnoo is still non-null.
            if (area.bnon != null || area.bnoo != null) {
                r.DrawObject(area);
            }
        }

        /// <summary>
        /// For an OutlineStyle series the bar width is the style's Gap value itself; other styles
        /// use the base calculation.
        /// </summary>
        protected override float GetBarWidth(SeriesDescriptor s) {
            if (s.Style is OutlineStyle) {
                OutlineStyle b = (OutlineStyle)(s.Style);
                return b.Gap;
            }
            return base.GetBarWidth(s);
        }

        /// <summary>
        /// Returns the minimum and maximum Y of the spline that LineSeriesRenderer.GetCurveBounds
        /// builds from the data.
        /// </summary>
        public void Convert(IGridSource v, out double from, out double to) {
            LineSeriesRenderer.GetCurveBounds(v, out from, out to);
        }
    }
}
