using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Fill settings for a cell: background color, fill pattern and pattern color.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IInteriorFormat
	{
		/// <summary>
		/// Gets or sets the interior's Color
		/// </summary>
		//Note: Excel sets this value at cell level, so in effect this property sets the Background color
		Color Color { get; set; }

		/// <summary>
		/// Gets or sets the interior color index according to XL color palette
		/// </summary>
		//Note: Excel sets this value at cell level, so in effect this property sets
		// the color index of the Background
		int ColorIndex { get; set; }
		/// <summary>
		/// NullableBool lets the flag stay unset.
		/// </summary>
		NullableBool InvertIfNegative { get; set; }

		/// <summary>
		/// Gets or sets the fill pattern
		/// </summary>
		GrapeCity.SharpCells.Pattern Pattern { get; set; }
		
		/// <summary>
		/// Gets or sets the pattern's color
		/// </summary>
		Color PatternColor { get; set; }
		/// <summary>
		/// Gets or sets the pattern's color index according to XL's palette
		/// </summary>
		int PatternColorIndex { get; set; }
	}
}
