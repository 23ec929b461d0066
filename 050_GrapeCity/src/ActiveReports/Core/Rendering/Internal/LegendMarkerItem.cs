/*
 * Sizes and draws the marker symbol of a legend entry: a rectangle, a rounded line, an image, or
 * one of the shaped markers. Measure and Render both work out the marker size from the marker
 * kind, the optional fixed Size and the text font size. Each then adds or removes a padding of a
 * fifth of the font size on every side. Render centres the marker in the space left over. It draws
 * rectangles and lines itself and hands the other shapes and images to MarkerShapes. Two static
 * methods translate between the legend marker enum and the map renderer's marker enum.
 */
using System;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class LegendMarkerItem : IMapSizedComponent
	{
		/// <summary>
		/// Supplies both the fill brush and the border pen for the marker.
		/// </summary>
		private readonly IStyle _markerStyle;

		/// <param name="size">is measured in twips</param>
		public LegendMarkerItem(MapLegendMarkerStyle marker, int? size, IStyle style, IStyle textStyle)
		{
			this.Marker = marker;
			this.Size = size;
			this._markerStyle = style;
			this.TextStyle = textStyle;
		}

		/// <summary>
		/// Only its font size is read here; it scales the padding and the default marker size.
		/// </summary>
		public IStyle TextStyle
		{
			get;
			private set;
		}

		public MapLegendMarkerStyle Marker
		{
			get;
			private set;
		}

		/// <summary>
		/// Is measured in twips
		/// </summary>
		public int? Size
		{
			get;
			private set;
		}

		/// <summary>
		/// Must be set before an Image marker is measured with a canvas or rendered, because its
		/// Image is loaded then.
		/// </summary>
		public IMapMarkerImage MarkerImage
		{
			get;
			set;
		}

		/// <summary>
		/// size is the font size. Line: height is Size or half the font size, never below 45, and
		/// width is eight times that, so a font size of 200 gives 800 by 100. Rectangle: without
		/// Size it is 2 by 0.8 font sizes (400 by 160), with Size a square. Image: the loaded
		/// image's own size, or empty when there is no canvas. Any other kind: a square of Size or
		/// the font size.
		/// </summary>
		private SizeF GetMarkerSize(float size, IDrawingCanvas canvas)
		{
			switch(this.Marker)
			{
				case MapLegendMarkerStyle.Line:
					var height = Math.Max(!Size.HasValue ? size / 2 : Size.Value, 45);
					var width = 8 * height;
					return new SizeF(width, height);
				case MapLegendMarkerStyle.Rectangle:
					float x, y; 
					if(!Size.HasValue)
					{
						x = 2*size;
						y = 0.8f*size;
					}
					else
					{
						x = y = Size.Value;
					}
					return new SizeF(x, y);
				case MapLegendMarkerStyle.Image:
					if (canvas == null)
					{
						return SizeF.Empty;
					}

					using (var loadedImage = canvas.CreateImage(this.MarkerImage.Image))
					{
						return loadedImage.Size;
					}
				default:
					var s = !Size.HasValue ? size : Size.Value;
					return new SizeF(s, s);
			}
		}

		public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constaints)
		{
			var fontSize = this.TextStyle.FontSize.ToTwips();
			// A font size of 200 gives a padding of 40 per side, so a default 200 by 200 marker
			// measures 280 by 280.
			var padding = fontSize / 5;

			var markerSize = GetMarkerSize(fontSize, canvas);
			return new SizeF(markerSize.Width + 2 * padding, markerSize.Height + 2 * padding);
		}

		public void Render(IMapRenderDevice context, RectangleF bounds)
		{
			var canvas = context.Canvas;
			var fontSize = this.TextStyle.FontSize.ToTwips();
			var padding = fontSize / 5;
			var markerSize = GetMarkerSize(fontSize, canvas);

			var drawingBounds = bounds;
			// Takes the same padding back off every side that Measure added, then centres the
			// marker box in what remains.
			drawingBounds.Inflate(-padding, -padding);

			drawingBounds.X += (drawingBounds.Width - markerSize.Width) / 2;
			drawingBounds.Y += (drawingBounds.Height - markerSize.Height) / 2;

			var markerBox = new RectangleF(drawingBounds.X, drawingBounds.Y, markerSize.Width, markerSize.Height);

			using (var brush = canvas.CreateBrush(this._markerStyle, markerBox))
			using (var border = canvas.CreateBorderPen(this._markerStyle))
			{
				switch(this.Marker)
				{
					case MapLegendMarkerStyle.Rectangle:
						canvas.FillRectangle(brush, markerBox);
						canvas.DrawRectangle(border, markerBox);
						break;
					case MapLegendMarkerStyle.Line:
						var path = new PathEx();
						// The line becomes a capsule: a half-circle of diameter equal to the box
						// height on the left, a straight edge along the top, and a half-circle on
						// the right. CloseAllFigures joins the bottom edge.
						var pathWidth = markerBox.Height;
						//bottom-left
						path.AddArc(markerBox.X, markerBox.Y, pathWidth, pathWidth, 90, 180);
						path.AddLineTo(new Vector2(markerBox.X + markerBox.Width - pathWidth / 2, markerBox.Y));
						path.AddArc(markerBox.X + markerBox.Width - pathWidth, markerBox.Y, pathWidth, pathWidth, -90, 180);
						path.CloseAllFigures();
						canvas.DrawAndFillPath(border, brush, path);
						break;
					case MapLegendMarkerStyle.PushPin:
						// The push pin is anchored at the bottom-right corner of the marker box,
						// not at its centre.
						DrawMarker(context, brush, border, markerBox.X + markerBox.Width, markerBox.Y + markerBox.Height, markerBox.Height);
						break;
					case MapLegendMarkerStyle.Circle:
					case MapLegendMarkerStyle.Square:
					case MapLegendMarkerStyle.Diamond:
					case MapLegendMarkerStyle.Triangle:
					case MapLegendMarkerStyle.Trapezoid:
					case MapLegendMarkerStyle.Star:
					case MapLegendMarkerStyle.Pentagon:
					case MapLegendMarkerStyle.Image:
						// The other shapes and images are centred in the box and sized by its
						// height.
						DrawMarker(context, brush, border, markerBox.X + markerBox.Width / 2, markerBox.Y + markerBox.Height / 2, markerBox.Height);
						break;
					// None draws nothing, although the brush and pen have already been created.
					default:
						break;
				}
			}
		}

		private void DrawMarker(IMapRenderDevice context, BrushEx brush, PenEx pen, float x, float y, float size)
		{
			var canvas = context.Canvas;
			
			var markerStyle = ConvertMarkerToRenderer(this.Marker);
			if(markerStyle == MapMarkerStyle.Image)
			{
				// The image is sized from the marker height. A null result leaves the marker
				// undrawn. Otherwise the image is drawn centred on (x, y) at its loaded size.
				var image = MarkerShapes.CreateMarkerImage(this.MarkerImage, canvas, size, 0);
				if(image == null) return;

				using(var loadedImage = canvas.CreateImage(image))
				{
					var imageSize = loadedImage.Size;
					canvas.DrawImage(loadedImage, x - imageSize.Width / 2, y - imageSize.Height / 2, imageSize.Width, imageSize.Height, 100f);
				}
			}
			else
			{
				var path = MarkerShapes.CreateMarker(canvas, markerStyle, new PointF(x, y), size);
				canvas.DrawAndFillPath(pen, brush, path);
			}
		}

		/// <summary>
		/// Maps a map marker style to its legend equivalent. Rectangle becomes Square, Wedge
		/// becomes Triangle, and any unlisted value becomes None.
		/// </summary>
		public static MapLegendMarkerStyle Convert(MapMarkerStyle style)
		{
			switch(style)
			{
				case MapMarkerStyle.Rectangle:
					return MapLegendMarkerStyle.Square;
				case MapMarkerStyle.Circle:
					return MapLegendMarkerStyle.Circle;
				case MapMarkerStyle.Diamond:
					return MapLegendMarkerStyle.Diamond;
				case MapMarkerStyle.Triangle:
					return MapLegendMarkerStyle.Triangle;
				case MapMarkerStyle.Trapezoid:
					return MapLegendMarkerStyle.Trapezoid;
				case MapMarkerStyle.Star:
					return MapLegendMarkerStyle.Star;
				case MapMarkerStyle.Wedge:
					return MapLegendMarkerStyle.Triangle;
				case MapMarkerStyle.Pentagon:
					return MapLegendMarkerStyle.Pentagon;
				case MapMarkerStyle.PushPin:
					return MapLegendMarkerStyle.PushPin;
				case MapMarkerStyle.Image:
					return MapLegendMarkerStyle.Image;
				default:
					return MapLegendMarkerStyle.None;
			}
		}

		/// <summary>
		/// Legend Line and Rectangle have no case here and give None. Render draws them itself, so
		/// they never reach DrawMarker. Because Wedge was folded into Triangle, converting forward
		/// and back does not always return the original style.
		/// </summary>
		private static MapMarkerStyle ConvertMarkerToRenderer (MapLegendMarkerStyle style)
		{
			switch (style)
			{
				case MapLegendMarkerStyle.Square:
					return MapMarkerStyle.Rectangle;
				case MapLegendMarkerStyle.Circle:
					return MapMarkerStyle.Circle;
				case MapLegendMarkerStyle.Diamond:
					return MapMarkerStyle.Diamond;
				case MapLegendMarkerStyle.Triangle:
					return MapMarkerStyle.Triangle;
				case MapLegendMarkerStyle.Trapezoid:
					return MapMarkerStyle.Trapezoid;
				case MapLegendMarkerStyle.Star:
					return MapMarkerStyle.Star;
				case MapLegendMarkerStyle.Pentagon:
					return MapMarkerStyle.Pentagon;
				case MapLegendMarkerStyle.PushPin:
					return MapMarkerStyle.PushPin;
				case MapLegendMarkerStyle.Image:
					return MapMarkerStyle.Image;
				default:
					return MapMarkerStyle.None;
			}
		}
	}
}
