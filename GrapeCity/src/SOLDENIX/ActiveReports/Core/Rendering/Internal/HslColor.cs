using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Provides helper methods darkening and lightning colors
    /// </summary>
    internal sealed class HslColor
	{
		#region Constants

		/// <summary>
		/// This uses an HLS scale of 0–240 with hue Undefined = 160 for greys.
		/// </summary>
		private const byte HLSMax = 240;
		private const byte RGBMax = 255;
		private const byte Undefined = 160;

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Lightens color according to lightenBy parameter. 
		/// User should ensure that <paramref name="lightenBy"/> is between 0 and 1
		/// </summary>
		/// <param name="color">Color to lighten</param>
		/// <param name="lightenBy">Determines the extent to which 
		/// the color should be lightened. Value can very between 
		/// 0 and 1, where 0 means no lightening, 1 means 
		/// maximum white color is returned.</param>
		public static Color LightenColor(Color color, float lightenBy)
		{
            var converter = new HslColor(color);
            return converter.LightenColor(lightenBy);
		}

		/// <summary>
		/// Darkens color according to lightenBy parameter. 
		/// User should ensure that <paramref name="darkenBy"/> is between 0 and 1
		/// </summary>
		/// <param name="color">Color to darken</param>
		/// <param name="darkenBy">Determines the extent to which 
		/// the color should be darkened. Value can very between 
		/// 0 and 1, where 0 means no change, 1 means 
		/// that black color is returned.</param>
		public static Color DarkenColor(Color color, float darkenBy)
		{
            var converter = new HslColor(color);
            return converter.DarkenColor(darkenBy);
		}

		#endregion

		#region Fields

		#region Public Properties

		public byte Hue => ToByte(hue);

        public byte Saturation => ToByte(saturation);

        public byte Luminance => ToByte(luminance);

        #endregion Public Properties

        #endregion Fields

		/// <summary>
		/// Constructs new instance of <see cref="HslColor"/>.
		/// </summary>
		/// <param name="color">Color value to convert to HSL.</param>
		/// <param name="adjustLuminance">If set to true luminance value is adjusted 
		/// to 0.33, if value is below it</param>
		public HslColor(Color color, bool adjustLuminance = false)
		{
			red = color.R;
			green = color.G;
			blue = color.B;

			RGBToHSL();

			// A value of 85 is about one third of 240 on the HLS scale.
			if (adjustLuminance && luminance < 85f)
			{
				luminance = 85f;
			}
		}

		#region Public Methods

		/// <summary>
		/// Lightens color according to lightenBy parameter. 
		/// User should ensure that <paramref name="lightenBy"/> is between 0 and 1
		/// </summary>
		/// <param name="lightenBy">Determines the extent to which 
		/// the color should be lightened. Value can very between 
		/// 0 and 1, where 0 means no lightening, 1 means 
		/// maximum white color is returned.</param>
		public Color LightenColor(float lightenBy)
		{
			if (lightenBy < 0 || lightenBy > 1)
				throw new ArgumentOutOfRangeException(nameof(lightenBy));

			// This moves luminance toward 240 by the given fraction; 0.5 on 100 gives 170.
			luminance += lightenBy * (HLSMax - luminance);
			HSLToRGB();
			return Color.FromArgb(RGBMax, red, green, blue);
		}

		/// <summary>
		/// Darkens color according to lightenBy parameter. 
		/// User should ensure that <paramref name="darkenBy"/> is between 0 and 1
		/// </summary>
		/// <param name="darkenBy">Determines the extent to which 
		/// the color should be darkened. Value can very between 
		/// 0 and 1, where 0 means no change, 1 means 
		/// that black color is returned.</param>
		public Color DarkenColor(float darkenBy)
		{
			if (darkenBy < 0 || darkenBy > 1)
				throw new ArgumentOutOfRangeException(nameof(darkenBy));

			luminance -= darkenBy * luminance;
			HSLToRGB();
			return Color.FromArgb(RGBMax, red, green, blue);
		}

		#endregion

		#region Private Methods

		private void RGBToHSL()
		{
			// Despite their names, maxColor holds the smallest channel and minColor the largest.
			int maxColor = Math.Min(red, Math.Min(green, blue));
			int minColor = Math.Max(red, Math.Max(green, blue));
			int colorsDiff = minColor - maxColor;
			int colorsSum = minColor + maxColor;
			// Rounded integer division maps a channel sum of 0–510 to 0–240; white, 510, gives
			// 240.
			luminance = (colorsSum * HLSMax + RGBMax) / (RGBMax + RGBMax);
			if (minColor == maxColor)
			{
				saturation = 0;
				hue = Undefined;
			}
			else
			{
				saturation =
					luminance <= (HLSMax / 2)
						? ((colorsDiff * HLSMax) + (colorsSum / 2)) / colorsSum
						: ((colorsDiff * HLSMax) + ((RGBMax + RGBMax - colorsSum) / 2)) / (RGBMax + RGBMax - colorsSum);

				float rDelta = (((minColor - red) * (HLSMax / 6)) + (colorsDiff / 2)) / colorsDiff;
				float gDelta = (((minColor - green) * (HLSMax / 6)) + (colorsDiff / 2)) / colorsDiff;
				float bDelta = (((minColor - blue) * (HLSMax / 6)) + (colorsDiff / 2)) / colorsDiff;
				if (red == minColor)
					hue = bDelta - gDelta;
				else if (green == minColor)
					hue = (HLSMax / 3) + rDelta - bDelta;
				else
					hue = ((HLSMax / 3) * 2) + gDelta - rDelta;
				if (hue < 0)
					hue += HLSMax;
				if (hue > HLSMax)
					hue -= HLSMax;
			}
		}

		private void HSLToRGB()
		{
			// The byte-rounded properties are used here, but green reads the raw hue, so channels
			// may round differently.
			if (Saturation == 0)
			{
				red = green = blue = ToByte(Luminance * RGBMax / HLSMax);
			}
			else
			{
				float temp2;

				if (Luminance <= (HLSMax / 2))
					temp2 = (Luminance * (HLSMax + Saturation) + (HLSMax / 2)) / HLSMax;
				else
					temp2 = Luminance + Saturation - (Luminance * Saturation + (HLSMax / 2)) / HLSMax;
				float temp1 = (2f * Luminance) - temp2;

				red = GetRGBValue(temp1, temp2, Hue + HLSMax / 3);
				green = GetRGBValue(temp1, temp2, hue);
				blue = GetRGBValue(temp1, temp2, Hue - HLSMax / 3);
			}
		}

		private static byte GetRGBValue(float n1, float n2, float hue)
		{
			if (hue < 0)
				hue += HLSMax;
			else if (hue > HLSMax)
				hue -= HLSMax;
			float result;
			if (hue < HLSMax / 6f)
				result = (n1 + (((n2 - n1) * hue + (HLSMax / 12f)) / (HLSMax / 6f)));
			else if (hue < HLSMax / 2f)
				result = (n2);
			else
				result = hue < ((HLSMax * 2) / 3f)
							 ? (n1 + (((n2 - n1) * (((HLSMax * 2) / 3f) - hue) + (HLSMax / 12f)) / (HLSMax / 6f)))
							 : (n1);
			// Only the upper bound is clamped before scaling back to 0–255.
			if (result > HLSMax)
				result = HLSMax;
			return (byte)((result * RGBMax + (HLSMax / 2f)) / HLSMax);
		}

		private static byte ToByte(double val)
		{
            return Convert.ToByte(System.Math.Round(val));
		}

        #endregion Private Methods

        #region Private Fields

        private byte red, green, blue;
        private float hue, luminance, saturation;

        #endregion
    }
}
