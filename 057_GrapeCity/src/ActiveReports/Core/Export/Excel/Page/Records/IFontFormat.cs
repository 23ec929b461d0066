using System;
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Font settings for a format; Index ties the font to its slot in the workbook font table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IFontFormat
	{
		/// <summary>
		/// Gets or sets the Cell's ground
		/// </summary>
		GrapeCity.SharpCells.Background Background { get; set; }

		/// <summary>
		/// NullableBool lets a flag stay unset instead of being forced to true or false.
		/// </summary>
		NullableBool Bold { get; set; }

		/// <summary>
		/// Gets or sets the font's color
		/// </summary>
		Color Color { get; set; }

		/// <summary>
		/// Gets or sets the font's color index according to XL palette
		/// </summary>
		int ColorIndex { get; set; }
		/// <summary>
		/// Gets or sets the font style
		/// </summary>
		string FontStyle { get; set; }
		NullableBool Italic { get; set; }
		NullableBool OutlineFont { get; set; }
		NullableBool Shadow { get; set; }
		/// <summary>
		/// Gets or sets the font size
		/// </summary>
		double Size { get; set; }
		NullableBool Strikethrough { get; set; }
		NullableBool Subscript { get; set; }
		NullableBool Superscript { get; set; }
		/// <summary>
		/// Gets or sets the underline style
		/// </summary>
		GrapeCity.SharpCells.UnderlineStyle Underline { get; set; }
		/// <summary>
		/// Position of this font in the workbook font table.
		/// </summary>
		int Index { get; }
		/// <summary>
		/// Points this format at another font slot instead of editing the shared font.
		/// </summary>
		void Rebind(int index);
	}
}
