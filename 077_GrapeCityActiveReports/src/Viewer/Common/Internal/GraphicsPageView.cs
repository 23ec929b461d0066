using System.ComponentModel;
using System.Drawing;

using GrapeCity.ActiveReports.Common.Tools;
using GrapeCity.ActiveReports.Viewer.Common.Rendering;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Internal interface. Not intended to be used directly neither from source code nor in XAML.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class GraphicsPageView : PageView, IGraphicsRenderer
	{
		/// <summary>
		/// Screen resolution.
		/// </summary>
		public static PointF ScreenResolution => GraphicsExtensions.ScreenResolution;

		/// <summary>
		/// Renders the content using the specified graphics.
		/// </summary>
		/// <param name="graphics">Surface to render to.</param>
		public abstract void Render(Graphics graphics);

		protected GraphicsPageView(DeviceKind device)
			: base(device)
		{
		}

		/// <summary>
		/// Caches the report page view.
		/// </summary>
		/// <param name="format">The cache format.</param>
		/// <returns>Cached page view or <see langword="null"/>.</returns>
		public override CachedPageView AsCachable(CacheFormat format)
		{
			if (format == CacheFormat.Bitmap)
			{
				// Bitmap caching rasterises at the current screen resolution, so a bitmap cached
				// on one display is not rescaled for another.
				return new BitmapCachedPageView(this, ScreenResolution);
			}

			if (format == CacheFormat.Metafile)
			{
				return new MetafileCachedPageView(this);
			}

			// Any format other than Bitmap or Metafile throws rather than returning null.
			throw new System.NotImplementedException("Caching for this format is not implemented");
		}
	}
}
