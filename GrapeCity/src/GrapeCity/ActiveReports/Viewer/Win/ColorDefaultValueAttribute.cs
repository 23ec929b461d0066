/*
 * A DefaultValue attribute that hands the color name to the base but builds a Color from it on
 * every read of Value, so callers get a Color rather than the string.
 */
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using System.Drawing;
using GcColor = GrapeCity.Viewer.Common.Color;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	internal class ColorDefaultValueAttribute : System.ComponentModel.DefaultValueAttribute
	{
		public ColorDefaultValueAttribute(string colorName)
			: this(-1, colorName)
		{
		}

		public ColorDefaultValueAttribute(int alpha, string colorName)
			: base(colorName)
		{
			this._alpha = alpha;
			this._colorName = colorName;
		}

		public override object Value
		{
			get
			{
				if (string.IsNullOrEmpty(this._colorName))
				{
					GcColor transparent = GcColor.Transparent;
					return transparent.ToSystem();
				}
				Color color = Color.FromName(this._colorName);
				if (color == Color.Transparent)
				{
					GcColor transparent = GcColor.Transparent;
					return transparent.ToSystem();
				}
				// An alpha from 0 to 255 replaces the named color's alpha, so (128, "Red") gives
				// ARGB 128,255,0,0. The default of -1 rebuilds the color from RGB alone as an
				// opaque, unnamed color.
				return (this._alpha >= 0 && this._alpha <= 255) ? Color.FromArgb(this._alpha, color) : Color.FromArgb((int)color.R, (int)color.G, (int)color.B);
			}
		}

		private readonly int _alpha;

		private readonly string _colorName;
	}
}
