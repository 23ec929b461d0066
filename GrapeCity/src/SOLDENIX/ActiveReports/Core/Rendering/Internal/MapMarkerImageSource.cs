using System;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// This class is an implementation of the top-level map marker image features. The Lazy
	/// fields are defined by the consumers of this class, which know how to find the correct
	/// images for any given scenario--this class only couples features together.
	/// </summary>
	internal sealed class MapMarkerImageSource : IMapMarkerImage
	{
		private readonly Lazy<GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo> _image;
		private readonly Color _transparentColor;
		private MapImageResizeMode _resizeMode;
		/// <summary>
		/// Only the image lookup is deferred; the transparent colour and resize mode are resolved
		/// immediately, so a bad colour string fails here rather than on first draw.
		/// </summary>
		public MapMarkerImageSource(IMapImageLocator imageLocator, ImageSource source, string mimeType, object value,
			string transparentColor, MapImageResizeMode resizeMode)
		{
			if (imageLocator == null)
			{
				throw new ArgumentNullException(nameof(imageLocator));
			}

			_transparentColor = transparentColor.ToColor();
			_image = new Lazy<GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo>(() => InitializeImageInfo(imageLocator, source, mimeType, value));
			ResizeMode = resizeMode;
		}

		/// <summary>
		/// The first read runs the locator, and the result is cached, null included.
		/// </summary>
		public GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo Image
		{
			get
			{
				return _image.Value;
			}
		}

		public Color TransparentColor
		{
			get
			{
				return _transparentColor;
			}
		}

		public MapImageResizeMode ResizeMode
		{
			get
			{
				return _resizeMode;
			}

			private set
			{
				_resizeMode = value;
			}
		}

		/// <summary>
		/// Returns null both when the locator finds nothing and when it finds an entry without a
		/// stream, so callers see a single "no image" result.
		/// </summary>
		private static GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo InitializeImageInfo(IMapImageLocator imageLocator, ImageSource source,
			string mimeType, object value)
		{
			GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo info = imageLocator.GetImageInfo(source, mimeType, value);
			if (info == null || info.Stream == null)
			{
				return null;
			}

			return info;
		}
	}
}
