/*
 * Converts sizes, points and images laid out for 96 DPI into pixels for the resolution read once
 * at startup, and also scales values by a given factor. The 96-based helpers work through inches:
 * a value is divided by 96, multiplied by the stored DPI and rounded. Every conversion therefore
 * shares the one _dpi value filled in by the static constructor.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
	internal static class DpiScaling
	{
		private const float DefaultDpi = 96f;

		/// <summary>
		/// Filled once by the static constructor. X and Y are kept separate because horizontal and
		/// vertical resolution can differ.
		/// </summary>
		private static PointF _dpi;

		public static float DpiX => _dpi.X;

		public static float DpiY => _dpi.Y;

		public static SizeF ScalingFactor => new SizeF(_dpi.X / 96f, _dpi.Y / 96f);

		public static bool FactorIsOne => _dpi.X == 96f && _dpi.Y == 96f;

		static DpiScaling()
		{
			// The 1x1 bitmap only serves to obtain a Graphics whose DpiX and DpiY are read, and
			// both are disposed right after.
			using (Bitmap bitmap = new Bitmap(1, 1))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					_dpi.X = graphics.DpiX;
					_dpi.Y = graphics.DpiY;
				}
			}
		}

		public static int InchesToPixelsX(float inchesX)
		{
			return (int)Math.Round((float)(inchesX * _dpi.X));
		}

		/// <summary>
		/// At 144 DPI, 100 becomes 100 / 96 ≈ 1.042 inches, and 1.042 × 144 gives 150 pixels.
		/// </summary>
		public static int ScaleToCurrentDpiX(int widthAt96Pdi)
		{
			return InchesToPixelsX((float)widthAt96Pdi / 96f);
		}

		public static int InchesToPixelsY(float inchesY)
		{
			return (int)Math.Round((float)(inchesY * _dpi.Y));
		}

		public static int ScaleToCurrentDpiY(int heightAt96Pdi)
		{
			return InchesToPixelsY((float)heightAt96Pdi / 96f);
		}

		public static Size ScaleToCurrentDpi(this Size size)
		{
			return new Size(ScaleToCurrentDpiX(size.Width), ScaleToCurrentDpiY(size.Height));
		}

		public static Point ScaleToCurrentDpi(this Point point)
		{
			return new Point(ScaleToCurrentDpiX(point.X), ScaleToCurrentDpiY(point.Y));
		}

		public static Size Scale(this Size size, SizeF scalingFactor)
		{
			return new Size((int)Math.Round((float)((float)size.Width * scalingFactor.Width)), (int)Math.Round((float)((float)size.Height * scalingFactor.Height)));
		}

		public static int Scale(this int length, float scalingFactor)
		{
			return (int)Math.Round((float)((float)length * scalingFactor));
		}

		public static Bitmap ScaleToCurrentDpi(this Image image, Size sizeAt96Dpi)
		{
			return new Bitmap(image, ScaleToCurrentDpi(sizeAt96Dpi));
		}

		public static void ScaleImageToCurrentDpi(this HoverButton button)
		{
			// The image's present pixel size is taken as its 96-DPI size, so a second call scales
			// the already scaled image again.
			if (!FactorIsOne && button.Image != null)
			{
				button.Image = (Bitmap)button.Image.ScaleToCurrentDpi(button.Image.Size);
			}
		}

		public static SizeF GetScaleFactor(this ContainerControl containerControl, SizeF initialScaleDimensions)
		{
			return new SizeF(containerControl.CurrentAutoScaleDimensions.Width / initialScaleDimensions.Width, containerControl.CurrentAutoScaleDimensions.Height / initialScaleDimensions.Height);
		}
	}
}
