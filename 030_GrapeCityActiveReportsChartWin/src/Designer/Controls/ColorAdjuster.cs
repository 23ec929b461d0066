// Written from its caller, YaPanel, which greys its gradient when disabled: a colour whose saturation can be
// changed while its hue, lightness and alpha are kept (HSL model).
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	internal sealed class ColorAdjuster
	{
		private Color currentColor = Color.Empty;

		public Color CurrentColor
		{
			get { return currentColor; }
			set { currentColor = value; }
		}

		/// <summary>
		/// The saturation of the current colour, 0 (grey) to 1; setting it rebuilds the colour from the same hue and
		/// lightness.
		/// </summary>
		public float Saturation
		{
			get { return currentColor.GetSaturation(); }
			set
			{
				float saturation = Math.Max(0f, Math.Min(1f, value));
				currentColor = FromHsl(currentColor.A, currentColor.GetHue(), saturation, currentColor.GetBrightness());
			}
		}

		private static Color FromHsl(int alpha, float hue, float saturation, float lightness)
		{
			if (saturation == 0f)
			{
				int grey = ToByte(lightness);
				return Color.FromArgb(alpha, grey, grey, grey);
			}
			float q = lightness < 0.5f ? lightness * (1f + saturation) : lightness + saturation - lightness * saturation;
			float p = 2f * lightness - q;
			float h = hue / 360f;
			return Color.FromArgb(alpha, ToByte(HueToRgb(p, q, h + 1f / 3f)), ToByte(HueToRgb(p, q, h)), ToByte(HueToRgb(p, q, h - 1f / 3f)));
		}

		private static float HueToRgb(float p, float q, float t)
		{
			if (t < 0f)
				t += 1f;
			if (t > 1f)
				t -= 1f;
			if (t < 1f / 6f)
				return p + (q - p) * 6f * t;
			if (t < 0.5f)
				return q;
			if (t < 2f / 3f)
				return p + (q - p) * (2f / 3f - t) * 6f;
			return p;
		}

		private static int ToByte(float value)
		{
			return (int)Math.Round(Math.Max(0f, Math.Min(1f, value)) * 255f);
		}
	}
}
