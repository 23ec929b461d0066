/*
 * Draws a flat polygon or polyline on the viewport's current plane from a point array, with an
 * optional fill and an optional outline.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class Polygon3D : Drawable
	{
		private Pen2 lineStyle;
		private PointF[] points;
		private BackdropFill fillStyle;
		private bool isClosed;

		/// <summary>
		/// Leaves points, pen and fill null, so nothing renders until they are set.
		/// </summary>
		public Polygon3D()
		{ }

		public Polygon3D(Pen2 line, PointF[] polygonPoints)
		{
			lineStyle = line;
			points = polygonPoints;
		}

		public Polygon3D(PointF[] polygonPoints)
			: this(null, polygonPoints)
		{ }

		/// <summary>
		/// Two points make a single segment, open unless IsClosed is set.
		/// </summary>
		public Polygon3D(Pen2 line, PointF start, PointF end)
			: this(line, new PointF[] { start, end })
		{ }

		public BackdropFill FillStyle
		{
			get
			{
				return fillStyle;
			}
			set
			{
				fillStyle = value;
			}
		}

		public Pen2 LineStyle
		{
			get
			{
				return lineStyle;
			}
			set
			{
				lineStyle = value;
			}
		}

		public PointF[] Points
		{
			get
			{
				return points;
			}
			set
			{
				points = value;
			}
		}

		public virtual bool IsClosed
		{
			get
			{
				return isClosed;
			}
			set
			{
				isClosed = value;
			}
		}

		/// <summary>
		/// Paint a curve made up of aligned segments
		/// </summary>
		/// <param name="viewport">Given graphic surface</param>
		protected override void RenderContent(Viewport3D viewport)
		{
			// Fill needs both a fill and IsClosed, and is painted before the outline so the line
			// stays on top; the outline uses the pen's own IsCentered flag.
			if (fillStyle != null && IsClosed)
			{
				viewport.FillPolygonBackdrop(fillStyle, Points);
			}

			if (lineStyle != null)
			{
				viewport.DrawPolygonTranslated(lineStyle, Points, IsClosed, lineStyle.IsCentered);
			}
		}
	}
}
