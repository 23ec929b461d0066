/*
 * Legend line made of a marker swatch followed by text, built from a LegendItem2 description.
 * During layout, MeasureContent measures the text, derives a scale from it and lets the virtual
 * UpdateMarkerSize set MarkerSize. DrawContent then draws the marker through DrawMarker, which
 * uses the virtual CreateMarkerGraphic plus any series marker, and places the text to its right.
 * When the item gets less room than MinSize, the marker and font are shrunk proportionally.
 * Subclasses override the two virtual methods to draw series-specific swatches.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{

	/// <summary>Item of legend (line in legend list).</summary>
	internal class LegendItem3 : LegendItemBase { // internal
		
		/// <summary>
		/// Takes the style and marker from the series; a style that is not a LineStyle2 arrives as
		/// null.
		/// </summary>
		public LegendItem3(GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers markerStyle, 
			ChartSeries2 seriesView, string text
			) :
			this(markerStyle, seriesView.Style as LineStyle2, text, seriesView.Marker) {
		}

		private LegendItem2 legendItem;
		/// <summary>
		/// Stays Empty until MeasureContent runs, and drawing reads it, so an item must be measured
		/// before it is drawn.
		/// </summary>
		protected System.Drawing.Size MarkerSize = System.Drawing.Size.Empty;

		public LegendItem3(GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers markerStyle, 
			LineStyle2 seriesStyle, string text, SeriesMarker marker
			){
			this.legendItem = new LegendItem2();
			this.legendItem.Style = markerStyle;
			this.legendItem.Text = text;
			this.legendItem.Marker = marker;
			// With a null style, the backdrop, border and line stay unset, so Area, Bar and Line
			// swatches draw without fill or line.
			if(seriesStyle != null){
				this.legendItem.Backdrop = seriesStyle.Backdrop;
				this.legendItem.Border = new LineElement(seriesStyle.BorderLine, 0);
				this.legendItem.Line = seriesStyle.Line;
			}
			// For Bar swatches, the extended style's LineBackdrop overrides the backdrop copied
			// just above.
			if(seriesStyle is ExtendedLineStyle && markerStyle == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Bar){
				this.legendItem.Backdrop = (seriesStyle as ExtendedLineStyle).LineBackdrop;
			}
		}

		/// <summary>
		/// Wraps an existing description unchanged; LegendContainer uses this for custom legend
		/// items.
		/// </summary>
		public LegendItem3(LegendItem2 legendItem) {
			this.legendItem = legendItem;
		}

		protected override System.Drawing.SizeF MeasureContent(ProjectionRenderer device){
			// Measures the text by transforming a label placed at the origin and taking its
			// bounding rectangle.
			System.Drawing.RectangleF rect = GrapeCity.ActiveReports.Chart.Internal.GeometryHelper.GetBoundingRectangle(device.TransformLabel(new TextLabel(this.Font.ToGraphicsTextStyle(), PointF.Empty, this.legendItem.Text), false));
			// For text 20 high, scale is 28 and the base marker is 34x17, so the item measures
			// text width + 39 by max(28, 21) = 28.
			int scale = (int)(rect.Height * 1.4f + 0.5f);
			this.UpdateMarkerSize(scale);
			return new SizeF(
				(int)rect.Width + 5 + this.MarkerSize.Width, 
				System.Math.Max(scale, this.MarkerSize.Height + 4)
				);
		}

		protected override void DrawContent(ProjectionRenderer device){
			System.Drawing.RectangleF rect = this.boundRect;
			rect.Offset(0, 5);
			float wk = 1, hk = 1;
			// Scale factors for a cramped item: a width of 80 against a MinSize width of 100 gives
			// wk 0.8, which shrinks the marker and the font.
			if(rect.Width < this.MinSize.Width) {
				wk = rect.Width / this.MinSize.Width;
			}
			if(rect.Height < this.MinSize.Height) {
				hk = rect.Height / this.MinSize.Height;
			}
			// PreserveColor2 is forced on only while the marker is drawn, and its previous value
			// is restored for the text.
			bool prevSkipPartitions = device.PreserveColor2;
			device.PreserveColor2 = true;
			var rect2 = new RectangleF(rect.X, rect.Y, this.MarkerSize.Width * wk, this.MarkerSize.Height * hk);
			this.DrawMarker(device, rect2);
			device.PreserveColor2 = prevSkipPartitions;

			// Empty text draws only the marker.
			if (this.legendItem.Text != string.Empty)
			{
				bool useFontWidthAsIs = false;
				LabelFont textFont = new LabelFont();
				textFont.Angle = Font.Angle;
				textFont.Color = Font.Color;
				textFont.SysFont = Font.SysFont;
				var originalFont = textFont.SysFont;

				if (wk < 1 || hk < 1)
				{
					try
					{
						// Shrinks the font by the smaller factor, never below size 1, preferring
						// OriginalFontName when one is set.
						textFont.SysFont = new GrapeCity.ActiveReports.Chart.Drawing.Font(
							 string.IsNullOrEmpty(originalFont.OriginalFontName) ? originalFont.Name : originalFont.OriginalFontName,
							 System.Math.Max(originalFont.Size * System.Math.Min(wk, hk), 1),
							 originalFont.Style,
							 originalFont.Unit,
							 originalFont.GdiCharSet,
							 originalFont.GdiVerticalFont);
					}
					catch
					{
						textFont.SysFont = originalFont; // use as is
						useFontWidthAsIs = true;
					}
				}
						
					if (!useFontWidthAsIs)
					{
						var tStyle = textFont.ToGraphicsTextStyle();
						tStyle.Anchor = TextAnchor.TopLeft;
						// The text is anchored at its top-left, 5 units right of the scaled marker
						// width.
						device.AddItem(new TextLabel(tStyle, new PointF(rect.Left + this.MarkerSize.Width * wk + 5, rect.Top), this.legendItem.Text));
					}
			}
		}

		private void DrawMarker(ProjectionRenderer device, System.Drawing.RectangleF bounds){
			var p = this.legendItem;
			if(p == null) {
				return;
			}

			if(p.Backdrop != null) {
				// Clears the inverted-Y flag so the swatch fill is not treated as Y-inverted in
				// the legend; this changes the shared description's backdrop.
				p.Backdrop.GraphicsBackdrop.IsInvertedY = false;
			}
			// Narrows the swatch by 1 unit on the left and on the right.
			bounds.Inflate(-1f, 0f);
			SceneItem q = this.CreateMarkerGraphic(p, bounds);
			if(q != null) {
				device.AddItem(q);
			}

			if(p.Marker != null) {
				SeriesMarker marker = p.Marker;
				// The marker is the series' own object, so its size is set to 45% of MinSize
				// height only for this drawing (28 gives 12) and restored afterwards.
				int size = marker.Size;
				marker.Size = (int)(this.MinSize.Height * 0.45f);
				// Centres the marker in the unscaled marker box; MarkerSize.Width / 2 is integer
				// division, so 34 gives 17.
				PointF point = new PointF(bounds.Left + this.MarkerSize.Width / 2, bounds.Top + bounds.Height / 2);
				for(int i = 0; i < 1; i++) {
					if(marker.Backdrop != null) {
						marker.Backdrop.GraphicsBackdrop.IsInvertedY = false;
					}
					marker.Draw(device, point, null);
					point.X += this.MarkerSize.Width / 2;
				}
				marker.Size = size;
			}
		}

		protected virtual void UpdateMarkerSize(int height){
			// Rounds to nearest: a scale of 28 gives 33.6 + 0.5, truncated to 34, and 16.8 + 0.5,
			// truncated to 17.
			this.MarkerSize = new System.Drawing.Size((int)(height * 1.2f + 0.5f), (int)(height * 0.6f + 0.5f));
		}

		protected virtual SceneItem CreateMarkerGraphic(LegendItem2 item, System.Drawing.RectangleF bounds){
			SceneItem result = null;
			// Line swatches are a horizontal stroke lowered by half the unscaled marker height.
			// Area and Bar swatches are rectangles. Any other style returns null and draws nothing
			// here.
			if(item.Style == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Line && item.Line != null) {
				bounds.Offset(0, this.MarkerSize.Height / 2);
				result = new Polyline(item.Line, bounds.Location, new PointF(bounds.Right, bounds.Top));
			}
			else if(item.Style == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Area || item.Style == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Bar) {
				GrapeCity.ActiveReports.Chart.Graphics.Line line = ((item.Border != null && item.Border.Line != null) ? (item.Border.Line.Clone() as GrapeCity.ActiveReports.Chart.Graphics.Line) : new GrapeCity.ActiveReports.Chart.Graphics.Line());
				// The border weight is capped at 4, and the rectangle is inset by half the weight
				// rounded down: a weight of 3 insets 1 on every side, and a weight of 6 is capped
				// to 4 and insets 2.
				line.Weight = System.Math.Min(4, line.Weight);
				if(line.Weight > 1) {
					bounds = System.Drawing.RectangleF.Inflate(bounds, -(float)System.Math.Floor((float)(line.Weight / 2)), -(float)System.Math.Floor((float)(line.Weight / 2)));
				}
				GrapeCity.ActiveReports.Chart.Internal.RectangleShape r = new GrapeCity.ActiveReports.Chart.Internal.RectangleShape(line, null, bounds.X, bounds.Y, bounds.Width, bounds.Height);
				if(item.Backdrop != null) {
					item.Backdrop.GraphicsBackdrop.FitToRectangle(bounds);
					r.FillStyle = item.Backdrop.GraphicsBackdrop;
				}
				if(item.Style == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Area) {
					// Area swatches move their bottom-left corner up to mid-height, which sets
					// them apart from Bar rectangles.
					r.BottomLeft = new System.Drawing.PointF(bounds.X, bounds.Y + bounds.Height / 2);
				}
				result = r;
			}
			return result;
		}

		/// <summary>
		/// Starts from the style's LegendText, or empty when there is no style; text containing '{'
		/// is passed to the layer's label formatting for the given point index.
		/// </summary>
		internal static string GetLegendText(ChartSeries2 series, LineStyle2 style, int index){
			string result = string.Empty;
			if(style != null) {
				result = style.LegendText;
			}
			if(result.IndexOf('{') >= 0 && series != null && series.Layer != null) {
				result = series.Layer.GetLabelText(series, index, result);
			}
			return result;
		}

	}//LegendItem3
}
