/*
 * Resolves a report image value to a DesignImage according to where the image comes from: raw
 * database bytes, a named image embedded in the report, or an external path. External paths are
 * tried through the report's resource locator before the file system. Any failure while loading
 * gives null rather than an exception.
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

		/// <summary>
		/// Cached on first successful lookup by the ResourceLocator property.
		/// </summary>
		private ResourceLocator _resourceLocator;

		public DesignImageLocator(PageReport pageReport, IFontsFactory fontsFactory)
		{
			this._pageReport = pageReport;
			this._fontsFactory = fontsFactory;
		}

		public DesignImage GetImage(ImageSource imageSource, string mimeType, object value)
		{
			switch (imageSource)
			{
			case ImageSource.Database:
				return this.GetImageFromImageData(value, mimeType);
			case ImageSource.Embedded:
				return this.GetEmbeddedImage(value, mimeType);
			case ImageSource.External:
				return this.GetExternalImage(value, mimeType);
			// Sourced images are not resolved here, and any other source value throws.
			case ImageSource.Sourced:
				return null;
			default:
				throw new NotSupportedException();
			}
		}

		private DesignImage GetExternalImage(object value, string mimeType)
		{
			string text = (value != null) ? value.ToString() : null;
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			try
			{
				if (this.ResourceLocator != null)
				{
					// The locator is tried first; a plain file path is used only when it returns
					// no value.
					Resource resource = this.ResourceLocator.GetResource(new ResourceInfo(text, ResourceType.Image));
					if (resource.Value != null)
					{
						// The resource stream is disposed once the image has been built from it.
						using (resource.Value)
						{
							return this.GetDesignImage(resource.Value, mimeType);
						}
					}
				}
				return File.Exists(text) ? DesignImage.FromFile(text, mimeType, this._fontsFactory) : null;
			}
			catch (Exception)
			{
			}
			return null;
		}

		private DesignImage GetEmbeddedImage(object value, string mimeType)
		{
			string text = (value != null) ? value.ToString() : null;
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			EmbeddedImage embeddedImage = this.FindEmbeddedImage(text);
			if (embeddedImage != null)
			{
				if (string.IsNullOrEmpty(embeddedImage.ImageData))
				{
					return null;
				}
				Stream stream = null;
				DesignImage result;
				try
				{
					// Embedded data is stored as base64 text; a MIME type stored on the image
					// overrides the caller's.
					stream = new MemoryStream(Convert.FromBase64String(embeddedImage.ImageData));
					if (!string.IsNullOrEmpty(embeddedImage.MIMEType))
					{
						mimeType = embeddedImage.MIMEType;
					}
					result = this.GetDesignImage(stream, mimeType);
				}
				catch (Exception)
				{
					result = null;
				}
				finally
				{
					if (stream != null)
					{
						stream.Close();
					}
				}
				return result;
			}
			return null;
		}

		private DesignImage GetImageFromImageData(object result, string mimeType)
		{
			if (this._pageReport == null)
			{
				return null;
			}
			// Only byte arrays are accepted; any other value gives null.
			byte[] array = result as byte[];
			if (result == null || array == null)
			{
				return null;
			}
			Stream stream = null;
			DesignImage result2;
			try
			{
				stream = new MemoryStream(array);
				result2 = this.GetDesignImage(stream, mimeType);
			}
			catch (Exception)
			{
				result2 = null;
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
			return result2;
		}

		private DesignImage GetDesignImage(Stream data, string mimeType)
		{
			return DesignImage.FromStream(data, mimeType, this._fontsFactory);
		}

		private EmbeddedImage FindEmbeddedImage(string valueName)
		{
			if (this._pageReport == null)
			{
				return null;
			}
			if (this._pageReport.Report.EmbeddedImages == null)
			{
				return null;
			}
			for (int i = 0; i < this._pageReport.Report.EmbeddedImages.Count; i++)
			{
				// Names match case-insensitively with invariant culture, and the first match wins.
				if (string.Compare(this._pageReport.Report.EmbeddedImages[i].Name, valueName, true, CultureInfo.InvariantCulture) == 0)
				{
					return this._pageReport.Report.EmbeddedImages[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Prefers the report's own locator, then one from the report's site services; a null
		/// result is not cached, so the lookup is repeated on later calls.
		/// </summary>
		private ResourceLocator ResourceLocator
		{
			get
			{
				if (this._resourceLocator != null)
				{
					return this._resourceLocator;
				}
				if (this._pageReport == null)
				{
					return null;
				}
				if (this._pageReport.ResourceLocator != null)
				{
					return this._resourceLocator = this._pageReport.ResourceLocator;
				}
				if (this._pageReport.Site != null)
				{
					return this._resourceLocator = (this._pageReport.Site.GetService(typeof(ResourceLocator)) as ResourceLocator);
				}
				return null;
			}
		}
	}
}
