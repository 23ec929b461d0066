using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Core.Export.Tiff.Section;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;
using GrapeCity.ActiveReports.Export.Html;
using GrapeCity.ActiveReports.Export.Image.Internal;
using GrapeCity.ActiveReports.Export.Image.Tiff.Section.Internal;
using GrapeCity.ActiveReports.FontResolver;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Export.Image.Tiff.Section
{
	using LocalizedCategoryAttribute = GrapeCity.ActiveReports.Export.Image.Internal.LocalizedCategoryAttribute;
	using CplOnlyAttribute = GrapeCity.ActiveReports.PageReportModel.CplOnlyAttribute;
	/// <summary>
	/// Settings passed to the native graphics export service; hidden from editors.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ExportSettings
	{
		public int DpiY;
		public int DpiX;
		public CompressionScheme CompressionScheme;
		public bool Dither;
	}

	/// <summary>
	/// Tells how to compress pixel data in the TIFF output file.
	/// </summary>
	public enum CompressionScheme
	{
		/// <summary>No compression</summary>
		None,
		/// <summary>Run-length encoding </summary>
		Rle,
		/// <summary>CCITT3 1D</summary>
		Ccitt3,
		/// <summary>CCITT4</summary>
		Ccitt4,
		/// <summary>LZW (GIF) compression</summary>
		Lzw,
	}


	/// <summary>
	/// Represents a settings of the exporter of documents to the TIFF format.
	/// </summary>
	[ResourceDescription("Description_TiffExport")]
	[ToolboxItem(false)]
	public class TiffExport : Component, IDocumentExport
	{
		private const CompressionScheme CompressionSchemeDefault = CompressionScheme.Ccitt3;
		private const bool DitherDefault = false;

		bool dither;
		CompressionScheme compressionScheme;

		/// <summary>
		/// Default resolution is 200 by 196 dpi.
		/// </summary>
		private const int DefaultDpiX = 200;
		private const int DefaultDpiY = 196;

		int dpiX;
		int dpiY;

		bool _pagination = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="TiffExport"/> class.
		/// </summary>
		public TiffExport()
		{
			compressionScheme = CompressionSchemeDefault;
			dither = DitherDefault;
			dpiX = DefaultDpiX;
			dpiY = DefaultDpiY;
		}

		/// <summary>
		/// Way of compressing pixel data in the TIFF file. 
		/// </summary>
		[LocalizedCategory(@"Category_TiffExport_CompressionScheme")]
		[ResourceDescription(@"Description_TiffExport_CompressionScheme")]
		[DefaultValue(CompressionScheme.Ccitt3)]
		public CompressionScheme CompressionScheme
		{
			get { return compressionScheme; }
			set
			{
				// Rejects casts of undefined integers to CompressionScheme.
				if (!Enum.IsDefined(value.GetType(), value))
					throw new ArgumentOutOfRangeException("CompressionScheme");

				compressionScheme = value;
			}
		}

		/// <summary>
		/// Diffrence between colors set using dithering.
		/// </summary>
		[LocalizedCategory(@"Category_TiffExport_Dither")]
		[ResourceDescription(@"Description_TiffExport_Dither")]
		[DefaultValue(DitherDefault)]
		public bool Dither
		{
			get { return dither; }
			set { dither = value; }
		}

		/// <summary>
		/// Horisontal resolution of exported image.
		/// </summary>
		[LocalizedCategory(@"Category_TiffExport_DpiX")]
		[ResourceDescription(@"Description_TiffExport_DpiX")]
		[DefaultValue(DefaultDpiX)]
		public int DpiX
		{
			get { return dpiX; }
			set
			{
				// Resolutions must be positive; zero or negative throws.
				if (value <= 0)
					throw new ArgumentOutOfRangeException(Resources.Invalid_Resolution_Value_Exception);

				dpiX = value;
			}
		}

		/// <summary>
		/// Vertical resolution of exported image.
		/// </summary>
		[LocalizedCategory(@"Category_TiffExport_DpiY")]
		[ResourceDescription(@"Description_TiffExport_DpiY")]
		[DefaultValue(DefaultDpiY)]
		public int DpiY
		{
			get { return dpiY; }
			set
			{
				if (value <= 0)
					throw new ArgumentOutOfRangeException(Resources.Invalid_Resolution_Value_Exception);

				dpiY = value;
			}
		}

		/// <summary>
		/// Enables pagination. Default value is true.
		/// </summary>
		[ResourceDescription(@"Description_TiffExport_Pagination")]
		[CplOnly]
		public bool Pagination
		{
			get { return _pagination; }
			set { _pagination = value; }
		}

		///<summary>
		/// Export the specified document to the specified file.
		///</summary>
		/// <param name="document">The input sectionreport document to export.</param>
		/// <param name="filePath">The output file path to create.</param>
		/// <param name="pageRange">The current page range to export.</param>
		public void Export(SectionDocument document, string filePath, string pageRange)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			if (filePath == null)
				throw new ArgumentNullException("filePath");

			// Empty path is rejected before path resolution so it gets its own message.
			if (String.Empty == filePath)
				throw new ArgumentException(Resources.ArgumentCannotBeEmpty, "filePath");

			try
			{
				// Relative paths are resolved against the current directory; resolution failures
				// become ArgumentException.
				if (!Path.IsPathRooted(filePath))
					filePath = Path.GetFullPath(filePath);
			}
			catch (Exception exception)
			{
				throw new ArgumentException(Resources.BadRelativePath, "filePath", exception);
			}

			// FileMode.Create truncates an existing file; the stream is not closed if export
			// throws.
			FileStream outputStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
			Export(document, outputStream, pageRange);
			outputStream.Close();
		}

		///<summary>
		/// Export the specified document to the specified file.
		///</summary>
		/// <param name="document">The input sectionreport document to export.</param>
		/// <param name="filePath">The output file path to create.</param>
		public void Export(SectionDocument document, string filePath)
		{
			Export(document, filePath, String.Empty);
		}

		///<summary>
		/// Export the specified document to the specified stream.
		///</summary>
		/// <param name="document">The input sectionreport document to export.</param>
		/// <param name="outputStream">The output stream to write result of the export to.</param>
		public void Export(SectionDocument document, Stream outputStream)
		{
			Export(document, outputStream, String.Empty);
		}

		///<summary>
		/// Export the specified document to the specified stream.
		///</summary>
		/// <param name="document">The input sectionreport document to export.</param>
		/// <param name="outputStream">The output stream to write result of the export to.</param>
		/// <param name="pageRange">The current page range to export.</param>
		public void Export(SectionDocument document, Stream outputStream, string pageRange)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			if (outputStream == null)
				throw new ArgumentNullException("outputStream");

			CommonExport(document, pageRange, outputStream);
		}

		private void CommonExport(SectionDocument document, string pageRange, Stream outputStream)
		{
			// Off Windows, or in GDI compatibility mode, the managed TIFF writer is used directly.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT || document.CompatibilityMode == CompatibilityModes.GDI)
			{
				try
				{
					ExportCore(document, outputStream, pageRange);
				}
				catch (Core.Export.Tiff.Section.TiffExportException exception)
				{
					// Known writer errors become messages from resources; others are rethrown
					// unchanged.
					switch (exception.ErrorCode)
					{
						case Core.Export.Tiff.Section.TiffExportException.ErrorCodes.BigTiffNotSupported:
							throw new Exception(Resources.BigTiffExceptionMessage);
						case Core.Export.Tiff.Section.TiffExportException.ErrorCodes.BitmapNotCreated:
							throw new Exception(Resources.Create_Bitmap_Exception);
						default:
							throw;
					}
				}
				return;
			}

			// Pages are filtered before locating the service, so this work happens even when the
			// fallback path is taken.
			var pages = FilteredDocumentFactory.FilterByPageRange(FilteredDocumentFactory.ConvertToFilteredDocument(document), pageRange).Pages;

			var exportService = GdiExportServiceLocator.GetGdiExportService();
			if (exportService == null)
			{
				// With no native service the document is switched to GDI mode permanently, and the
				// managed path runs.
				document.CompatibilityMode = CompatibilityModes.GDI;
				try
				{
					ExportCore(document, outputStream, pageRange);
				}
				catch (Core.Export.Tiff.Section.TiffExportException exception)
				{
					switch (exception.ErrorCode)
					{
						case Core.Export.Tiff.Section.TiffExportException.ErrorCodes.BigTiffNotSupported:
							throw new Exception(Resources.BigTiffExceptionMessage);
						case Core.Export.Tiff.Section.TiffExportException.ErrorCodes.BitmapNotCreated:
							throw new Exception(Resources.Create_Bitmap_Exception);
						default:
							throw;
					}
				}
				return;
			}

			// The native service gets its own settings copy of the current property values.
			var settings = new Image.Tiff.Section.ExportSettings
			{
				DpiX = DpiX,
				DpiY = DpiY,
				Dither = Dither,
				CompressionScheme = CompressionScheme
			};
			exportService.Export(settings, pages, document, pageRange, outputStream);
		}

		void ExportCore(SectionDocument document, Stream stream, string pageRange)
		{
			// Without a document font resolver, global fonts are used.
			IDocumentFontsFactory fontsFactory = document.FontResolver == null
				? new CustomDocumentFontsFactory(() => GlobalFonts.Fonts)
				: new CustomDocumentFontsFactory(document.FontResolver);

			var parameter = new Core.Export.Tiff.Section.TiffExport.ExportSettings
			{
				LineBreaking = document.LineBreaking
			};
			var tiff = new Core.Export.Tiff.Section.TiffExport(fontsFactory, parameter);

			tiff.Export(PageRangeParser.FilterByRange(document.Pages, pageRange, null), stream,
				new Core.Export.Tiff.Section.TiffSettings
				{
					DpiX = DpiX,
					DpiY = DpiY,
					Dither = Dither,
					CompressionScheme = CompressionScheme,
				});
		}

		/// <summary>
		/// Explicit implementation; HTML output is not supported by this exporter.
		/// </summary>
		void IDocumentExport.Export(SectionDocument document, IOutputHtml outputHandler, string pageRange)
		{
			throw new NotImplementedException("Can only be called from HtmlExport");
		}

	}

	[Serializable]
	public class TiffExportException : ApplicationException
	{
		public TiffExportException(string message) : base(message)
		{
		}

		public TiffExportException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public TiffExportException(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}
}
