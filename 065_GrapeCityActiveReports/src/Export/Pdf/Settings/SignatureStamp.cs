using System.Drawing;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Export.Pdf.Settings
{
	/// <summary>
	/// The visible stamp of a page PDF signature (<see cref="SigningInfo.Stamp"/>); rectangles in inches.
	/// </summary>
	public sealed class SignatureStamp
	{
		public VisibilityType VisibilityType { get; set; } = VisibilityType.Invisible;
		/// <summary> One-based page that holds the stamp. </summary>
		public int PageIndex { get; set; } = 1;
		public RectangleF Bounds { get; set; }
		public string Text { get; set; }
		public FontInfo Font { get; set; }
		public Color TextColor { get; set; } = Color.Black;
		public Alignment TextAlignment { get; set; } = Alignment.Right;
		public RectangleF TextRectangle { get; set; }
		public GrapeCity.Documents.Drawing.Image Image { get; set; }
		public Alignment ImageAlignment { get; set; } = Alignment.Right;
		public RectangleF ImageRectangle { get; set; }
	}
}
