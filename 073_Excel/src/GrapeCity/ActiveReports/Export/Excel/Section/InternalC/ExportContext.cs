using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>
	/// The Excel export's drawing state while it walks a page's canvas items: colours, font (from the page's font
	/// table, resolved to an installed family by the document's font resolver), alignment, pen, the clip region with
	/// its stack, and the section and control that the items belong to.
	/// </summary>
	internal sealed class ExportContext
	{
		private readonly IFilteredPage _page;
		private readonly IFontResolver _fontResolver;
		private readonly GrapeCity.ActiveReports.Drawing.IFontNameResolver _fontNameResolver;
		private readonly Stack<RectangleF?> _clipStack = new Stack<RectangleF?>();
		private RectangleF? _clip;

		public ExportContext(IFilteredPage page, IFontResolver fontResolver, CompatibilityModes compatibilityMode)
		{
			_page = page;
			_fontResolver = fontResolver;
			Reset();
		}

		/// <summary>
		/// The drawing state of the RTF export, whose font names go through the export's font name resolver.
		/// </summary>
		public ExportContext(IFilteredPage page, GrapeCity.ActiveReports.Drawing.IFontNameResolver fontNameResolver)
		{
			_page = page;
			_fontNameResolver = fontNameResolver;
			Reset();
			Font = RtfEvaluationFont;
		}

		/// <summary>
		/// The font that the RTF export adds to its font table after the document's fonts for an evaluation page's
		/// notice (it selects it by that index, past the page's own fonts) and lays the notice out in.
		/// </summary>
		private static readonly Font RtfEvaluationFont = new Font("Arial", 8f);

		/// <summary>
		/// Back to the state a page starts with (the section and control stay): the drawing canvas records a state item
		/// only where it differs from this state (black on opaque white, as the document's render state starts).
		/// </summary>
		public void Reset()
		{
			ForeColor = Color.Black;
			BackColor = Color.White;
			BackStyleTransparent = false;
			Font = null;
			TextAlignment = TextAlignment.Left;
			VerticalTextAlignment = VerticalTextAlignment.Top;
			TextAngle = 0;
			PenThickness = 1;
			PenStyle = PenStyles.Solid;
			RightToLeft = false;
			VerticalText = false;
			CharacterSpacing = 0;
			LineSpacing = 0;
			ScaleX = 1f;
			Padding = new PaddingEx(0, 0, 0, 0);
			_clip = null;
			_clipStack.Clear();
		}

		public Color ForeColor { get; set; }
		public Color BackColor { get; set; }
		public bool BackStyleTransparent { get; set; }
		public Font Font { get; set; }
		public TextAlignment TextAlignment { get; set; }
		public VerticalTextAlignment VerticalTextAlignment { get; set; }
		public int TextAngle { get; set; }
		public short PenThickness { get; set; }
		public PenStyles PenStyle { get; set; }
		public bool PenStyleTransparent => PenStyle == PenStyles.Transparent;
		public bool RightToLeft { get; set; }
		public bool VerticalText { get; set; }
		public float CharacterSpacing { get; set; }
		public float LineSpacing { get; set; }
		public float ScaleX { get; set; }
		public PaddingEx Padding { get; set; }
		public bool EnableKinsoku { get; set; }
		public TextJustify TextJustify { get; set; }
		public WrapMode WrapMode { get; set; }
		public Border Border { get; set; }

		public ControlType ControlType { get; set; }
		public string ControlName { get; set; }
		public SectionType SectionType { get; set; }
		public string SectionName { get; set; }

		public bool IsClipActive => _clip.HasValue;

		public RectangleF ClipRect => _clip ?? RectangleF.Empty;

		public void IntersectClipRect(RectangleF rect) => _clip = _clip.HasValue ? RectangleF.Intersect(_clip.Value, rect) : rect;

		public void PushClipRect() => _clipStack.Push(_clip);

		public void PopClipRect() => _clip = _clipStack.Count > 0 ? _clipStack.Pop() : null;

		public void SelectFont(short fontIndex) => Font = _fontNameResolver != null && fontIndex >= _page.Fonts.Count ? RtfEvaluationFont : _page.Fonts[fontIndex];

		/// <summary>
		/// Puts the family that the font resolver finds for the current font in its place (the font is kept when the
		/// resolver finds none).
		/// </summary>
		public void ResolveCurrentFontFamilyName()
		{
			var font = Font;
			if (_fontNameResolver != null)
			{
				var family = font == null ? null : _fontNameResolver.GetFontFamily(font.Name);
				if (!string.IsNullOrEmpty(family) && family != font.Name)
					Font = new Font(family, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
				return;
			}
			var fonts = font == null ? null : _fontResolver?.GetFonts(font.Name, font.Bold, font.Italic);
			if (fonts == null || fonts.Count == 0 || fonts[0].FontFamilyName == font.Name)
				return;
			Font = new Font(fonts[0].FontFamilyName, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
		}
	}
}
