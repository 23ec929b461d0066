using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	// Written for the build: declared nowhere; from its caller (the interactivity pane scales its 16 px icons by the screen DPI).
	internal static class ScreenResolutionHelper
	{
		/// <summary>
		/// The screen's horizontal (X) and vertical (Y) resolution in dots per inch.
		/// </summary>
		public static PointF ScreenResolution
		{
			get
			{
				using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
					return new PointF(g.DpiX, g.DpiY);
			}
		}
	}
}
