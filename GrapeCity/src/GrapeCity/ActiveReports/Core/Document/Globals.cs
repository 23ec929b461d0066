/*
 * Static unit conversions between inches and document units (300 per inch), centimeters, device
 * pixels at a given dpi, and twips (1440 per inch), plus document version constants.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Document
{
	public static class Globals
	{
		/// <summary>
		/// Version 13.
		/// </summary>
		public const short DocumentVersion = 13;

		/// <summary>
		/// Version 12.
		/// </summary>
		public const short DocumentVersionAR63 = 12;

		/// <summary>
		/// Version 2.
		/// </summary>
		public const short DocumentVersionAR20 = 2;

		internal const short BookmarksVersion = 161;

		internal static float DocumentToInches(float fx)
		{
			return fx / 300f;
		}

		internal static float InchesToDocument(float fx)
		{
			return fx * 300f;
		}

		internal static float CentimetersToInches(float fx)
		{
			return fx / 2.54f;
		}

		internal static float InchesToCentimeters(float fx)
		{
			return fx * 2.54f;
		}

		/// <summary>
		/// Each edge is scaled separately, so a 1 by 1 inch rectangle at (0.5, 0.5) with 96 dpi
		/// becomes 96 by 96 at (48, 48).
		/// </summary>
		internal static RectangleF InchesToDevice(RectangleF rectIn, float dpiX, float dpiY)
		{
			return RectangleF.FromLTRB(rectIn.X * dpiX, rectIn.Y * dpiY, rectIn.Right * dpiX, rectIn.Bottom * dpiY);
		}

		internal static float InchesToDeviceX(float fx, float dpiX)
		{
			return fx * dpiX;
		}

		internal static float InchesToDeviceY(float fy, float dpiY)
		{
			return fy * dpiY;
		}

		/// <summary>
		/// Math.Round uses banker's rounding by default; 0.5 inch gives 720 twips.
		/// </summary>
		internal static int InchesToTwipsX(float fx)
		{
			return (int)Math.Round(fx * 1440f);
		}

		internal static int InchesToTwipsY(float fy)
		{
			return (int)Math.Round(fy * 1440f);
		}

		internal static float PixelToInchesX(float fx, float dpiX)
		{
			return fx / dpiX;
		}

		internal static float PixelToInchesY(float fy, float dpiY)
		{
			return fy / dpiY;
		}

		internal static float TwipsToInchesX(float fx)
		{
			// The result is rounded to four decimals, so 100 twips gives 0.0694 rather than
			// 0.069444.
			return (float)Math.Round(fx / 1440f, 4);
		}

		internal static float TwipsToInchesY(float fy)
		{
			return (float)Math.Round(fy / 1440f, 4);
		}

		internal static float TwipsToDeviceX(float fx, float dpiX)
		{
			return (fx * dpiX) / 1440f;
		}

		internal static float TwipsToDeviceY(float fy, float dpiY)
		{
			return (fy * dpiY) / 1440f;
		}

		/// <summary>
		/// Adding 0.5 before truncation rounds halves up for these non-negative inputs: 1000 twips
		/// at 96 dpi is 66.67 and becomes 67.
		/// </summary>
		internal static int TwipsToDeviceX(uint nX, float dpiX)
		{
			return (int)(((double)nX * dpiX) / 1440d + 0.5);
		}

		internal static int TwipsToDeviceY(uint nY, float dpiY)
		{
			return (int)(((double)nY * dpiY) / 1440d + 0.5);
		}
	}
}
