using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>
	/// The look of a page item as the Excel export writes it into its cell: back colour, alignment, angle, fore
	/// colour, font, character spacing and padding, taken from the drawing state when the item is made.
	/// </summary>
	internal sealed class PageItemStyle
	{
		/// <summary>No style: the cell keeps the sheet's defaults.</summary>
		public static readonly PageItemStyle Empty = new PageItemStyle();

		private PageItemStyle()
		{
			BackColor = Color.Empty;
			BackStyleTransparent = true;
			ForeColor = Color.Empty;
		}

		public PageItemStyle(Color backColor, bool backStyleTransparent, TextAlignment textAlignment, VerticalTextAlignment verticalTextAlignment,
			int textAngle, Color foreColor, Font font, float characterSpacing, PaddingEx padding)
		{
			BackColor = backColor;
			BackStyleTransparent = backStyleTransparent;
			TextAlignment = textAlignment;
			VerticalTextAlignment = verticalTextAlignment;
			TextAngle = textAngle;
			ForeColor = foreColor;
			Font = font;
			CharacterSpacing = characterSpacing;
			Padding = padding;
			HasStyle = true;
		}

		internal PageItemStyle(ExportContext context)
			: this(context.BackColor, context.BackStyleTransparent, context.TextAlignment, context.VerticalTextAlignment, context.TextAngle,
				context.ForeColor, context.Font, context.CharacterSpacing, context.Padding)
		{
		}

		public bool HasStyle { get; }
		public Color BackColor { get; }
		public bool BackStyleTransparent { get; }
		public TextAlignment TextAlignment { get; }
		public VerticalTextAlignment VerticalTextAlignment { get; }
		public int TextAngle { get; }
		public Color ForeColor { get; }
		public Font Font { get; }
		public float CharacterSpacing { get; }
		public PaddingEx Padding { get; }
	}
}
