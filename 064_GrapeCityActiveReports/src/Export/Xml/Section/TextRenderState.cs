using System.Drawing;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Export.Xml.Section
{
	/// <summary>
	/// The text export's drawing state while it walks a page's canvas items: the state items change it as
	/// <see cref="CanvasItemRenderer"/> reads them, and a font is taken from the page's font table and resolved to an
	/// installed family by the document's font resolver.
	/// </summary>
	internal sealed class TextRenderState : CanvasItemRenderer
	{
		private readonly IFilteredPage _page;
		private readonly IFontResolver _fontResolver;

		public TextRenderState(IFilteredPage page, IFontResolver fontResolver, CompatibilityModes compatibilityMode)
		{
			_page = page;
			_fontResolver = fontResolver;
			Reset();
		}

		public new void Reset() => base.Reset();

		public override void Render(CanvasItem item)
		{
			if (item is SelectFont selectFont)
			{
				SelectFont(selectFont.FontIndex);
				ResolveCurrentFontFamilyName();
			}
			else
				base.Render(item);
		}

		public void SelectFont(short fontIndex)
		{
			State.CurrentFontIndex = fontIndex;
			State.Font = _page.Fonts[fontIndex];
		}

		/// <summary>
		/// Puts the family that the font resolver finds for the current font in its place (the font is kept when the
		/// resolver finds none).
		/// </summary>
		public void ResolveCurrentFontFamilyName()
		{
			var font = State.Font;
			var fonts = font == null ? null : _fontResolver?.GetFonts(font.Name, font.Bold, font.Italic);
			if (fonts == null || fonts.Count == 0 || fonts[0].FontFamilyName == font.Name)
				return;
			State.Font = new Font(fonts[0].FontFamilyName, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
		}

		public Color ForeColor { get => State.ForeColor; set => State.ForeColor = value; }

		public Color BackColor => State.BackColor;

		public Font Font { get => State.Font; set => State.Font = value; }

		public int CurrentFontIndex => State.CurrentFontIndex;

		public PaddingEx Padding => State.Padding;

		public int TextAngle => State.TextAngle;

		public WrapMode WrapMode => State.WrapMode;

		public bool EnableKinsoku => State.EnableKinsoku;

		public TextAlignment TextAlignment => State.TextAlignment;

		public VerticalTextAlignment VerticalTextAlignment => State.VerticalTextAlignment;

		public bool RightToLeft => State.RightToLeft;

		public float CharacterSpacing => State.CharacterSpacing;

		public float LineSpacing => State.LineSpacing;

		public bool VerticalText => State.VerticalText;

		public float ScaleX => State.ScaleX;
	}
}
