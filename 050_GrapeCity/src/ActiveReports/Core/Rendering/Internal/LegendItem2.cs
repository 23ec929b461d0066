/*
 * Measures and draws one chart legend entry, made of a marker box followed by text. Construction
 * copies the series style's backdrop, border, line and marker into a wrapped LegendItem, and every
 * later step reads from that object. markerSize starts empty and is set only by SetMarkerSize,
 * which MeasureSize calls, so Draw lays out with the size from the last measurement. DrawMarker
 * fills the box through the overridable CreateFillPrimitive when the marker would draw nothing,
 * then draws the marker on top. Static helpers collect per-point legend styles and legend text.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using System;
using System.Collections;
using System.Drawing;
using StdLegendMarkers = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class LegendItem2 : global::LegendItem2
    {
        /// <summary>
        /// Wrapped legend data; drawing takes its text, style, marker, line, border and backdrop
        /// from here.
        /// </summary>
        private LegendItem _officeLegendItem = null;

        public LegendItem2(StdLegendMarkers markerStyle, ChartSeries2 seriesView, string text) :
            this(markerStyle, seriesView.Style as GraphicStyle, text, seriesView.Marker)
        {
        }
        /// <summary>
        /// Stays Empty until MeasureSize calls SetMarkerSize.
        /// </summary>
        protected Size markerSize = Size.Empty;

        public LegendItem2(StdLegendMarkers markerStyle, GraphicStyle seriesStyle, string text, Marker2 marker) : base()
        {
            _officeLegendItem = new LegendItem();
            _officeLegendItem.Style = markerStyle;
            _officeLegendItem.Text = text;
            _officeLegendItem.Marker = marker;
            // Without a series style, the item keeps only its marker style, text and marker, with
            // no backdrop, border or line.
            if (seriesStyle != null)
            {
                _officeLegendItem.Backdrop = seriesStyle.Backdrop;
                _officeLegendItem.Border = new WallBorder(seriesStyle.BorderLine, 0);
                _officeLegendItem.Line = seriesStyle.Line;
            }
            // For a thick-line series shown with a Bar marker, the line's own backdrop replaces
            // the general backdrop, so the box is filled like the line.
            if ((seriesStyle is ThickLineStyle) && markerStyle == StdLegendMarkers.Bar)
            {
                _officeLegendItem.Backdrop = (seriesStyle as ThickLineStyle).LineBackdrop;
            }
        }

        /// <summary>
        /// Wraps an existing LegendItem as it is, with no style copying.
        /// </summary>
        public LegendItem2(LegendItem legendItem) : base()
        {
            _officeLegendItem = legendItem;
        }

        protected override SizeF MeasureSize(ChartMeasureDevice context)
        {
            TextLabel text = new TextLabel(this.Font, PointF.Empty, _officeLegendItem.Text);
            RectangleF rect = context.MeasureText(text).Bounds;
            // The marker size follows the measured text height, so it scales with the font.
            SetMarkerSize(rect.Height);
            // Width adds 200 units, matching Draw's 50 on each side plus 100 between marker and
            // text; height is the taller of text and marker plus 100. For example, text 500×120
            // with a 144×120 marker gives 844 by 220.
            return new SizeF(rect.Width + 200 + markerSize.Width, Math.Max(rect.Height, markerSize.Height) + 100);
        }

        public override void Draw(Graphics3DBase device, IChartMeasureContext measurementsContext)
        {
            RectangleF rect = BoundRect;
            float height = 100;
            // When the layout gives less height than the minimum, the 100-unit vertical padding
            // shrinks by the shortfall, but not below 0; a 20-unit shortfall leaves 80.
            if (BoundRect.Height < base.MinSize.Height)
            {
                height = Math.Max(0, 100 - (base.MinSize.Height - BoundRect.Height));
            }
            // Takes 50 units off each side and half of the remaining padding off the top and the
            // bottom.
            rect.Inflate(-50, -height / 2);

            // The marker box sits at the top left and is clipped to the available height.
            RectangleF locRect = new RectangleF(rect.Location, new SizeF(markerSize.Width, Math.Min(markerSize.Height, rect.Height)));
            // With no padding left, one more unit is taken off the top and bottom of the marker
            // box.
            if (height < 0.01)
            {
                locRect.Inflate(0, -1);
            }
            // Text starts 100 units to the right of the marker box, and its width shrinks by the
            // same amount.
            rect.X = locRect.Right + 100;
            rect.Width -= locRect.Width + 100;

            LegendItem legendItem = _officeLegendItem;
            if (legendItem == null)
                return;

            DrawMarker(device, locRect);
            if (legendItem.Text != string.Empty)
            {
                // Works on a copy, so the alignment, bounds and colour changes leave this.Font
                // unchanged.
                TextStyle2 surrogateFont = (TextStyle2)this.Font.Clone();
                surrogateFont.Alignment = StringAlignmentEx.Near;
                surrogateFont.Anchor = TextAnchor.TopLeft;
                surrogateFont.ExternalBounds = rect.Size;
                // A font colour with the alpha of Color.Transparent (zero) is replaced by a colour
                // taken from the legend item.
                if (surrogateFont.Color.A == Color.Transparent.A)
                {
                    surrogateFont.Color = GetTextColor(legendItem);
                }
                device.Draw((ChartDrawable)new TextLabel(surrogateFont, rect.Location, legendItem.Text));
            }
        }

        /// <summary>
        /// Tries the marker's backdrop colour first, then the line colour for Line-style items, and
        /// otherwise returns black.
        /// </summary>
        private static Color GetTextColor(LegendItem legendItem)
        {
            if (legendItem.Marker != null && legendItem.Marker.Backdrop != null)
            {
                return legendItem.Marker.Backdrop.Color;
            }
            if (legendItem.Style == StdLegendMarkers.Line)
            {
                if (legendItem.Line != null)
                {
                    return legendItem.Line.Color;
                }
            }

            return Color.Black;
        }

        private void DrawMarker(Graphics3DBase device, RectangleF markerRect)
        {
            LegendItem legendItem = _officeLegendItem;
            if (legendItem == null)
            {
                return;
            }

            if (legendItem.Backdrop != null)
            {
                legendItem.Backdrop.GraphicsBackdrop.NeedsRefresh = false;
            }
            markerRect.Inflate(-1, 0);
            // The fill primitive is drawn only when the marker itself would show nothing: it is
            // absent, its type is None, or it has neither line nor backdrop.
            if (legendItem.Marker == null || legendItem.Marker.Type == Marker2.MarkerType.None ||
                (legendItem.Marker.Line == null && legendItem.Marker.Backdrop == null))
            {
                ChartDrawable primitive = CreateFillPrimitive(legendItem, markerRect);
                if (primitive != null)
                {
                    device.Draw(primitive);
                }
            }
            if (legendItem.Marker != null)
            {
                Marker2 marker = legendItem.Marker;
                float normalSize = marker.Size;
                // The Marker2 is the same object the series holds, so it is drawn at 45% of this
                // item's minimum height and its own size is put back afterwards; a minimum height
                // of 200 gives size 90.
                marker.Size = (int)(base.MinSize.Height * 0.45f);
                // The marker is centred on half the marker width and on half the box height.
                PointF point = new PointF(markerRect.Left + markerSize.Width / 2, markerRect.Top + markerRect.Height / 2);
                int i;
                for (i = 0; i < 1; i++)
                {
                    // A marker with only a line has no backdrop to hold.
                    if (marker.Backdrop != null)
                        marker.Backdrop.NeedsRefresh = false;
                    marker.Draw(device, point, null, null);
                    point.X += markerSize.Width / 2;
                }
                marker.Size = normalSize;
            }
        }

        /// <summary>
        /// The default box is 1.2 line heights wide and one high, rounded to the nearest unit; a
        /// 20-unit line gives 24 by 20.
        /// </summary>
        protected virtual void SetMarkerSize(float lineHeight)
        {
            markerSize = new Size((int)(lineHeight * 1.2f + 0.5f), (int)(lineHeight * 1f + 0.5f));
        }

        /// <summary>
        /// Returns a horizontal line for Line items, a rectangle for Area and Bar items, and null
        /// otherwise, including a Line item with no line; on null, DrawMarker draws no fill.
        /// </summary>
        protected virtual ChartDrawable CreateFillPrimitive(LegendItem legendData, RectangleF drawingRect)
        {
            ChartDrawable primitive = null;
            if (legendData.Style == StdLegendMarkers.Line && legendData.Line != null)
            {
                // Moves the line down by half the marker height, so it runs across the middle of
                // the box.
                drawingRect.Offset(0, markerSize.Height / 2);
                primitive = new Polyline3D(
                                   legendData.Line,
                                   drawingRect.Location,
                                   new PointF(drawingRect.Right, drawingRect.Top));
            }
            else if (legendData.Style == StdLegendMarkers.Area || legendData.Style == StdLegendMarkers.Bar)
            {
                Pen2 lineProps =
                    legendData.Border != null && legendData.Border.Line != null ?
                                             legendData.Border.Line.Clone() as Pen2
                                           : new Pen2();
                // The border weight is capped at 4 for the small box; with no border line, a
                // default Pen2 is used.
                lineProps.Weight = Math.Min(4, lineProps.Weight);

                Rectangle2 areaPrimitive = new Rectangle2(lineProps, (ChartBackdrop)null, drawingRect);

                if (legendData.Backdrop != null)
                {
                    // The backdrop is fitted to the marker box before it becomes the rectangle's
                    // fill.
                    legendData.Backdrop.GraphicsBackdrop.FitToRectangle(drawingRect);
                    areaPrimitive.FillStyle = legendData.Backdrop.GraphicsBackdrop;
                }
                if (legendData.Style == StdLegendMarkers.Area)
                {
                    // For Area, the bottom-left corner is raised to mid-height, so Area and Bar
                    // entries differ in shape.
                    areaPrimitive.BottomLeft = new PointF(drawingRect.X, (drawingRect.Y + drawingRect.Height / 2));
                }
                primitive = areaPrimitive;
            }
            return primitive;
        }

        /// <summary>
        /// Maps each point index to its PointStyle when the point has its own style, is not empty,
        /// and its series style is a GraphicStyle shown in the legend. The table is empty when the
        /// series has no layer or no per-point styles.
        /// </summary>
        internal static Hashtable GetPerPointStyles(ChartSeries2 series)
        {
            Hashtable areaPointList = new Hashtable();
            if (series.Layer != null)
            {
                if (series.Point.HasPerPointStyles)
                {
                    for (int i = 0; i < series.PointCount; i++)
                    {
                        if (series.Point.IsStyleSpecified(i) && !series.Series.IsEmpty(i))
                        {
                            PointStyle point = series.Point[i];
                            if (point != null && point.SeriesStyle is GraphicStyle && point.SeriesStyle.DisplayInLegend)
                            {
                                areaPointList[i] = point;
                            }
                        }
                    }
                }
            }
            return areaPointList;
        }

        /// <summary>
        /// Returns the style's LegendText, or an empty string when the style is null.
        /// </summary>
        internal static string GetLegendText(ChartSeries2 series, GraphicStyle seriesStyle, int pointIndex)
        {
            string defaultText = string.Empty;
            if (seriesStyle != null)
            {
                defaultText = seriesStyle.LegendText;
            }
            return defaultText;
        }
    }
}
