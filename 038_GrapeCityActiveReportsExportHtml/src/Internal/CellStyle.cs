using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Export.Excel.Section.InternalC;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	/// <summary>
	/// The drawing state a page item of the HTML export was drawn with (font, colours, text alignment, spacing,
	/// padding), taken from the page's canvas state when the item is made.
	/// </summary>
	internal sealed class CellStyle
	{
		internal CellStyle(ExportContext context)
		{
			Font = context.Font;
			ForeColor = context.ForeColor;
			BackColor = context.BackColor;
			TextAlignment = context.TextAlignment;
			VerticalTextAlignment = context.VerticalTextAlignment;
			TextAngle = context.TextAngle;
			RightToLeft = context.RightToLeft;
			VerticalText = context.VerticalText;
			CharacterSpacing = context.CharacterSpacing;
			LineSpacing = context.LineSpacing;
			ScaleX = context.ScaleX;
			Padding = context.Padding;
			EnableKinsoku = context.EnableKinsoku;
		}

		public Font Font { get; }
		public Color ForeColor { get; set; }
		public Color BackColor { get; set; }
		public TextAlignment TextAlignment { get; }
		public VerticalTextAlignment VerticalTextAlignment { get; }
		public int TextAngle { get; }
		public bool RightToLeft { get; }
		public bool VerticalText { get; }
		public float CharacterSpacing { get; }
		public float LineSpacing { get; }
		public float ScaleX { get; }
		public PaddingEx Padding { get; }
		public bool EnableKinsoku { get; }
		public WrapMode WrapMode { get; set; } = WrapMode.WordWrap;
		public TextJustify TextJustify { get; set; } = TextJustify.Auto;
	}
}
