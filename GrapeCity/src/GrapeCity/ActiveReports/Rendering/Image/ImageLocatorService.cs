/*
 * Turns an image request into an ImageInfo that holds a MemoryStream of the image bytes and a MIME
 * type. The three interface overloads wrap an IImage, a layout area's style or a bare style into
 * an ImageReference. The private GetImageData then calls GetImageInfo to fetch bytes according to
 * the source kind: an external path through the resource locator or the file system, an embedded
 * image looked up by name in a report definition, or a database value given as bytes, base64 or
 * SVG text. A missing MIME type is detected from the bytes, and the optional converter service or
 * the MIME whitelist shapes the final result. Most read failures are swallowed and give null or
 * empty results, while an ArgumentException for a data visualizer value is rethrown as
 * DataVisualizerResourceException.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Rendering.Image
{
	/// <summary>
	/// Service for accessing images data.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ImageLocatorService : IImageLocatorService
	{
		/// <summary>
		/// When null, external images are read straight from the file system, with the value used
		/// as a path.
		/// </summary>
		private readonly ResourceLocator _resourceLocator;
		/// <summary>
		/// Optional; when present it replaces the MIME whitelist filter for non-converted results.
		/// </summary>
		private readonly IImageConverterService _converterService;
		/// <summary>
		/// Report searched first for embedded images; when null, embedded images are never resolved
		/// and IsDesignTimeOnly always returns false.
		/// </summary>
		private readonly Report _reportDef;

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageLocatorService"/> class.
		/// </summary>
		/// <param name="resourceLocator">The locator for authorized access.</param>
		/// <param name="converterService">The image converter service.</param>
		/// <param name="reportDef">The report item definition.</param>
		public ImageLocatorService(
			ResourceLocator resourceLocator,
			IImageConverterService converterService,
			Report reportDef)
		{
			_reportDef = reportDef;
			_resourceLocator = resourceLocator;
			_converterService = converterService;
		}

		/// <inheritdoc/>
		ImageInfo IImageLocatorService.GetImageData(IImage imageSource, bool convert)
		{
			if(imageSource == null)
				return null;
			return GetImageData(new ImageReference(imageSource), convert);
		}

		/// <inheritdoc/>
		ImageInfo IImageLocatorService.GetImageData(ILayoutArea imageSource, bool convert)
		{
			if (imageSource == null)
				return null;
			var report = LayoutAreaExtensions2.GetReport(imageSource);
			// The area's own report definition, taken from its Report service, becomes a fallback
			// place to look up embedded images; when IsDesignTimeOnly is true the reference is
			// built with no value, so GetImageData returns null.
			var temp = new ImageReference(
				imageSource.GetStyle(),
				IsDesignTimeOnly(imageSource),
				report?.GetService(typeof(Report)) as Report);
			return GetImageData(temp, convert);
		}

		ImageInfo IImageLocatorService.GetImageData(IStyle imageSource, bool convert)
		{
			if (imageSource == null)
				return null;
			// Only the background value and source are passed, so this reference has no report
			// definition and an empty fallback MIME type.
			return GetImageData(new ImageReference(imageSource.BackgroundImageValue, imageSource.BackgroundImageSource), convert);
		}

		private ImageInfo GetImageData(ImageReference imageSource, bool convert)
		{
			// A null value or an empty string means there is no image, and nothing is fetched.
			if (!imageSource.HasValue)
			{
				return null;
			}

			ImageInfo imageInfo = null;
			var info = (bytes: (byte[])null, mimeType: (string)null);
			try
			{
				info = GetImageInfo(imageSource);
			}
			catch(ArgumentException e)
			{
				// Only data visualizer values get the richer exception; any other
				// ArgumentException is rethrown unchanged by the bare throw below.
				if (imageSource.Value is DataVisualizerInfo dataVisualizer)
				{
					object resourceName;
					// Which argument is reported as the resource name depends on the visualizer
					// kind; Gradient and Hatch join two arguments, so args 'Red' and 'Blue' give
					// 'Red, Blue', and unlisted kinds report an empty name.
					switch (dataVisualizer.DataVisualizerType)
					{
						case DataVisualizerType.RangeBar:
							resourceName = dataVisualizer.DataVisualizerArgs[2];
							break;
						case DataVisualizerType.DataBar:
							resourceName = dataVisualizer.DataVisualizerArgs[4];
							break;
						case DataVisualizerType.Gradient:
							resourceName = dataVisualizer.DataVisualizerArgs[1]?.ToString() + ", " + dataVisualizer.DataVisualizerArgs[2]?.ToString();
							break;
						case DataVisualizerType.Hatch:
							resourceName = dataVisualizer.DataVisualizerArgs[1]?.ToString() + ", " + dataVisualizer.DataVisualizerArgs[2]?.ToString();
							break;
						case DataVisualizerType.IconSet:
							resourceName = dataVisualizer.DataVisualizerArgs[0];
							break;
						case DataVisualizerType.RangeBarProgress:
							resourceName = dataVisualizer.DataVisualizerArgs[2];
							break;
						default:
							resourceName = string.Empty;
							break;
					}
					// The original exception is kept as the inner exception, together with the
					// visualizer type and the image source.
					throw new DataVisualizerResourceException(dataVisualizer.DataVisualizerType, imageSource.Source, resourceName.ToString(), e);
				}
				throw;
			}

			// With no bytes, null is returned whatever the convert flag is.
			if (info.bytes != null)
			{
				try
				{
					// An explicit MIME type from an embedded image or an SVG string wins;
					// otherwise detection from the bytes is tried first, and the reference's own
					// MIME type is the last fallback.
					if (string.IsNullOrEmpty(info.mimeType))
					{
						info.mimeType = ImageHelper.GetMimeType(info.bytes);
						// For Database images it is very important not to loose the information
						// conserning the image type (MIME type), because it is impossible to detect it!
						// It should be taken from ImageDefinition.
						if(string.IsNullOrEmpty(info.mimeType))
							info.mimeType = imageSource.MimeType;
					}

					// Any failure while detecting the type or building the result leaves imageInfo
					// null instead of failing the render.
					imageInfo = new ImageInfo(new MemoryStream(info.bytes), info.mimeType);
				}
				catch (Exception)
				{
					// ignore Image deviant images
				}

				// When convert is false, the result goes through the converter service if one was
				// supplied; otherwise a null result or a MIME type outside _imageTypes becomes an
				// empty ImageInfo, so 'image/tiff' is emptied while 'image/png' is kept. When
				// convert is true, the result is returned as built.
				if (!convert)
				{
					if (_converterService != null)
					{
						imageInfo = _converterService.Convert(imageInfo);
					}
					else
					{
						if (imageInfo == null || Array.IndexOf(_imageTypes, imageInfo.MimeType) == -1)
						{
							imageInfo = new ImageInfo();
						}
					}
				}
			}

			return imageInfo;
		}

		/// <summary>
		/// MIME types kept when no converter service exists; Array.IndexOf compares them exactly
		/// and case-sensitively.
		/// </summary>
		private static readonly string[] _imageTypes = {
			"image/png",
			"image/jpeg",
			"image/gif",
			"image/bmp",
			"image/svg+xml",
		};

		private (byte[] bytes, string mimeType) GetImageInfo(ImageReference imageSource)
		{
			if (!imageSource.HasValue)
				return (null, null);

			byte[] bytes = null;
			// Empty means unknown; only embedded images and SVG strings set it, and GetImageData
			// detects the rest.
			string mimeType = string.Empty;

			switch (imageSource.Source)
			{
				case ImageSource.External:
					var value = imageSource.Value as string;
					// A resource whose stream is null counts as not found and gives no bytes
					// rather than an error.
					if (_resourceLocator != null)
					{
						var resource = _resourceLocator.GetResource(new ResourceInfo(value, ResourceType.Image));
						if (resource.Value == null)
							return (null, null);
						bytes = ReadWholeStream(resource.Value);
					}
					else {
						// Exceptions from reading the file are not caught in this method.
						bytes = File.ReadAllBytes(value);
					}
					break;
				case ImageSource.Embedded:
					EmbeddedImage embeddedImage;
					if (_reportDef != null)
					{
						// The service's report is searched before the reference's own report, so a
						// name present in both resolves to the service report's image.
						embeddedImage = FindEmbeddedImage(_reportDef, imageSource.Key);
						if (embeddedImage == null)
						{
							// With no fallback report, the search ends with no bytes.
							if (imageSource.ReportDef == null)
								break;
							embeddedImage = FindEmbeddedImage(imageSource.ReportDef, imageSource.Key);
						}
						// Embedded data is base64; invalid base64 is swallowed and leaves bytes
						// null.
						if (embeddedImage != null && !string.IsNullOrEmpty(embeddedImage.ImageData))
						{
							try
							{
								bytes = Convert.FromBase64String(embeddedImage.ImageData);
								mimeType = embeddedImage.MIMEType;
							}
							catch (Exception e)
							{
								// ignore
							}
						}
					}
					break;
				case ImageSource.Database:
					try
					{
						switch (imageSource.Value)
						{
							// If no known image header is found after the start of the array, the
							// raw array is used unchanged.
							case byte[] img:
								// this is an local image from Word document.
								bytes = OleImageHelper.TryParseImageFromIPictureStream(img) ?? img;
								break;
							case string img:
								// base64string or Image object or SVG image in string
								try
								{
									// to detect base64string string will be parsed to byte[] with FromBase64String.
									bytes = Convert.FromBase64String(img);
								}
								catch (Exception e)
								{
									// A string that is not base64 must load as XML to be treated
									// as SVG; if loading fails, the outer catch leaves bytes null.
									// The bytes come from the original text, not from the parsed
									// document.
									var doc = new XmlDocument();
									// A null resolver keeps the loader from fetching external DTDs
									// or entities that the string refers to.
									doc.XmlResolver = null;
									doc.Load(new StringReader(img));
									// to detect svg image string will be parsed byte[].
									bytes = Encoding.UTF8.GetBytes(img);
									mimeType = "image/svg+xml";
								}

								break;
						}
					}
					catch (Exception)
					{
						//ignore
					}

					break;
			}

			return (bytes, mimeType);
		}

		/// <summary>
		/// A seekable stream is read with one call into an array sized to its Length; other streams
		/// are read in 4096-byte steps by ReadStream. Disposing the BinaryReader also closes the
		/// stream.
		/// </summary>
		private static byte[] ReadWholeStream(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			if(!stream.CanRead)
				throw new ArgumentException("stream is unreadable");
			const int capacity = 4096;
			var b = new byte[capacity];
			if (stream.CanSeek)
			{
				using (var bin = new BinaryReader(stream))
				{
					var arr = new byte[stream.Length];
					bin.Read(arr, 0, arr.Length);
					return arr;
				}
			}
			else
			{
				ReadStream(stream, ref b, 0);
			}
			return b;
		}

		private static void ReadStream(Stream stream, ref byte[] buffer, int currentPosition)
		{
			const int capacity = 4096;
			// Each call fills the rest of the buffer, grows it by 4096 when it is exactly full and
			// recurses, and a zero-byte read trims it to the bytes read. For 5000 bytes: 4096 are
			// read and the buffer grows to 8192, 904 are read at 4096, then a zero read trims it
			// to 5000.
			int localRead = stream.Read(buffer, currentPosition, buffer.Length - currentPosition);
			if (localRead == 0)
			{
				Array.Resize(ref buffer, currentPosition);
				return;
			}
			if (currentPosition + localRead == buffer.Length)
			{
				Array.Resize(ref buffer, buffer.Length + capacity);
			}
			ReadStream(stream, ref buffer, currentPosition + localRead);
		}

		/// <summary>
		/// Names match case-insensitively under the invariant culture and the first match wins; a
		/// null report or a null image list gives null.
		/// </summary>
		private EmbeddedImage FindEmbeddedImage(Report report, string key)
		{
			if (report?.EmbeddedImages == null)
				return null;
			for (int i = 0; i < report.EmbeddedImages.Count; i++)
			{
				if (string.Compare(report.EmbeddedImages[i].Name, key,
						true, CultureInfo.InvariantCulture) == 0)
				{
					return report.EmbeddedImages[i];
				}
			}
			return null;
		}

		/// <summary>
		/// True only for a report section or a fixed page when the report's
		/// 'report:DesignTimeBackgroundRendering' custom property parses as true; a missing
		/// property, any other value or a null report definition gives false.
		/// </summary>
		private bool IsDesignTimeOnly(ILayoutArea area)
		{
			if (_reportDef != null)
			{
				//Fixed page or Report section
				if ((area as ILayoutSection != null || area.ReportItem as IFixedPage != null))
				{

					var dtbgProperty = _reportDef.CustomProperties["report:DesignTimeBackgroundRendering"];
					if (dtbgProperty != null && bool.TryParse((string)dtbgProperty.Value, out var flag) && flag)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
