using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	/// <include file='Doc/PaletteEntry.xml' path='doc/type[@name="PaletteEntry"]/*'/>
	public struct PaletteEntry
	{
		/// <summary>
		/// Constant that is used for non-hatch styles, allows determine hatch style val of this entry
		/// </summary>
		const byte NonHatchStyle = 255;

		/// <summary>
		/// Constant that is used for empty entry, allows determine hatch style val of this entry
		/// </summary>
		const byte EmptyHatchStyle = 254;

		/// <summary>
		/// Represents not hatch entry
		/// </summary>
		public static readonly PaletteEntry Empty = new PaletteEntry(EmptyHatchStyle);

		/// <summary>
		/// Solid color, which is used for filling
		/// </summary>
		public readonly Color Color;

		/// <summary>
		/// Hatch style, which is used for filling. In case of non hatch brush is set, filed have value of 255
		/// </summary>
		public readonly byte HatchStyle;

		/// <summary>
		/// Constructor for solid brush
		/// </summary>
		/// <param name="color">Color of solid brush</param>
		public PaletteEntry(Color color)
		{
			Color = color;
			// A HatchStyle of 255 marks a solid entry, and IsHatch excludes it.
			HatchStyle = NonHatchStyle;
		}

		/// <summary>
		/// Constructor for hatch brush
		/// </summary>
		/// <param name="style">Hatch brush style</param>
		public PaletteEntry(byte style)
		{
			// Hatch entries still carry a fixed red Color, and Empty shares that same Color.
			Color = Color.FromArgb(255, 255, 0, 0);
			HatchStyle = style;
		}

		/// <include file='Doc/PaletteEntry.xml' path='doc/member[@name="PaletteEntry.IsHatch"]/*'/>
		public bool IsHatch => HatchStyle != NonHatchStyle && HatchStyle != EmptyHatchStyle;

		/// <include file='Doc/PaletteEntry.xml' path='doc/member[@name="PaletteEntry.IsEmpty"]/*'/>
		public bool IsEmpty()
		{
			// An entry counts as empty only when both its HatchStyle is 254 and its Color is that
			// fixed red. Any value built with new PaletteEntry(254) is therefore empty.
			return Color == Empty.Color && HatchStyle == Empty.HatchStyle;
		}
	}
}
