/*
 * Turns image definitions, layout-area backgrounds and styles into ImageInfo results. Each
 * interface overload wraps its input in an ImageSourceLocator with conversion settings and calls
 * the private GetImageData. That method gets the bytes from GetImageInfo, fills in the MIME type,
 * runs the converter and, when metafiles are not allowed, filters the result. GetImageInfo loads
 * bytes by source: External through the resource locator or the file system, Embedded from base64
 * in the report's embedded images, and Database from bytes or a base64 or SVG string.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Interfaces;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Core;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;

namespace GrapeCity.ActiveReports.Rendering.Image
{
	#region ImageLocatorService

	/// <summary>
	/// Attempts to find image resource based on image definition. Default logic is based on
	/// information available in image definition. Thus to locate the resource you can find 
	/// it somewhere using Image.Source and Image.Value info, or you can provide a delegate 
	/// that has more context information like, for example, the report item this image 
	/// belongs to.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ImageLocatorService : IImageLocatorService
	{
		private readonly ResourceLocator _resourceLocator;
		private readonly IImageConverterService _converterService;
		private readonly Report _reportDef;

		/// <summary>
		/// These are the only MIME types kept when allowMetafiles is false; any other result is
		/// replaced with an empty ImageInfo.
		/// </summary>
		private static readonly string[] _imageTypes = new String[]{"image/png", "image/jpeg", "image/gif", "image/bmp","image/svg+xml", "image/tiff" };


		/// <summary>
		/// Any argument may be null. A null resource locator means external names are read as file
		/// paths, a null converter skips conversion, and a null report means Embedded images
		/// resolve only through the locator's own ReportDef, which the constructor never reads.
		/// </summary>
		public ImageLocatorService(ResourceLocator resourceLocator, IImageConverterService converterService, Report reportDef)
		{
			_reportDef = reportDef;
			_resourceLocator = resourceLocator;
			_converterService = converterService;
		}


		/// <summary>
		/// Used to find image based on image definition. 
		/// </summary>
		/// <param name="imgDefinition">Image component being rendered.</param>
		/// <param name="allowMetafiles">True if WMF metafile image can be produced.</param>
		/// <returns>Image data.</returns>
		ImageInfo IImageLocatorService.GetImageData(
			GrapeCity.ActiveReports.Extensibility.Rendering.Components.IImage imgDefinition, bool allowMetafiles)
		{
			if (imgDefinition == null)
				return null;

			var imgEx = imgDefinition as IImageEx;
			// Exif orientation is applied unless the definition is an IImageEx whose
			// ApplyExifOrientation is false.
			var conversionSetting = new ImageConversionSettings(imgEx == null || imgEx.ApplyExifOrientation);

			return (GetImageData(new ImageSourceLocator(imgDefinition), allowMetafiles, conversionSetting));
		}

		/// <summary>
		/// Used to find the background image of a layout area based on its style. 
		/// </summary>
		/// <param name="area">Layout area being rendered.</param>
		/// <param name="allowMetafiles">True if WMF metafile image can be produced.</param>
		/// <returns>Image data.</returns>
		ImageInfo IImageLocatorService.GetImageData(
			ILayoutArea area, bool allowMetafiles)
		{
			if (area == null)
				return null;

			var report = LayoutAreaExtensions.GetReport(area);
			// The area's own report definition goes into the locator as a fallback for embedded
			// lookups. A design-time-only page background gets a null value, so nothing is
			// returned.
			var locator = ImageSourceLocator.FromStyle(
				GrapeCity.ActiveReports.Rendering.Components.LayoutAreaExtensionsPublic.GetStyle(area), IsDesignTimeOnly(area),
				report?.GetService(typeof(Report)) as Report);

			var conversionSetting = new ImageConversionSettings(true);

			return (GetImageData(locator, allowMetafiles, conversionSetting));
		}

		ImageInfo IImageLocatorService.GetImageData(IStyle style, bool allowMetafiles)
		{
			if (style == null)
				return null;

			var conversionSetting = new ImageConversionSettings(true);

			// This path carries no MIME type or report definition, so the type must come from the
			// embedded image or from sniffing the bytes.
			return (GetImageData(new ImageSourceLocator(style.BackgroundImageValue,
				style.BackgroundImageSource), allowMetafiles, conversionSetting));
		}

		private ImageInfo GetImageData(ImageSourceLocator locator, bool allowMetafiles, ImageConversionSettings imageSetting)
		{
			if (!locator.HasValue)
				return null;

			ImageInfo retValue = null;

			(byte[] imageData, string mimeType) info = (null,null);

			try
			{
				info = GetImageInfo(locator);
			}
			catch (ArgumentException allEx)
			{
				DataVisualizerInfo indicatorInfo = locator.Value as DataVisualizerInfo;
				if (indicatorInfo != null)
				{
					object arg;
					switch (indicatorInfo.DataVisualizerType)
					{
						case DataVisualizerType.RangeBar:
							arg = indicatorInfo.DataVisualizerArgs[2];
							break;
						case DataVisualizerType.DataBar:
							arg = indicatorInfo.DataVisualizerArgs[4];
							break;
						case DataVisualizerType.Gradient:
							arg = indicatorInfo.DataVisualizerArgs[1]?.ToString() + ", " + indicatorInfo.DataVisualizerArgs[2]?.ToString();
							break;
						case DataVisualizerType.Hatch:
							arg = indicatorInfo.DataVisualizerArgs[1]?.ToString() + ", " + indicatorInfo.DataVisualizerArgs[2]?.ToString();
							break;
						case DataVisualizerType.IconSet:
							arg = indicatorInfo.DataVisualizerArgs[0];
							break;
						case DataVisualizerType.RangeBarProgress:
							arg = indicatorInfo.DataVisualizerArgs[2];
							break;
						default:
							arg = string.Empty;
							break;
					}
					throw new DataVisualizerResourceException(indicatorInfo.DataVisualizerType, locator.Source, arg.ToString(), allEx);
				}
				else
					throw;
			}

			if (info.imageData != null)
			{
				try
				{
					// The MIME type is taken in this order: the type from GetImageInfo (an
					// embedded image's MIMEType or SVG), then a type sniffed from the bytes, then
					// the locator's MimeType.
					if (string.IsNullOrEmpty(info.mimeType))
					{
						info.mimeType = ImageHelper.GetMimeType(info.imageData);
						if (string.IsNullOrEmpty(info.mimeType))
							info.mimeType = locator.MimeType;
					}
					retValue = new ImageInfo(new MemoryStream(info.imageData), info.mimeType);
				}
				catch (Exception) { }   //ignore errors, return null

				// The extended converter is checked first so that the conversion settings reach
				// it.
				if (_converterService is IImageConverterServiceEx)
				{
					retValue = ((IImageConverterServiceEx)_converterService).Convert(retValue, imageSetting);
				}
				else if (_converterService != null)
				{
					retValue = _converterService.Convert(retValue);
				}

				if (!allowMetafiles)
				{
					// A null or unlisted result becomes an empty ImageInfo rather than null.
					if ((retValue == null) || (Array.IndexOf(_imageTypes, retValue.MimeType) == -1))
					{
						retValue = new ImageInfo();
					}
				}
			}

			return retValue;
		}

		/// <summary>
		/// Returns (null, null) for an empty locator. Otherwise it returns the bytes and any MIME
		/// type known from the source; an empty type means the caller must work it out.
		/// </summary>
		private (byte[] imageData, string mimeType) GetImageInfo(ImageSourceLocator locator)
		{
			if (!locator.HasValue)
				return (null,null);

			byte[] imageData = null;
			string mimeType = String.Empty;
			switch (locator.Source)
			{
				case ImageSource.External:
					var imageFileName = locator.Value as string;

					if (_resourceLocator != null)
					{
						var resource = this._resourceLocator.GetResource(new ResourceInfo(imageFileName, ResourceType.Image));
						// A resource with no stream counts as no image rather than an error.
						if (resource.Value == null)
							return (null,null);

						imageData = ReadWholeStream(resource.Value);
					}
					else
					{
						// Without a resource locator the value is read as a file path, and errors
						// from the read are not caught here.
						imageData = File.ReadAllBytes(imageFileName);
					}
					break;

				case ImageSource.Embedded:
					// The service's report is searched first, then the locator's own report. An
					// image whose base64 cannot be decoded leaves imageData null.
					if (_reportDef != null)
					{
						var emb = FindEmbeddedImage(_reportDef, locator.Key);
						if (emb == null && locator.ReportDef != null)
							emb = FindEmbeddedImage(locator.ReportDef, locator.Key);

						if (emb != null && !String.IsNullOrEmpty(emb.ImageData))
						{
							try
							{
								imageData = Convert.FromBase64String(emb.ImageData);
								mimeType = emb.MIMEType;
							}
							catch (Exception) { }   //ignore errors
						}
					}
					break;
				case ImageSource.Database:
					try
					{
						// A byte array is first scanned for an image inside OLE data; if none is
						// found, the raw bytes are used. A string is tried as base64; if that
						// fails and it parses as XML, its UTF-8 bytes are treated as SVG.
						// Otherwise the outer catch leaves the data null.
						switch (locator.Value)
						{
							case byte[] data:
								imageData = OleImageHelper.TryParseImageFromIPictureStream(data) ?? data;
								break;
							case string str:
								try
								{
									imageData = Convert.FromBase64String(str);
								}
								catch (Exception)
								{
									XDocument.Parse(str);
									imageData = Encoding.UTF8.GetBytes(str);
									mimeType = "image/svg+xml";
								}
								break;
						}
					}
					catch (Exception) { }
					break;
			}

			return (imageData, mimeType);
		}
		/// <summary>
		/// Converts a stream to a byte array
		/// </summary>
		/// <param name="stream">Stream to convert</param>
		/// <returns>byte[]</returns>
		private static byte[] ReadWholeStream(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException(nameof(stream));
			if (!stream.CanRead)
				throw new ArgumentException("stream is unreadable");

			byte[] retValue;
			if (stream.CanSeek)
			{
				using (var reader = new BinaryReader(stream))
				{
					var bytes = new byte[stream.Length];
					reader.Read(bytes, 0, bytes.Length);
					return bytes;
				}
			}
			
			retValue = new byte[4096];
			ReadStream(stream, ref retValue, 0);
			return retValue;
		}

		/// <summary>
		/// Each call reads into the free space and recurses once per read. For a 5000-byte stream,
		/// a first read of 4096 bytes fills the buffer, which grows to 8192. A read of 904 bytes
		/// brings the total to 5000, and the final read of 0 bytes trims the array to 5000.
		/// </summary>
		private static void ReadStream(Stream streamToRead, ref byte[] whereToStoreBytes, int readSoFar)
		{
			int bytesReadNow = streamToRead.Read(whereToStoreBytes, readSoFar, whereToStoreBytes.Length - readSoFar);
			if (bytesReadNow == 0)
			{
				System.Array.Resize(ref whereToStoreBytes, readSoFar);
				return;
			}

			//resize our array before recursively calling, if it's full
			if ((readSoFar + bytesReadNow) == whereToStoreBytes.Length)
			{
				Array.Resize(ref whereToStoreBytes, whereToStoreBytes.Length + 4096);
			}
			ReadStream(streamToRead, ref whereToStoreBytes, readSoFar + bytesReadNow);
		}

		/// <summary>
		/// Returns the first image whose name matches ignoring case under the invariant culture, or
		/// null when the report or its collection is null.
		/// </summary>
		private EmbeddedImage FindEmbeddedImage(Report report, string valueName)
		{
			if (report?.EmbeddedImages == null)
				return null;

			for (int i = 0; i < report.EmbeddedImages.Count; i++)
			{
				if (string.Compare(report.EmbeddedImages[i].Name, valueName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					return report.EmbeddedImages[i];
			}
			return null;
		}

		/// <summary>
		/// Returns true only when the service has a report, the area is a section or fixed page,
		/// and the report's DesignTimeBackgroundRendering custom property parses as true.
		/// </summary>
		private bool IsDesignTimeOnly(ILayoutArea area)
		{
			if (_reportDef != null)
			{
				var isPage = area is ILayoutSection || area.ReportItem is IFixedPage;

				if (isPage)
				{
					var backgroundCp = _reportDef.CustomProperties["report:DesignTimeBackgroundRendering"];
					if (backgroundCp != null && bool.TryParse((string)backgroundCp.Value, out bool isDesignTime) && isDesignTime)
						return true;
				}
			}

			return false;
		}
	}
	#endregion
}
