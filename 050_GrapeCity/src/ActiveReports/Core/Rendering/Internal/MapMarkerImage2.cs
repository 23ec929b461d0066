/*
 * Describes a marker image whose data is fetched on demand. The constructor does its cheap work at
 * once: it checks the locator and parses the transparent color. The image lookup itself is wrapped
 * in a Lazy and runs on the first Image read. ResizeMode is fixed at construction.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// The description of marker image.
	/// </summary>
	internal sealed class MapMarkerImage2 : IMapMarkerImage
	{
		private readonly Lazy<ImageInfo> _image;
		private readonly Color _transparentColor;
		private MapImageResizeMode _resizeMode;

		public MapMarkerImage2(IMapImageLocator imageLocator, ImageSource source, string mimeType, object value, string transparentColor, MapImageResizeMode resizeMode)
		{
			if (imageLocator == null)
			{
				throw new ArgumentNullException(nameof(imageLocator));
			}
			_transparentColor = transparentColor.ToColor();
			// The closure captures the locator, source, MIME type and value. The lookup runs at
			// most once, and later reads of Image return the cached result, even when that result
			// is null.
			_image = new Lazy<ImageInfo>(() => Get(imageLocator, source, mimeType, value));
			ResizeMode = resizeMode;
		}

		/// <inhertidoc />
		public ImageInfo Image => _image.Value;

		/// <inhertidoc />
		public Color TransparentColor => _transparentColor;

		/// <inhertidoc />
		public MapImageResizeMode ResizeMode
		{
			get => _resizeMode;
			private set => _resizeMode = value;
		}

		/// <summary>
		/// Turns any locator result that has no stream into null. Callers of Image therefore see
		/// null both when nothing was found and when the entry found carries no data.
		/// </summary>
		private static ImageInfo Get(IMapImageLocator imageLocator, ImageSource source, string mimeType, object value)
		{
			ImageInfo imageInfo = imageLocator.GetImageInfo(source, mimeType, value);
			if (imageInfo == null || imageInfo.Stream == null)
			{
				return null;
			}

			return imageInfo;
		}
	}
}
