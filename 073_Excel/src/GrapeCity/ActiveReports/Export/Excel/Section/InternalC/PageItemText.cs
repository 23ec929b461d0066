using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>A text of the page: the cell's value.</summary>
	internal sealed class PageItemText : PageItem
	{
		private Color _hardBackColor = Color.Empty;

		public PageItemText(RectangleF bounds, ExportContext context, string text, string hyperlink, bool isTextMultiline, TextInfoItem textInfo)
			: this(bounds, new PageItemStyle(context), text, hyperlink, isTextMultiline, textInfo)
		{
			// A text wholly outside the clip region is not shown.
			IsTextClipped = context.IsClipActive && !context.ClipRect.IntersectsWith(bounds) && bounds.Width > 0 && bounds.Height > 0;
		}

		public PageItemText(RectangleF bounds, PageItemStyle style, string text, string hyperlink, bool isTextMultiline, TextInfoItem textInfo)
			: base(bounds, style)
		{
			Text = text ?? string.Empty;
			Hyperlink = hyperlink;
			IsTextMultiline = isTextMultiline;
			TextInfo = textInfo;
		}

		public string Text { get; }

		public string Hyperlink { get; }

		public bool IsTextMultiline { get; }

		public TextInfoItem TextInfo { get; }

		public bool IsTextClipped { get; }

		/// <summary>The colour of a filled rectangle that the text stood on (it takes the rectangle's place).</summary>
		public Color HardBackColor
		{
			get => _hardBackColor;
			set => _hardBackColor = value;
		}

		public bool HasHardBackColor => _hardBackColor != Color.Empty;

		public override bool IsTextRecord => true;
	}
}
