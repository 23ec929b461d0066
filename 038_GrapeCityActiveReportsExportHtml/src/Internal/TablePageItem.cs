using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	/// <summary>A table of the page (a cross-section control's table): its cells hold sub-pages.</summary>
	internal sealed class TablePageItem : PageItem
	{
		public TablePageItem(RectangleF bounds, CellStyle style, Table table) : base(bounds, style)
		{
			Table = table;
		}

		public Table Table { get; }
	}

	/// <summary>An ellipse: its outline (pen colour, width and style) and fill.</summary>
	internal sealed class EllipsePageItem : PageItem
	{
		public EllipsePageItem(RectangleF bounds, CellStyle style, Color lineColor, float lineWidth, bool filled) : base(bounds, style)
		{
			LineColor = lineColor;
			LineWidth = lineWidth;
			Filled = filled;
		}

		public Color LineColor { get; }
		public float LineWidth { get; }
		public bool Filled { get; }
	}

	/// <summary>A rectangle with round corners (radii in inches).</summary>
	internal sealed class RoundRectPageItem : PageItem
	{
		public RoundRectPageItem(RectangleF bounds, CellStyle style, Color lineColor, float lineWidth, bool filled, float radiusX, float radiusY) : base(bounds, style)
		{
			LineColor = lineColor;
			LineWidth = lineWidth;
			Filled = filled;
			RadiusX = radiusX;
			RadiusY = radiusY;
		}

		public Color LineColor { get; }
		public float LineWidth { get; }
		public bool Filled { get; }
		public float RadiusX { get; }
		public float RadiusY { get; }
	}
}
