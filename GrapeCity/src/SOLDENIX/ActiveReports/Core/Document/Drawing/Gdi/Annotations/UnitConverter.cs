/*
 * Converts between inches and device units by multiplying by a dots-per-inch factor from one of
 * three sources: the DeviceResolution values, a Graphics object's DpiX and DpiY, or a fixed 100
 * units per inch when printing is true. DeviceToInches divides by DeviceResolution, so it inverts
 * only the overloads that take neither a Graphics nor a printing flag. The annotation renderers
 * use the Graphics overloads, so on screen their output follows the target's DPI.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using GrapeCity.ActiveReports.Document.Section.Annotations;

	internal class UnitConverter
	{
		protected const float printingDeviceXAndY = 100f;

		public static RectangleF InchesToDevice(RectangleF rectIn)
		{
			// Converting the edges with FromLTRB gives the same width and height as scaling the
			// size, because the scale is linear.
			return RectangleF.FromLTRB(rectIn.X * DeviceResolution.DotsPerInchX, rectIn.Y * DeviceResolution.DotsPerInchY, rectIn.Right * DeviceResolution.DotsPerInchX, rectIn.Bottom * DeviceResolution.DotsPerInchY);
		}

		public static RectangleF InchesToDevice(Graphics gRef, RectangleF rectIn)
		{
			// The overloads that take a Graphics throw ArgumentNullException on null. The
			// exceptions are InchesToDeviceX and InchesToDeviceY, which fall back to
			// DeviceResolution.
			if (gRef == null)
			{
				throw new ArgumentNullException("gRef");
			}
			return RectangleF.FromLTRB(rectIn.X * (float)gRef.DpiX, rectIn.Y * (float)gRef.DpiY, rectIn.Right * (float)gRef.DpiX, rectIn.Bottom * (float)gRef.DpiY);
		}

		public static RectangleF InchesToDevice(RectangleF rectIn, bool printing)
		{
			return RectangleF.FromLTRB(rectIn.X * (printing ? 100f : DeviceResolution.DotsPerInchX), rectIn.Y * (printing ? 100f : DeviceResolution.DotsPerInchY), rectIn.Right * (printing ? 100f : DeviceResolution.DotsPerInchX), rectIn.Bottom * (printing ? 100f : DeviceResolution.DotsPerInchY));
		}

		public static RectangleF InchesToDevice(Graphics gRef, RectangleF rectIn, bool printing)
		{
			if (gRef == null)
			{
				throw new ArgumentNullException("gRef");
			}
			// With printing true, a rectangle at (0.5, 0.5) sized 1.5 by 2 inches becomes left 50,
			// top 50, right 200, bottom 250.
			return RectangleF.FromLTRB(rectIn.X * (printing ? 100f : ((float)gRef.DpiX)), rectIn.Y * (printing ? 100f : ((float)gRef.DpiY)), rectIn.Right * (printing ? 100f : ((float)gRef.DpiX)), rectIn.Bottom * (printing ? 100f : ((float)gRef.DpiY)));
		}

		public static PointF InchesToDevice(PointF ptIn, bool printing)
		{
			PointF empty = PointF.Empty;
			empty.X = ptIn.X * (printing ? 100f : DeviceResolution.DotsPerInchX);
			empty.Y = ptIn.Y * (printing ? 100f : DeviceResolution.DotsPerInchY);
			return empty;
		}

		public static PointF InchesToDevice(Graphics gRef, PointF ptIn, bool printing)
		{
			if (gRef == null)
			{
				throw new ArgumentNullException("gRef");
			}
			PointF empty = PointF.Empty;
			empty.X = ptIn.X * (printing ? 100f : ((float)gRef.DpiX));
			empty.Y = ptIn.Y * (printing ? 100f : ((float)gRef.DpiY));
			return empty;
		}

		public static int InchesToDevice(float floatVal, bool printing)
		{
			// Convert.ToInt32 rounds half to even. When printing, 0.125 inch gives 12.5 and then
			// 12, not 13.
			return Convert.ToInt32(floatVal * (printing ? 100f : DeviceResolution.DotsPerInchX));
		}

		public static PointF InchesToDevice(PointF ptIn)
		{
			PointF empty = PointF.Empty;
			empty.X = ptIn.X * DeviceResolution.DotsPerInchX;
			empty.Y = ptIn.Y * DeviceResolution.DotsPerInchY;
			return empty;
		}

		public static PointF DeviceToInches(PointF ptIn)
		{
			PointF empty = PointF.Empty;
			empty.X = ptIn.X / DeviceResolution.DotsPerInchX;
			empty.Y = ptIn.Y / DeviceResolution.DotsPerInchY;
			return empty;
		}

		public static RectangleF DeviceToInches(RectangleF rectIn)
		{
			return RectangleF.FromLTRB(rectIn.X / DeviceResolution.DotsPerInchX, rectIn.Y / DeviceResolution.DotsPerInchY, rectIn.Right / DeviceResolution.DotsPerInchX, rectIn.Bottom / DeviceResolution.DotsPerInchY);
		}

		public static float InchesToDeviceY(Graphics gRef, float floatVal, bool printing)
		{
			if (gRef == null)
			{
				// Without a Graphics, the screen factor comes from DeviceResolution; printing
				// still uses 100.
				return floatVal * (printing ? 100f : DeviceResolution.DotsPerInchY);
			}
			return floatVal * (printing ? 100f : ((float)gRef.DpiY));
		}

		public static float InchesToDeviceX(Graphics gRef, float floatVal, bool printing)
		{
			if (gRef == null)
			{
				return floatVal * (printing ? 100f : DeviceResolution.DotsPerInchX);
			}
			return floatVal * (printing ? 100f : ((float)gRef.DpiX));
		}
	}
}
