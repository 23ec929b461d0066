/*
 * Places and draws a text label next to a chart point. GetAnchor turns an Alignment into a text
 * anchor and a unit direction, and CreateLabel moves the label away from the point by an offset
 * that grows with marker size and text height, then pulls it back inside the clip bounds.
 * DrawLabel draws the result with an optional leader line and backdrop, while GetLabelBounds runs
 * the same placement for a series point and returns the bounds without drawing.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;
namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal class IItemRenderer : RenderElementBase
	{
        private Line leaderLine;
        private BackdropElement backdrop;
        private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment alignment;
        private LabelStyle2 style = new LabelStyle2();
        private string format = string.Empty;
        private RectangleF bounds = RectangleF.Empty;

        public Line LeaderLine
		{
			get{ return leaderLine; }
			set{ leaderLine = value; }
		}

		public BackdropElement Backdrop
		{
			get{ return backdrop; }
			set{ backdrop = value; }
		}

		public GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment Alignment
		{
			get{ return alignment; }
			set{ alignment = value; }
		}

		public LabelStyle2 Style
		{
			get{ return style; }
			set{ style = value; }
		}

		public string Format
		{
			get{ return format; }
			set{ format = value; }
		}

		public RectangleF Bounds
		{
			get{ return bounds; }
			set{ bounds = value; }
		}
		
		/// <summary>
		/// The anti-alias mode is restored at the end even when nothing is drawn, so each apply is
		/// paired with a restore.
		/// </summary>
		public void DrawLabel( GraphicsStateBase graphics, PointF point, string text, float markerSize )
		{
			graphics.ApplyAntiAliasMode( AntiAliasSetting );

			if( !string.IsNullOrEmpty( text ) )
			{
				LabelStyle2 labelStyle = style;
				if( labelStyle != null )
				{
					RectangleF labelBounds;
					TextLabel2 label = CreateLabel( graphics, this, point, text, markerSize, Bounds, out labelBounds );
					if( leaderLine != null )
						label.Line = leaderLine;
					if( backdrop != null )
					{
						// The backdrop is fitted to the label's measured bounds before it is
						// attached.
						backdrop.BackdropSource.FitToRectangle( labelBounds );
						label.Backdrop = backdrop.BackdropSource;
					}
					graphics.DrawObject( label );
				}
			}

			graphics.RestoreAntiAliasMode( AntiAliasSetting );
		}

        /// <summary>
        /// labelBounds comes from the label polygon right after construction at point, before
        /// Location is reassigned; its size drives both the offset and the clamping.
        /// </summary>
        private static TextLabel2 CreateLabel( GraphicsStateBase graphics, IItemRenderer renderer, PointF point, string text, float markerSize, RectangleF clipBounds, out RectangleF labelBounds )
		{
			TextStyle textStyle = renderer.style.ToTextStyle();

			int directionX;
			int directionY;
			TextAnchor anchor;
			IItemRenderer.GetAnchor( renderer.Alignment, out anchor, out directionX, out directionY );
			// On reversed graphics the X and Y directions swap, and below the width and height
			// swap with them.
			bool reversed = graphics.IsReversed;
			if( reversed )
			{
				int t = directionX;
				directionX = directionY;
				directionY = t;
			}
			
			textStyle.Anchor = anchor;
			TextLabel2 label = new TextLabel2( textStyle, point, text );
			RectangleF polygonBounds = GeometryUtil.GetQuadBounds( graphics.GetPolygon( label, false ) );

			labelBounds = polygonBounds;

			float width = reversed ? labelBounds.Height : labelBounds.Width;
			SizeF size = new SizeF( width, reversed ? labelBounds.Width : labelBounds.Height );

			// The offset is the larger of 0.6 times the marker size and 0.3 times the label
			// height; e.g. marker 10 and label height 12 give max(6, 3.6) = 6, so a TopRight label
			// is placed at point + (6, 6).
			float offset = (float) System.Math.Max( markerSize * 0.6, labelBounds.Height * 0.3 );
			PointF location = new PointF( point.X + offset * (float) directionX, point.Y + offset * (float) directionY );

			// Clamping moves the label so the edge reached by location plus size times direction
			// stays within clipBounds; e.g. Right 100, X 90, width 20 and direction 1 give 110 >
			// 100, so X becomes 80. With direction 0 only the location itself is clamped, and an
			// empty clip rectangle turns clamping off.
			if( !clipBounds.IsEmpty )
			{
				if( clipBounds.Right < location.X + size.Width * (float) directionX )
					location.X = clipBounds.Right - size.Width * (float) directionX;
				else if( clipBounds.Left > location.X + size.Width * (float) directionX )
					location.X = clipBounds.Left - size.Width * (float) directionX;

				if( clipBounds.Bottom < location.Y + size.Height * (float) directionY )
					location.Y = clipBounds.Bottom - size.Height * (float) directionY;
				else if( clipBounds.Top > location.Y + size.Height * (float) directionY )
					location.Y = clipBounds.Top - size.Height * (float) directionY;
			}

			label.Location = location;

			return label;
		}
		
		internal static RectangleF GetLabelBounds( GraphicsStateBase graphics, int index, PointF point, SeriesDescriptor series, RectangleF clipBounds )
		{
			// The per-point marker takes precedence over the series marker kind; with neither, or
			// with no label style, the result is empty.
			SeriesMarker marker = series.Options[index].Marker;
			if( marker == null )
				marker = series.MarkerKind;

			if( marker == null )
				return RectangleF.Empty;
			
            IItemRenderer renderer = marker.Label;
            if( renderer.Style == null )
                return RectangleF.Empty;
            string text = series.Owner.FormatLabel( series, index, renderer.Format );
            TextLabel2 label = CreateLabel( graphics, renderer, point, text, marker.Size, clipBounds, out RectangleF labelBounds );
            
			// The bounds come from the polygon of the moved label, requested with the true flag,
			// unlike the bounds produced inside CreateLabel.
			return GeometryUtil.GetQuadBounds( graphics.GetPolygon( label, true ) );
		}

		private static void GetAnchor( GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment alignment, out TextAnchor anchor, out int directionX, out int directionY )
		{
			// Direction components are -1, 0 or 1 and give the side of the point the label goes
			// to, while the anchor is the opposite edge or corner of the text. Center and Auto
			// have zero direction and so get no offset; any other value throws.
			directionX = directionY = 0;
			switch( alignment )
			{
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Top:{ anchor = TextAnchor.BottomMiddle; directionY = 1; break; }
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopRight:{ anchor = TextAnchor.BottomLeft; directionX = 1; directionY = 1; break; }
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopLeft:{ anchor = TextAnchor.BottomRight; directionX = -1; directionY = 1; break; }
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Center:{ anchor = TextAnchor.Center; break; }
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Right:{ anchor = TextAnchor.MiddleLeft; directionX = 1; break; }
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Left:{ anchor = TextAnchor.MiddleRight; directionX = -1; break; }
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Bottom:{ anchor = TextAnchor.TopMiddle; directionY = -1; break; }
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomRight:{ anchor = TextAnchor.TopLeft; directionX = 1; directionY = -1; break; }
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomLeft:{ anchor = TextAnchor.TopRight; directionX = -1; directionY = -1; break; }
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Auto:{ anchor = TextAnchor.BottomMiddle; break; }
				default:{ throw new System.InvalidOperationException( ResourceStringTable.GetResourceString(28323) ); }
			}
		}
	}
}
