/*
 * LegendItem2 is one legend entry: a sample marker on the left and text on the right, both driven
 * by a DataPointStyle. DefaultSize measures the text and derives markerSize from its height
 * through the virtual SetMarkerSize. Draw then splits BoundRect into a marker area and a text
 * area. DrawMarker paints a line, area or bar sample from the virtual CreateMarkerShape when there
 * is no usable ChartMarker. It then draws any ChartMarker temporarily resized to the item height.
 * Subclasses change the sample by overriding those two virtual methods. Static helpers collect
 * per-point legend styles and text.
 */
using System;
using System.Collections;
using System.Drawing;

using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Core;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	/// <summary>
	/// LegendItem contains information for legend item painting for StdChart Marker type.
	/// </summary>
    internal class LegendItem2 : LegendItemBase {
		#region ~Constructors
		/// <summary>
		/// When the series style is not a BorderedSeriesStyle, the as-cast passes null and the
		/// backdrop, border and line stay unset.
		/// </summary>
		public LegendItem2(StdLegendMarkers markerType, SeriesView item, string textCue)
			: this(markerType, item.Style as BorderedSeriesStyle, textCue, item.Marker) { }

		protected Size markerSize = Size.Empty;
		public LegendItem2(StdLegendMarkers markerType, BorderedSeriesStyle style, string textCue, ChartMarker markerOverride) {
			dataPointStyle = new DataPointStyle();
			dataPointStyle.Style = markerType;
			dataPointStyle.Text = textCue;
			dataPointStyle.Marker = markerOverride;
			if (style != null) {
				dataPointStyle.Backdrop = style.Backdrop;
				dataPointStyle.Border = new ShadowBorder(style.BorderLine, 0);
				dataPointStyle.Line = style.Line;
			}

			// For bar legend markers of a LineBackdropStyle, its LineBackdrop replaces the plain
			// backdrop.
			if (style is LineBackdropStyle &&
				markerType == StdLegendMarkers.Bar) {
				dataPointStyle.Backdrop = ((LineBackdropStyle)style).LineBackdrop;
			}
		}

		public LegendItem2(DataPointStyle item) {
			dataPointStyle = item;
		}
		#endregion

		#region ~Methods

		#region -overrides
		/// <summary>
		/// Example: text 1000 × 200 gives markerSize 240 × 200, so the item needs 1000 + 200 + 240
		/// = 1440 by 200 + 100 = 300. The extra 200 in width covers the 50 margins on each side
		/// plus the 100 gap that Draw leaves between marker and text.
		/// </summary>
		protected override SizeF DefaultSize(IRenderContext2 context) {
			TextLabelShape text = new TextLabelShape(this.Font, PointF.Empty, dataPointStyle.Text);
			RectangleF textBounds = context.MeasureText(text).Bounds;

			SetMarkerSize(textBounds.Height);

			return new SizeF(
				textBounds.Width + 200 + markerSize.Width,
				Math.Max(textBounds.Height, markerSize.Height) + 100);
		}

		/// <summary>
		/// The vertical padding is normally 100, split between top and bottom. When BoundRect is
		/// shorter than MinSize it shrinks by the shortfall, down to 0. For example, MinSize height
		/// 300 and bound height 240 give h = 40.
		/// </summary>
		public override void Draw(Viewport3D context, IChartMeasureContext canvas) {
			RectangleF rcMarkerRegion = this.BoundRect;
			float h = 100;
			if (this.BoundRect.Height < this.MinSize.Height) {
				h = Math.Max(0, 100 - (this.MinSize.Height - this.BoundRect.Height));
			}
			rcMarkerRegion.Inflate(-50, -h / 2);

			RectangleF markerRegion = new RectangleF(
				rcMarkerRegion.Location,
				new SizeF(
					markerSize.Width,
					Math.Min(markerSize.Height, rcMarkerRegion.Height)));
			// With no padding left, the marker area is pulled in by 1 at top and bottom.
			if (h < 0.01) {
				markerRegion.Inflate(0, -1);
			}
			// The text area starts 100 to the right of the marker and loses the marker width plus
			// that gap.
			rcMarkerRegion.X = markerRegion.Right + 100;
			rcMarkerRegion.Width -= markerRegion.Width + 100;

			DataPointStyle item = dataPointStyle;
			if (item == null)
				return;

			DrawMarker(context, markerRegion);

			if (item.Text != string.Empty) { // Draw text
				TextFont newTextStyle = (TextFont)this.Font.Clone();

				newTextStyle.Alignment = GrapeCity.ActiveReports.Drawing.StringAlignmentEx.Near;
				newTextStyle.Anchor = TextAnchor.TopLeft;
				newTextStyle.ExternalBounds = rcMarkerRegion.Size;

				// A font colour with transparent alpha counts as unset and is replaced by a colour
				// taken from the item.
				if (newTextStyle.Color.A == Color.Transparent.A) {
					newTextStyle.Color = GetTextColorDefault(item);
				}

				context.Draw(new TextLabelShape(newTextStyle,
					rcMarkerRegion.Location,
					item.Text));
			} // Draw text
		}

		/// <summary>
		/// Tries the marker's backdrop colour first, then the line colour for Line-style items, and
		/// otherwise falls back to black.
		/// </summary>
		private static Color GetTextColorDefault(DataPointStyle item) {
			// Try use backdrop color.
			if (item.Marker != null &&
				item.Marker.Backdrop != null) {
				return item.Marker.Backdrop.Color;
			}

			// Try use line color
			if (item.Style == StdLegendMarkers.Line) {
				if (item.Line != null) {
					return item.Line.Color;
				}
			}

			return Color.Black;
		}
		#endregion

		#region -privates

		private void DrawMarker(Viewport3D context, RectangleF region) {
			DataPointStyle item = dataPointStyle;
			if (item == null)
				return;

			// Create backdrop for 2D marker.
			if (item.Backdrop != null) {
				// Turning off fitting here also affects the series' own backdrop object, which is
				// not restored afterwards.
				item.Backdrop.GraphicsBackdrop.IsFitRequested = false;
			}

			region.Inflate(-1, 0);

			// Draw marker line
			if (item.Marker == null
				|| (item.Marker.Type == ChartMarker.MarkerType.None)
				|| (item.Marker.Line == null && item.Marker.Backdrop == null)) {
				// Draw line for marker.
				Drawable lineStyle = CreateMarkerShape(item, region);
				if (lineStyle != null) {
					context.Draw(lineStyle);
				}

			}

			// Draw marker
			if (item.Marker != null) {
				ChartMarker marker = item.Marker;

				// Draw marker considering text height
				// Marker size can set size that larger than text may.
				float backup = marker.Size;
				// The marker is drawn at 45% of the minimum item height, truncated; for example,
				// 300 gives 135. The original size is restored afterwards so the chart's own
				// markers keep theirs.
				marker.Size = (int)(MinSize.Height * 0.45f);

				// The marker is centred half a marker width in from the left edge and vertically
				// in the region.
				PointF ptCenter =
					new PointF(
						region.Left + (markerSize.Width / 2),
						region.Top + (region.Height / 2));

				// The loop body runs once and draws the marker with no text and no label options.
				for (int i = 0; i < 1; i++) {
					if (marker.Backdrop != null) {
						marker.Backdrop.IsFitRequested = false;
					}

					marker.Draw(context, ptCenter, null, null);

					ptCenter.X += markerSize.Width / 2;
				}

				marker.Size = backup;
			}
		}

		/// <summary>
		/// Width is 1.2 × the text height and height equals it, both rounded; for example, 200
		/// gives 240 × 200. Subclasses override this to make taller samples.
		/// </summary>
		protected virtual void SetMarkerSize(float markerSize) {
			this.markerSize = new Size(
				(int)(markerSize * 1.2f + 0.5f),
				(int)(markerSize * 1.0f + 0.5f));
		}

		/// <summary>
		/// Line style gives a horizontal line half the marker height below the region top. Area and
		/// Bar give a rectangle, and Area moves its bottom-left corner up to mid-height. Any other
		/// style returns null, so DrawMarker draws no sample.
		/// </summary>
		protected virtual Drawable CreateMarkerShape(DataPointStyle item, RectangleF region) {
			Drawable result = null;

			if (item.Style == StdLegendMarkers.Line
				&& item.Line != null) {
				region.Offset(0, markerSize.Height / 2);
				result = new Polygon3D(
					item.Line,
					region.Location,
					new PointF(region.Right, region.Top));
			} else if (item.Style == StdLegendMarkers.Area
				|| item.Style == StdLegendMarkers.Bar) {
				Pen2 line = (item.Border != null
					&& item.Border.Line != null) ?
					item.Border.Line.Clone() as Pen2 : new Pen2();
				line.Weight = Math.Min(4, line.Weight);
				RectangleShape region2d = new RectangleShape(line, null, region);

				if (item.Backdrop != null) {
					item.Backdrop.GraphicsBackdrop.FitToRectangle(region);
					region2d.FillStyle = item.Backdrop.GraphicsBackdrop;
				}

				if (item.Style == StdLegendMarkers.Area) {
					region2d.BottomLeft =
						new PointF(region.X, region.Y + (region.Height / 2));
				}

				result = region2d;
			}

			return result;
		}

		#region -privates
		/// <summary>
		/// Maps point index to its style override for points that have a style, are not empty, use
		/// a BorderedSeriesStyle and show in the legend. The table is empty when the view has no
		/// owner or no per-point styles.
		/// </summary>
		internal static Hashtable GetPointLegendItems(SeriesView item) {
			Hashtable result = new Hashtable();

			if (item.Owner != null) {
				if (item.Point.HasPerPointStyles) {
					for (int i = 0; i < item.PointCount; i++) {
						if (item.Point.IsStyleSpecified(i) && !item.Series.IsEmpty(i)) {
							SeriesStyleOverride point = item.Point[i];
							if (point != null && point.SeriesStyle is BorderedSeriesStyle
								&& point.SeriesStyle.DisplayInLegend) {
								result[i] = point;
							}
						}//IsStyleSpecified
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the point style's legend text, or an empty string when no style is given.
		/// </summary>
		internal static string GetLegendText(
			SeriesView item, BorderedSeriesStyle pointStyle, int pointIdx) {
			string result = string.Empty;
			if (pointStyle != null) {
				result = pointStyle.LegendText;
			}

			return result;
		}
		#endregion
		#endregion
		#endregion

		#region ~Members

		#region Instance
		DataPointStyle dataPointStyle;

		#endregion
		#endregion
	}
}
