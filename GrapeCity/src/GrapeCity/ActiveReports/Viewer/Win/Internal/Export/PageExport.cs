/*
 * Wraps a page-report rendering extension, loaded by reflection for the chosen export type, as a
 * viewer export option. It also answers the export dialog's questions about display name, file
 * filter, extension, single-file output and filtered settings. The constructor resolves the
 * extension and its settings object once. Afterwards, IsOneFileExport, Filter and Extension read
 * those settings again on every call, so edits made through ExportOptions change their answers.
 * DoExport copies the settings, renders on a worker thread and waits, writing either one file or a
 * set of files beside the chosen name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Export;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
#pragma warning disable 1591
	internal class PageExport : Export
	{
		readonly Extensibility.Rendering.IRenderingExtension _export;
		readonly Extensibility.Rendering.ISettings _settings;
		/// <summary>
		/// Passed to GetSupportedSettings and used as the value forced into the Image Pagination
		/// setting, which FilteredProperties then lists only when this flag is true.
		/// </summary>
		readonly bool _isFpl;
		/// <summary>
		/// Mht
		/// </summary>
		readonly bool _forceOneFile;

		public PageExport(ExportType type, bool isFpl)
			: this(type, isFpl, false)
		{
		}

		public PageExport(ExportType type, bool isFpl, bool forceOneFile)
			: base(type)
		{
			_forceOneFile = forceOneFile;
			_isFpl = isFpl;
			// Both out values stay null if the assembly, the type or IConfigurable support is
			// missing, so Enabled becomes false and the getters below fall back to their
			// null-settings answers.
			CreateRenderingExtension(type, out _export, out _settings);
			Enabled = _export != null;
			// Builds the resource key: Html with forceOneFile gives PageMhtDisplayName, and Pdf
			// gives PagePdfDisplayName.
			string displayNameKey = string.Format("Page{0}DisplayName", type == ExportType.Html && _forceOneFile ? "Mht" : type.ToString());
			DisplayName = ExportResources.GetResource(displayNameKey);
		}

		public override bool IsOneFileExport
		{
			get
			{
				// Without a settings object the export is treated as single-file.
				if (_settings == null)
					return true;
				switch (ExportType)
				{
					case ExportType.Image:
						bool pagination;
						// Image output is single-file unless Pagination parses as true, so a
						// missing or unparsable value also counts as single-file.
						return !(bool.TryParse(_settings.GetSettings()["Pagination"], out pagination) && pagination);
					case ExportType.ExcelTD:
						var format = _settings.GetSettings()["FileFormat"];
						// Only a FileFormat of CSV, in any case, gives multi-file output; null
						// becomes empty and so counts as single-file.
						return !"CSV".Equals(format ?? string.Empty, StringComparison.InvariantCultureIgnoreCase);
					case ExportType.Html:
						bool mhtOutput;
						// Only an explicit false MhtOutput makes HTML multi-file; true, missing or
						// unparsable values fall through to true.
						if (bool.TryParse(_settings.GetSettings()["MhtOutput"], out mhtOutput) && !mhtOutput)
							return false;
						break;
				}

				return true;
			}
		}

		public override IList<string> FilteredProperties
		{
			get
			{
				// Lists the settings whose values CreateRenderingExtension fixes (Pagination,
				// MhtOutput, UseMhtOutput), plus three more in MHT mode; other types, and Image
				// when not FPL, return null.
				switch (ExportType)
				{
					case ExportType.Image:
						if (_isFpl)
							return new string[] { "Pagination" };
						break;
					case ExportType.Html:
						if (_forceOneFile)
							return new string[] { "MhtOutput", "StyleStream", "RenderingEngine", "EmbedImages" };
						else
							return new string[] { "MhtOutput" };
					case ExportType.Word:
						return new string[] { "UseMhtOutput" };
				}
				return null;
			}
		}

		public override string Filter
		{
			get
			{
				if (_settings == null)
					return string.Empty;
				switch (ExportType)
				{
					case ExportType.Image:
						// ImageType is upper-cased before matching, so "png" and "Png" both pick
						// PngFilter; unknown types get the all-files filter.
						var imageType = _settings.GetSettings()["ImageType"].ToUpperInvariant();
						switch (imageType)
						{
							case "BMP":
								return ExportResources.GetResource("BmpFilter");
							case "GIF":
								return ExportResources.GetResource("GifFilter");
							case "JPEG":
								return ExportResources.GetResource("JpegFilter");
							case "PNG":
								return ExportResources.GetResource("PngFilter");
							case "TIFF":
								return ExportResources.GetResource("TiffFilter");
							default:
								return ExportResources.GetResource("AllFilesFilter");
						}
					case ExportType.Html:
						return ExportResources.GetResource(_forceOneFile ? "MhtFilter" : "HtmlFilter");
					case ExportType.Pdf:
						return ExportResources.GetResource("PdfFilter");
					case ExportType.Word:
						// A FileFormat of ooxml picks DOCX, or DOCM when TOCAutoUpdate is also
						// true; any other format picks DOC.
						return ExportResources.GetResource(IsDocxExport() ? IsDocmExport() ? "DocmFilter" : "DocxFilter" : "DocFilter");
					case ExportType.Xml:
						return ExportResources.GetResource("XmlFilter");
					case ExportType.Csv:
						return ExportResources.GetResource("CsvFilter");
					case ExportType.Json:
						return ExportResources.GetResource("JsonFilter");
					case ExportType.Txt:
						return ExportResources.GetResource("TxtFilter");
					case ExportType.Xls:
						return ExportResources.GetResource(IsXlsxExport() ? "XlsxFilter" : "XlsFilter");
					case ExportType.ExcelTD:
						return ExportResources.GetResource(IsCsvExport() ? "CsvFilter" : "XlsxFilter");
					default:
						// Looks up a filter named after the type, such as JsonFilter, and uses the
						// all-files filter when that lookup returns null.
						return ExportResources.GetResource(ExportType.ToString() + "Filter") ?? ExportResources.GetResource("AllFilesFilter");
				}
			}
		}

		/// <summary>
		/// Each Is...Export helper reads the current settings and compares FileFormat
		/// case-insensitively; null settings or an empty value give false.
		/// </summary>
		bool IsXlsxExport()
		{
			if (_settings == null)
				return false;
			var isXlsx = _settings.GetSettings()["FileFormat"];
			return !string.IsNullOrEmpty(isXlsx) && isXlsx.Equals("xlsx", StringComparison.InvariantCultureIgnoreCase);
		}

		bool IsCsvExport()
		{
			if (_settings == null)
				return false;
			var isCsv = _settings.GetSettings()["FileFormat"];
			return !string.IsNullOrEmpty(isCsv) && isCsv.Equals("csv", StringComparison.InvariantCultureIgnoreCase);
		}

		bool IsDocxExport()
		{
			if (_settings == null)
				return false;
			var isDocx = _settings.GetSettings()["FileFormat"];
			return !string.IsNullOrEmpty(isDocx) && isDocx.Equals("ooxml", StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// DOCM needs FileFormat ooxml and TOCAutoUpdate converting to true; if either value is
		/// empty, the result is false.
		/// </summary>
		bool IsDocmExport()
		{
			if (_settings == null)
				return false;
			var isDocx = _settings.GetSettings()["FileFormat"];
			var isDocm = _settings.GetSettings()["TOCAutoUpdate"];
			if (string.IsNullOrEmpty(isDocx))
				return false;
			if (string.IsNullOrEmpty(isDocm))
				return false;
			return Convert.ToBoolean(isDocm) && isDocx.Equals("ooxml", StringComparison.InvariantCultureIgnoreCase);
		}

		public override string Extension
		{
			get
			{
				if (_settings == null)
					return string.Empty;
				switch (ExportType)
				{
					case ExportType.Image:
						var imageType = _settings.GetSettings()["ImageType"];
						// The extension is the image type lower-cased behind a dot, so PNG gives
						// .png.
						return "." + imageType.ToLowerInvariant();
					case ExportType.Html:
						return _forceOneFile ? ".mht" : ".html";
					case ExportType.Pdf:
						return ".pdf";
					case ExportType.Word:
						return IsDocxExport() ? IsDocmExport() ? ".docm" : ".docx" : ".doc";
					case ExportType.Xml:
						return ".xml";
					case ExportType.Xls:
						return IsXlsxExport() ? ".xlsx" : ".xls";
					case ExportType.ExcelTD:
						return IsCsvExport() ? ".csv" : ".xlsx";
					// Csv, Json, Txt and every other unlisted type get an empty extension.
					default:
						return string.Empty;
				}
			}
		}

		public override object ExportOptions
		{
			// Returns the live settings object, so changes made through it reach the getters above
			// and are copied by DoExport.
			get { return _settings; }
		}

		public override void DoExport(IExportViewer viewer, string fileName)
		{
			// Takes a copy of the settings on the calling thread before rendering starts; with no
			// settings, an empty collection is passed to the renderer.
			var settings = _settings == null ? new NameValueCollection() : new NameValueCollection(_settings.GetSettings());
			var task = Task.Run(() =>
								{
									try
									{
										// Single-file types other than Image render into one
										// FileStream at fileName, replacing any existing file;
										// Image always uses FileStreamProvider, even when it is
										// single-file.
										if (IsOneFileExport && ExportType != ExportType.Image)
										{
											using (var stream = new FileStream(fileName, FileMode.Create))
												viewer.Render(_export, new SingleStreamStreamProvider(stream), settings);
										}
										else
										{
											// Multi-file output goes into the folder of fileName,
											// with its name minus the extension as the base name
											// the provider uses.
											viewer.Render(_export, new FileStreamProvider(new DirectoryInfo(Path.GetDirectoryName(fileName)), Path.GetFileNameWithoutExtension(fileName)), settings);
										}
									}
									catch (Exception e)
									{
										// Render errors are passed to the viewer instead of
										// faulting the task, so Wait does not rethrow them.
										viewer.HandleError(e);
									}
								});
			// Blocks the caller until rendering ends, so DoExport returns only after output is
			// written.
			task.Wait();
			task.Dispose();
		}

		private void CreateRenderingExtension(ExportType type, out Extensibility.Rendering.IRenderingExtension extension, out Extensibility.Rendering.ISettings settings)
		{
			Assembly renderingExtensionAssembly = null;
			string renderingExtensionNameFormat = null;
			// Picks the assembly and full type name for each export type. Csv, Json and Txt come
			// from the XML export assembly, and Word, Xls and ExcelTD are tried only when
			// LoadExcelMsAssembly returns non-null.
			switch (type)
			{
				case ExportType.Html:
					renderingExtensionAssembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Html");
					renderingExtensionNameFormat = "GrapeCity.ActiveReports.Export.Html.Page.HtmlRenderingExtension";
					break;
				case ExportType.Pdf:
					renderingExtensionAssembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Pdf");
					renderingExtensionNameFormat = "GrapeCity.ActiveReports.Export.Pdf.Page.PdfRenderingExtension";
					break;
				case ExportType.Word:
					if (LoadExcelMsAssembly() != null)
					{
						renderingExtensionAssembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Word");
						renderingExtensionNameFormat = "GrapeCity.ActiveReports.Export.Word.Page.WordRenderingExtension";
					}
					break;
				case ExportType.Xls:
					if (LoadExcelMsAssembly() != null)
					{
						renderingExtensionAssembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Excel");
						renderingExtensionNameFormat = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelRenderingExtension";
					}
					break;
				case ExportType.Xml:
					renderingExtensionAssembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
					renderingExtensionNameFormat = "GrapeCity.ActiveReports.Export.Xml.Page.XmlRenderingExtension";
					break;
				case ExportType.Image:
					renderingExtensionAssembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Image");
					renderingExtensionNameFormat = "GrapeCity.ActiveReports.Export.Image.Page.ImageRenderingExtension";
					break;
				case ExportType.Csv:
					renderingExtensionAssembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
					renderingExtensionNameFormat = "GrapeCity.ActiveReports.Export.Text.Page.CsvRenderingExtension";
					break;
				case ExportType.Json:
					renderingExtensionAssembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
					renderingExtensionNameFormat = "GrapeCity.ActiveReports.Export.Text.Page.JsonRenderingExtension";
					break;
				case ExportType.Txt:
					renderingExtensionAssembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
					renderingExtensionNameFormat = "GrapeCity.ActiveReports.Export.Text.Page.TxtRenderingExtension";
					break;
				case ExportType.ExcelTD:
					if (LoadExcelMsAssembly() != null)
					{
						renderingExtensionAssembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Excel");
						renderingExtensionNameFormat = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelTransformationDevice";
					}

					break;
				default:
					break;
			}
			extension = null;
			settings = null;
			Type extensionType;
			try
			{
				// The type lookup ignores case and returns null instead of throwing when the name
				// is absent; an exception here still leaves the export disabled.
				extensionType = (renderingExtensionAssembly != null) ? renderingExtensionAssembly.GetType(renderingExtensionNameFormat, false, true) : null;
			}
			catch (Exception)
			{
				return;
			}

			if (extensionType == null)
				return;
			try
			{
				// Any failure while creating the instance leaves both extension and settings null.
				extension = (Extensibility.Rendering.IRenderingExtension)Activator.CreateInstance(extensionType);
			}
			catch (Exception)
			{
				return;
			}

			try
			{
				// An extension that is not IConfigurable, or that throws from
				// GetSupportedSettings, is dropped, so Enabled becomes false.
				var configurable = extension as Extensibility.Rendering.IConfigurable;

				if (configurable != null)
					settings = configurable.GetSupportedSettings(_isFpl);
				else
				{
					extension = null;
					return;
				}
			}
			catch (Exception)
			{
				extension = null;
				return;
			}

			// Presets values once the settings exist: HTML gets MhtOutput equal to the one-file
			// flag, Word always gets UseMhtOutput true, and Image gets Pagination equal to the FPL
			// flag.
			switch (type)
			{
				case ExportType.Html:
					SetPropertyIfAny(settings, "MhtOutput", _forceOneFile);
					break;
				case ExportType.Word:
					SetPropertyIfAny(settings, "UseMhtOutput", true);
					break;
				case ExportType.Image:
					SetPropertyIfAny(settings, "Pagination", _isFpl);
					break;
				case ExportType.Pdf:
					break;
			}
		}

		/// <summary>
		/// Rendering extension that, when the report offers a PageDocument service, saves its
		/// snapshot into the primary stream as application/json; otherwise it writes nothing, and
		/// the settings are ignored.
		/// </summary>
		private class JsonRe : Extensibility.Rendering.IRenderingExtension
		{
			/// <summary>
			/// Settings object with no entries; ApplySettings discards what it is given.
			/// </summary>
			internal class Settings : Extensibility.Rendering.ISettings
			{

				public NameValueCollection GetSettings()
				{
					return new NameValueCollection();
				}

				public void ApplySettings(NameValueCollection settings)
				{

				}
			}

			/// <summary>
			/// The shorter overloads forward with empty settings and no cancellation.
			/// </summary>
			public void Render(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport report, Extensibility.Rendering.IO.StreamProvider streamProvider)
			{
				Render(report, streamProvider, new NameValueCollection(), CancellationToken.None);
			}

			public void Render(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport report, Extensibility.Rendering.IO.StreamProvider streamProvider, NameValueCollection settings)
			{
				Render(report, streamProvider, settings, CancellationToken.None);
			}

			public void Render(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport report, Extensibility.Rendering.IO.StreamProvider streamProvider, NameValueCollection settings, CancellationToken cancellationToken)
			{
				if (report.GetService(typeof(GrapeCity.ActiveReports.Document.PageDocument)) is GrapeCity.ActiveReports.Document.PageDocument document)
				{
					using (var s = streamProvider.CreatePrimaryStream("application/json", "json").OpenStream())
					{
						document.SaveSnapshot(s, false);
					}
				}
			}
		}



		/// <summary>
		/// Sets a public property by reflection only when settings is non-null and its runtime type
		/// has that property with a public setter; otherwise it does nothing. The value must fit
		/// the property type, such as a bool for MhtOutput.
		/// </summary>
		private static void SetPropertyIfAny(Extensibility.Rendering.ISettings settings, string property, object value)
		{
			if (settings == null)
				return;
			PropertyInfo propertyInfo = settings.GetType().GetProperty(property);
			if (propertyInfo == null)
				return;
			MethodInfo setter = propertyInfo.GetSetMethod();
			if (setter == null)
				return;
			setter.Invoke(settings, new[] { value });
		}
	}
#pragma warning restore 1591
}
