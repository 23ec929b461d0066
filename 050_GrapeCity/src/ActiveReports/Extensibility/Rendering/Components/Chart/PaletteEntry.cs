using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	/// <summary>
	/// An entry in a Chart DataPoint palette entry implementation that can hold a color or a hatch entry
	/// </summary>
	public struct PaletteEntry
	{
		/// <summary>
		/// Hatch style value when not in use
		/// </summary>
		private const byte NonHatchStyle = 255;

		/// <summary>
		/// Hatch style value that results in no visible marking being rendered
		/// </summary>
		private const byte EmptyHatchStyle = 254;

		/// <summary>
		/// Color value of this entry
		/// </summary>
		public readonly Color Color;

		/// <summary>
		/// Hatch style value of this entry
		/// </summary>
		public readonly byte HatchStyle;

		/// <summary>
		/// Convenient constructor so we don't have to keep writing HatchStyle = NonHatchStyle
		/// </summary>
		/// <param name="color">Color value of the entry.</param>
		public PaletteEntry(Color color)
		{
			// A plain color entry uses the reserved value 255 as its hatch style, so IsHatch is
			// false.
			this.Color = color;
			this.HatchStyle = NonHatchStyle;
		}

		/// <summary>
		/// Convenient constructor for a hatch entry; the color is set to red
		/// </summary>
		/// <param name="style">Hatch style value of the entry.</param>
		public PaletteEntry(byte style)
		{
			// A hatch entry always carries opaque red as its color, whatever the style.
			this.Color = Color.FromArgb(255, 255, 0, 0);
			this.HatchStyle = style;
		}

		/// <summary>
		/// True if IsHatch is used.
		/// </summary>
		public bool IsHatch => this.HatchStyle != NonHatchStyle && this.HatchStyle != EmptyHatchStyle;

		/// <summary>
		/// Returns true if a palette entry has no visible content - i.e. is just a color or an instruction not to render an empty hatch style
		/// </summary>
		public bool IsEmpty()
		{
			// Both fields must match Empty. A hatch of 254 with any color other than opaque red is
			// not empty.
			return this.Color == Empty.Color && this.HatchStyle == Empty.HatchStyle;
		}

		/// <summary>
		/// An empty entry
		/// </summary>
		public static readonly PaletteEntry Empty = new PaletteEntry(EmptyHatchStyle);
	}
}
