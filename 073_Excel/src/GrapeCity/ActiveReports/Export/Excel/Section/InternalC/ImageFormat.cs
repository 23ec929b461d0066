using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>How a picture goes into the sheet: its frame line and fill, its link and its bounds.</summary>
	internal sealed class ImageFormat
	{
		public Color LineColor { get; set; }
		public PenStyles LineStyle { get; set; }
		public short LineWidth { get; set; }
		public bool HasBackColor { get; set; }
		public Color BackColor { get; set; }
		public string Hyperlink { get; set; }
		/// <summary>Bounds of the picture control (set when the picture lies in one).</summary>
		public bool HasOutBounds { get; set; }
		public RectangleF OutBounds { get; set; }
		/// <summary>Bounds of the image itself.</summary>
		public RectangleF ImageBounds { get; set; }
	}
}
