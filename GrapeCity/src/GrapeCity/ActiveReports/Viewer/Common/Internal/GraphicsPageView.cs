using System;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	public abstract class GraphicsPageView : PageView, IGraphicsRenderer
	{
		/// <summary> Gets the screen resolution available to the document views. </summary>
		public static System.Drawing.PointF ScreenResolution => GraphicsUnits.ScreenResolution;

		protected GraphicsPageView(DeviceKind device) : base(device)
		{
		}

		public abstract void Render(System.Drawing.Graphics graphics);

		/// <summary> Creates a cachable copy of the view in the requested format. </summary>
		public override CachedPageView AsCachable(CacheFormat format)
		{
			switch (format)
			{
				case CacheFormat.Bitmap:
					return new BitmapPageView(this, ScreenResolution);
				case CacheFormat.Metafile:
					return new MetafilePageView(this);
				default:
					throw new NotImplementedException("Caching for this format is not implemented");
			}
		}
	}
}
