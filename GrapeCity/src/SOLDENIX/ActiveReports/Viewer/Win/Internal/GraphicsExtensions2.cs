/*
 * Graphics helpers: one switches a Graphics to twip units, and the other caches, on first read,
 * the DPI of a Graphics built on a 1×1 bitmap.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal static class GraphicsExtensions2
	{
		public static Graphics TwipsUnit(this Graphics a)
		{
			a.PageUnit = GraphicsUnit.Point;
			// Points scaled by 0.05 make one page unit equal 1/20 of a point, a twip; the same
			// Graphics is changed and returned, so calls can be chained.
			a.PageScale = 0.05f;
			return a;
		}

		public static PointF ScreenResolution
		{
			get
			{
				if (GraphicsExtensions2._screenResolution.IsEmpty)
				{
					using (Bitmap bitmap = new Bitmap(1, 1))
					{
						using (Graphics graphics = Graphics.FromImage(bitmap))
						{
							GraphicsExtensions2._screenResolution = new PointF(graphics.DpiX, graphics.DpiY);
						}
					}
				}
				return GraphicsExtensions2._screenResolution;
			}
		}

		private static PointF _screenResolution;
	}
}
