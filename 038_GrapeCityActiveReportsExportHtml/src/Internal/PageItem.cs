using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	/// <summary>
	/// One thing of a section report page as the HTML export places it: its bounds in inches and its style.
	/// </summary>
	internal abstract class PageItem
	{
		protected PageItem(RectangleF bounds, CellStyle style)
		{
			Bounds = bounds;
			Style = style;
		}

		public RectangleF Bounds { get; set; }

		public CellStyle Style { get; }

		/// <summary>Moves the item (and what it draws) by the offset.</summary>
		public virtual void Offset(PointF offset)
		{
			var b = Bounds;
			b.Offset(offset);
			Bounds = b;
		}
	}

	/// <summary>The page items of one page, in drawing order.</summary>
	internal sealed class ItemList : List<PageItem>
	{
	}

	/// <summary>A text: its lines, link and the colour of the filled area it stands on.</summary>
	internal sealed class TextPageItem : PageItem
	{
		public TextPageItem(RectangleF bounds, CellStyle style, string text, string hyperlink) : base(bounds, style)
		{
			Text = text ?? string.Empty;
			Hyperlink = hyperlink;
		}

		public string Text { get; }
		public string Hyperlink { get; }
		public Color HardBackColor { get; set; } = Color.Empty;
	}

	/// <summary>A filled area or a straight line, drawn as a box of its colour.</summary>
	internal sealed class BackgroundPageItem : PageItem
	{
		public BackgroundPageItem(RectangleF bounds, CellStyle style, Color color) : base(bounds, style)
		{
			Style.BackColor = color;
		}
	}

	/// <summary>The start of a clipped area: the items up to the matching end are cut to its bounds.</summary>
	internal sealed class ClipStartPageItem : PageItem
	{
		public ClipStartPageItem(RectangleF bounds, CellStyle style) : base(bounds, style)
		{
		}
	}

	/// <summary>The end of a clipped area.</summary>
	internal sealed class ClipEndPageItem : PageItem
	{
		public ClipEndPageItem(CellStyle style) : base(RectangleF.Empty, style)
		{
		}
	}
}
