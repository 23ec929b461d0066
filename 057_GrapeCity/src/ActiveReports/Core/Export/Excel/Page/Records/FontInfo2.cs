using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (CellRange2.SetFont, SetLine): the font a cell range is given, FontStyle being the
	/// font's name as the cell font takes it.
	/// </summary>
	internal sealed class FontInfo2
	{
		public Color Color { get; set; }

		public string FontStyle { get; set; }

		public double Size { get; set; }

		public bool Bold { get; set; }

		public bool Italic { get; set; }

		public bool Underline { get; set; }

		public bool DoubleUnderline { get; set; }

		public bool Strikethrough { get; set; }
	}
}
