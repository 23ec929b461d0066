/*
 * Graphics helpers: one switches a Graphics to twip units, the other reads the screen DPI once
 * from a 1x1 bitmap and caches it.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal static class GraphicsUnits
	{
		public static Graphics TwipsUnit(this Graphics graphics)
		{
			graphics.PageUnit = GraphicsUnit.Point;
			// Points scaled by 1/20 make one page unit a twip, 1440 per inch.
			graphics.PageScale = 1 / 20f;
			return graphics;
		}

		private static PointF _screenResolution;
		public static PointF ScreenResolution
		{
			get
			{
				if (_screenResolution.IsEmpty)
				{
					using (var bitmap = new Bitmap(1, 1))
					{
						using (var gr = Graphics.FromImage(bitmap))
						{
							_screenResolution = new PointF(gr.DpiX, gr.DpiY);
						}
					}
				}
				return _screenResolution;
			}
		}
	}
}
