/*
 * Turns a graphics-drawn page view into a cached copy, wrapping it as a metafile or as a bitmap at
 * the display's resolution, depending on the requested format.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class GraphicsPageView : PageView
	{
		public static PointF ScreenResolution => DisplayMetrics.ScreenResolution;

		protected GraphicsPageView(DeviceKind device) : base(device)
		{
		}

		public override CachedPageView AsCachable(CacheFormat format)
		{
			switch (format)
			{
				case CacheFormat.Metafile:
					return new MetafilePageView(this);
				case CacheFormat.PixMap:
					return new BitmapPageView(this, ScreenResolution);
				default:
					// Any other format throws rather than returning null.
					throw new NotImplementedException("Caching for this format is not implemented");
			}
		}
	}
}
