/*
 * Converts pixel values given at 96 DPI into pixels at a DPI that the static constructor reads
 * once from a Graphics made on a 1×1 bitmap; the DPI is never refreshed after that. Other methods
 * scale sizes and ints by any factor, rounding each result to the nearest int with Math.Round.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal static class DpiScaling
	{
		static DpiScaling()
		{
			using (Bitmap bitmap = new Bitmap(1, 1))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					DpiScaling._dpi = new PointF(graphics.DpiX, graphics.DpiY);
				}
			}
		}

		public static float DpiX
		{
			get
			{
				return DpiScaling._dpi.X;
			}
		}

		public static float DpiY
		{
			get
			{
				return DpiScaling._dpi.Y;
			}
		}

		public static SizeF ScalingFactor
		{
			get
			{
				return new SizeF(DpiScaling._dpi.X / 96f, DpiScaling._dpi.Y / 96f);
			}
		}

		public static int InchesToPixelsX(float inches)
		{
			return (int)Math.Round((double)(inches * DpiScaling._dpi.X));
		}

		public static int ScaleToCurrentDpiX(int x)
		{
			// x is turned into inches at 96 per inch, then back into pixels at the captured DPI:
			// at 144 DPI, 100 becomes 100 / 96 × 144 = 150.
			return DpiScaling.InchesToPixelsX((float)x / 96f);
		}

		public static int InchesToPixelsY(float inches)
		{
			return (int)Math.Round((double)(inches * DpiScaling._dpi.Y));
		}

		public static int ScaleToCurrentDpiY(int x)
		{
			return DpiScaling.InchesToPixelsY((float)x / 96f);
		}

		public static Size ScaleToCurrentDpi(this Size a)
		{
			return new Size(DpiScaling.ScaleToCurrentDpiX(a.Width), DpiScaling.ScaleToCurrentDpiY(a.Height));
		}

		public static Point ScaleToCurrentDpi(this Point a)
		{
			return new Point(DpiScaling.ScaleToCurrentDpiX(a.X), DpiScaling.ScaleToCurrentDpiY(a.Y));
		}

		public static Size Scale(this Size a, SizeF b)
		{
			return new Size((int)Math.Round((double)((float)a.Width * b.Width)), (int)Math.Round((double)((float)a.Height * b.Height)));
		}

		public static int Scale(this int a, float b)
		{
			return (int)Math.Round((double)((float)a * b));
		}

		/// <summary>
		/// Returns a new Bitmap resampled to the scaled size, which the caller must dispose.
		/// </summary>
		public static Bitmap ScaleToCurrentDpi(this Image a, Size b)
		{
			return new Bitmap(a, b.ScaleToCurrentDpi());
		}

		public static SizeF GetScaleFactor(this ContainerControl a, SizeF b)
		{
			// Ratio of the container's current auto-scale dimensions to b per axis, so 144 over 96
			// gives 1.5; a zero in b yields infinity.
			return new SizeF(a.CurrentAutoScaleDimensions.Width / b.Width, a.CurrentAutoScaleDimensions.Height / b.Height);
		}

		private const float DefaultDpi = 96f;

		private static PointF _dpi;
	}
}
