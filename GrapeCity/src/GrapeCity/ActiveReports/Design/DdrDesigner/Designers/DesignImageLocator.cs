/*
 * Turns an image reference from a page report into a DesignImage according to its source: raw
 * bytes from data, a named embedded image stored as base64, or an external name. External names go
 * through the report's resource locator first, then the local file system. Decoding failures
 * inside each path give null rather than an exception; an unknown ImageSource throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using System.IO;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal class DesignImageLocator : IImageLocator
	{
		private readonly PageReport _pageReport;
		private readonly IFontsFactory _fontsFactory;
		private ResourceLocator _resourceLocator;

		public DesignImageLocator(PageReport pageReport, IFontsFactory fontsFactory)
		{
			_pageReport = pageReport;
			_fontsFactory = fontsFactory;
		}

		/// <summary>
		/// Lazily uses the report's own locator, then a service from the report's site; a null
		/// result is not cached, so it is looked up again on the next access.
		/// </summary>
		private ResourceLocator ResourceLocator
		{
			get
			{
				if (_resourceLocator != null)
					return _resourceLocator;
				if (_pageReport == null)
					return null;
				if (_pageReport.ResourceLocator != null)
					return _resourceLocator = _pageReport.ResourceLocator;
				if (_pageReport.Site != null)
					return _resourceLocator = _pageReport.Site.GetService(typeof(ResourceLocator)) as ResourceLocator;
				return null;
			}
		}

		public DesignImage GetImage(ImageSource source, string mimeType, object value)
		{
			switch (source)
			{
				case ImageSource.Database:
					return GetImageFromImageData(value, mimeType);
				case ImageSource.Embedded:
					return GetEmbeddedImage(value, mimeType);
				case ImageSource.External:
					return GetExternalImage(value, mimeType);
				case ImageSource.Inherited:
					// Inherited images are not resolved here.
					return null;
				default:
					throw new NotSupportedException();
			}
		}

		private DesignImage GetExternalImage(object value, string mimeType)
		{
			var fileName = value != null ? value.ToString() : null;
			if (string.IsNullOrEmpty(fileName))
			{
				return null;
			}

			try
			{
				if (ResourceLocator != null)
				{
					var resource = ResourceLocator.GetResource(new ResourceInfo(fileName, ResourceType.Image));
					if (resource.Value != null)
					{
						// The resource stream is disposed after FromStream returns.
						using (resource.Value)
						{
							return GetDesignImage(resource.Value, mimeType);
						}
					}
				}

				// Reached when there is no locator or it returned no stream; the name is then
				// tried as a file path, and a missing file gives null.
				return File.Exists(fileName) ? DesignImage.FromFile(fileName, mimeType, _fontsFactory) : null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private DesignImage GetEmbeddedImage(object value, string mimeType)
		{
			var name = value != null ? value.ToString() : null;
			if (string.IsNullOrEmpty(name))
				return null;
			var embeddedImage = FindEmbeddedImage(name);
			if (embeddedImage == null || string.IsNullOrEmpty(embeddedImage.ImageData))
				return null;
			Stream stream = null;
			try
			{
				stream = new MemoryStream(Convert.FromBase64String(embeddedImage.ImageData));
				// The MIME type stored with the embedded image overrides the caller's hint when
				// present.
				if (!string.IsNullOrEmpty(embeddedImage.MIMEType))
				{
					mimeType = embeddedImage.MIMEType;
				}

				return GetDesignImage(stream, mimeType);
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
		}

		private DesignImage GetImageFromImageData(object value, string mimeType)
		{
			if (_pageReport == null)
				return null;
			// Only byte arrays are accepted, and only when a report is present.
			if (!(value is byte[]))
				return null;
			var bytes = (byte[])value;
			if (value == null || bytes == null)
				return null;
			Stream stream = null;
			try
			{
				stream = new MemoryStream(bytes);
				return GetDesignImage(stream, mimeType);
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
		}

		private DesignImage GetDesignImage(Stream stream, string mimeType) => DesignImage.FromStream(stream, mimeType, _fontsFactory);

		/// <summary>
		/// Linear scan with a case-insensitive invariant-culture comparison; with duplicate names
		/// the earliest entry wins.
		/// </summary>
		private EmbeddedImage FindEmbeddedImage(string name)
		{
			if (_pageReport == null)
				return null;
			if (_pageReport.Report.EmbeddedImages == null)
				return null;
			for (var index = 0; index < _pageReport.Report.EmbeddedImages.Count; ++index)
			{
				if (string.Compare(_pageReport.Report.EmbeddedImages[index].Name, name, true,
						CultureInfo.InvariantCulture) == 0)
					return _pageReport.Report.EmbeddedImages[index];
			}

			return null;
		}
	}
}
