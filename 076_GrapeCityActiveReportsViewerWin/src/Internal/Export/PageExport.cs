/*
 * Exports a page report in one chosen format. The rendering extension is created by reflection
 * from an assembly picked for that format, and its settings object is kept alongside it. The
 * display name, file filter, extension and the one-file-or-many choice are all read from those
 * settings. If no extension could be created, the export is disabled. DoExport copies the current
 * settings and renders on a worker thread, writing either one file or a set of files named after
 * the chosen path, and it blocks until rendering ends.
 */
using GrapeCity.ActiveReports.Rendering.IO;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	/// <summary>
	/// One-format page export.
	/// </summary>
	internal class PageExport : Export
	{
		/// <summary>
		/// Null when the format's assembly, type or IConfigurable check fails in
		/// CreateRenderingExtension; Enabled mirrors this.
		/// </summary>
		private readonly IRenderingExtension _export;
		private readonly ISettings _settings;
		/// <summary>
		/// Passed to GetSupportedSettings and decides whether Image exports force Pagination on and
		/// hide it.
		/// </summary>
		private readonly bool _isFpl;
		/// <summary>
		/// For Html, selects the single-file MHT variant: display name, filter, extension, hidden
		/// properties and the MhtOutput value all follow it.
		/// </summary>
		private readonly bool _forceOneFile;

		public PageExport(ExportType exportType, bool isFpl) : this(exportType, isFpl, false)
		{
		}

		public PageExport(ExportType exportType, bool isFpl, bool forceOneFile) : base(exportType)
		{
			_forceOneFile = forceOneFile;
			// Both flags must be assigned before CreateRenderingExtension runs, because it reads
			// _isFpl and _forceOneFile while building and presetting the settings.
			_isFpl = isFpl;
			CreateRenderingExtension(exportType, out _export, out _settings);
			Enabled = _export != null;
			DisplayName = GetLocalizedDisplayName(exportType);
		}

		private string GetLocalizedDisplayName(ExportType exportType)
		{
			switch (exportType)
			{
				case ExportType.Csv:
					return ExportResources.PageCsvDisplayName;
				case ExportType.ExcelTD:
					return ExportResources.PageExcelTDDisplayName;
				case ExportType.Html:
					return _forceOneFile ? ExportResources.PageMhtDisplayName : ExportResources.PageHtmlDisplayName;
				case ExportType.Json:
					return ExportResources.PageJsonDisplayName;
				case ExportType.Image:
					return ExportResources.PageImageDisplayName;
				case ExportType.Pdf:
					return ExportResources.PagePdfDisplayName;
				case ExportType.Txt:
					return ExportResources.PageTxtDisplayName;
				case ExportType.Word:
					return ExportResources.PageWordDisplayName;
				case ExportType.Xls:
					return ExportResources.PageXlsDisplayName;
				case ExportType.Xml:
					return ExportResources.PageXmlDisplayName;
				case ExportType.Snapshot:
					return ExportResources.PageSnapshotDisplayName;
				default:
					return string.Empty;
			}
		}

		public override bool IsOneFileExport
		{
			get
			{
				// With no settings there are no options to say otherwise, so the export counts as
				// a single file.
				if (_settings == null)
					return true;

				if (ExportType == ExportType.Image)
				{
					// Only a Pagination value that parses as true makes the image export
					// multi-file; a missing or unparsable value leaves it one file.
					var paginationOn = false;
					var result = bool.TryParse(_settings.GetSettings()["Pagination"], out paginationOn);
					return !(result && paginationOn);
				}

				if (ExportType == ExportType.ExcelTD)
				{
					string formatType = _settings.GetSettings()["FileFormat"];
					// A FileFormat of "CSV" in any letter case makes ExcelTD multi-file; a null
					// format counts as not CSV.
					return !("CSV".Equals(formatType ?? string.Empty, StringComparison.InvariantCultureIgnoreCase));
				}
				
				if (ExportType == ExportType.Html)
				{
					// Only an explicit MhtOutput of false makes HTML multi-file; a missing or
					// unparsable value falls through to true.
					if (bool.TryParse(_settings.GetSettings()["MhtOutput"], out var createMht) && !createMht)
						return false;
				}

				return true;
			}
		}

		public override IList<string> FilteredProperties
		{
			get
			{
				switch (ExportType)
				{
					case ExportType.Image:
						// The names returned here are exactly the properties that
						// CreateRenderingExtension presets: Pagination for FPL images, MhtOutput
						// for Html and UseMhtOutput for Word.
						return _isFpl ? new[] {"Pagination"} : null;
					case ExportType.Html:
						return _forceOneFile ? new[] {"MhtOutput", "StyleStream", "RenderingEngine", "EmbedImages"} : new[] {"MhtOutput"};
					case ExportType.Word:
						return new[] {"UseMhtOutput"};
					default:
						return null;
				}
			}
		}

		public override string Filter
		{
			get
			{
				// Matches Extension: with no settings, both the filter and the extension are empty
				// strings.
				if (_settings == null)
					return string.Empty;
				switch (ExportType)
				{
					case ExportType.Image:
						return GetImageFilter();
					case ExportType.Html: return _forceOneFile ? ExportResources.MhtFilter : ExportResources.HtmlFilter;
					case ExportType.Pdf: return ExportResources.PdfFilter;
					case ExportType.Word: return GetWordFilter();
					case ExportType.Xml: return ExportResources.XmlFilter;
					case ExportType.Csv: return ExportResources.CsvFilter;
					case ExportType.Json: return ExportResources.JsonFilter;
					case ExportType.Txt: return ExportResources.TxtFilter;
					case ExportType.Xls: return IsXlsxExport() ? ExportResources.XlsxFilter : ExportResources.XlsFilter;
					case ExportType.ExcelTD: return IsCsvExport() ? ExportResources.CsvFilter : ExportResources.XlsxFilter;
					case ExportType.Rdf: return ExportResources.RdfFilter;
					case ExportType.Snapshot: return ExportResources.SnapshotFilter;
					default: return ExportResources.AllFilesFilter;
				}
			}
		}

		private string GetImageFilter()
		{
			// The ?. keeps a missing ImageType as null, which lands in the default BMP branch; for
			// example "png" becomes "PNG" and picks PngFilter.
			string format = _settings.GetSettings()["ImageType"]?.ToUpperInvariant();

			switch (format)
			{
				case "BMP":
					return ExportResources.BmpFilter;
				case "GIF":
					return ExportResources.GifFilter;
				case "JPEG":
					return ExportResources.JpegFilter;
				case "PNG":
					return ExportResources.PngFilter;
				case "TIFF":
					return ExportResources.TiffFilter;
				default:
					return ExportResources.BmpFilter;
			}
		}

		private string GetWordFilter()
		{
			// "ooxml" yields docx, or docm when TOCAutoUpdate is also true; any other FileFormat
			// falls back to the binary doc filter.
			if (!IsDocxExport()) return ExportResources.DocFilter;
			return IsDocmExport() ? ExportResources.DocmFilter : ExportResources.DocxFilter;
		}

		private bool IsXlsxExport()
		{
			if (_settings == null) return false;
			string format = _settings.GetSettings()["FileFormat"];
			return !string.IsNullOrEmpty(format) && format.Equals("xlsx", StringComparison.InvariantCultureIgnoreCase);
		}

		private bool IsCsvExport()
		{
			if (_settings == null) return false;
			string format = _settings.GetSettings()["FileFormat"];
			return !string.IsNullOrEmpty(format) && format.Equals("csv", StringComparison.InvariantCultureIgnoreCase);
		}

		private bool IsDocxExport()
		{
			if (_settings == null) return false;
			string format = _settings.GetSettings()["FileFormat"];
			return !string.IsNullOrEmpty(format) && format.Equals("ooxml", StringComparison.InvariantCultureIgnoreCase);
		}

		private bool IsDocmExport()
		{
			if (_settings == null) return false;
			string format = _settings.GetSettings()["FileFormat"];
			string autoUpdate = _settings.GetSettings()["TOCAutoUpdate"];
			if (string.IsNullOrEmpty(format))
				return false;
			if (string.IsNullOrEmpty(autoUpdate))
				return false;
			// Both settings must be present and non-empty, TOCAutoUpdate must read as true, and
			// FileFormat must be "ooxml" in any case.
			return Convert.ToBoolean(autoUpdate) && format.Equals("ooxml", StringComparison.InvariantCultureIgnoreCase);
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
						return "." + _settings.GetSettings()["ImageType"].ToLowerInvariant();
					case ExportType.Html:
						return _forceOneFile ? ".mht" : ".html";
					case ExportType.Pdf: return ".pdf";
					case ExportType.Word:
						if (!IsDocxExport()) return ".doc";
						return IsDocmExport() ? ".docm" : ".docx";
					case ExportType.Xml: return ".xml";
					case ExportType.Xls:
						return IsXlsxExport() ? ".xlsx" : ".xls";
					case ExportType.ExcelTD:
						return IsCsvExport() ? ".csv" : ".xlsx";
					case ExportType.Snapshot:
						return ".rdlx-snap";
					default:
						return string.Empty;
				}
			}
		}

		public override object ExportOptions
		{
			get { return _settings; }
		}

		public override void DoExport(IExportViewer viewer, string fileName)
		{
			// The settings are copied on the calling thread, so the worker renders from a fixed
			// set of values.
			var currentSettings = _settings == null ? new NameValueCollection()
				: new NameValueCollection(_settings.GetSettings());

			var task = Task.Run(() =>
			{
				try
				{
					// Image exports always go through the multi-file provider, even when
					// IsOneFileExport is true because pagination is off.
					if (IsOneFileExport && ExportType != ExportType.Image)
					{
						// FileMode.Create overwrites an existing file of the same name.
						using (FileStream stream = new FileStream(fileName, FileMode.Create))
						{
							viewer.Render(_export, new SingleStreamStreamProvider(stream), currentSettings);
						}
					}
					else
					{
						// The provider gets the folder and the base name without extension, so
						// "out\sales.html" yields folder "out" and base name "sales".
						viewer.Render(_export, new FileStreamProvider(new DirectoryInfo(Path.GetDirectoryName(fileName)),
							Path.GetFileNameWithoutExtension(fileName)), currentSettings);
					}
				}
				catch (Exception ex)
				{
					// Failures are handed to the viewer inside the task, so task.Wait below does
					// not rethrow them.
					viewer.HandleError(ex);
				}
			});

			// Blocks the caller until rendering finishes; the export is synchronous from the
			// caller's point of view.
			task.Wait();
			task.Dispose();
		}

		private void CreateRenderingExtension(ExportType exportType, out IRenderingExtension export, out ISettings settings)
		{
			Assembly assembly = null;
			string typeName = null;

			switch (exportType)
			{
				case ExportType.Html:
					{
						assembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Html");
						typeName = "GrapeCity.ActiveReports.Export.Html.Page.HtmlRenderingExtension";
						break;
					}
				case ExportType.Pdf:
					{
						assembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Pdf");
						typeName = "GrapeCity.ActiveReports.Export.Pdf.Page.PdfRenderingExtension";
						break;
					}
				case ExportType.Word:
					{
						// Word, Xls and ExcelTD load their assemblies only when
						// LoadExcelMsAssembly returns non-null; otherwise the assembly stays null
						// and the export ends disabled.
						if (LoadExcelMsAssembly() != null)
						{
							assembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Word");
							typeName = "GrapeCity.ActiveReports.Export.Word.Page.WordRenderingExtension";
						}

						break;
					}
				case ExportType.Xls:
					{
						if (LoadExcelMsAssembly() != null)
						{
							assembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Excel");
							typeName = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelRenderingExtension";
						}

						break;
					}
				case ExportType.Xml:
					{
						assembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
						typeName = "GrapeCity.ActiveReports.Export.Xml.Page.XmlRenderingExtension";
						break;
					}
				case ExportType.Image:
					{
						assembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Image");
						typeName = "GrapeCity.ActiveReports.Export.Image.Page.ImageRenderingExtension";
						break;
					}
				case ExportType.Csv:
					{
						assembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
						typeName = "GrapeCity.ActiveReports.Export.Text.Page.CsvRenderingExtension";
						break;
					}
				case ExportType.Json:
					{
						assembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
						typeName = "GrapeCity.ActiveReports.Export.Text.Page.JsonRenderingExtension";
						break;
					}
				case ExportType.Txt:
					{
						assembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
						typeName = "GrapeCity.ActiveReports.Export.Text.Page.TxtRenderingExtension";
						break;
					}
				case ExportType.ExcelTD:
					{
						if (LoadExcelMsAssembly() != null)
						{
							assembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Excel");
							typeName = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelTransformationDevice";
						}
						break;
					}
				case ExportType.Snapshot:
					{
						// Snapshot needs no reflection and skips the presets below, so it returns
						// at once.
						export = new SnapshotRenderingExtension();
						settings = new SnapshotRenderingExtension.Settings();
						return;
					}
			}

			// Both outputs are reset here so that every early return below leaves them null, or
			// leaves only settings null.
			export = null;
			settings = null;

			Type exportType2;
			try
			{
				// The type name is looked up without throwing and ignoring case; a null assembly
				// gives a null type, which ends the method.
				exportType2 = assembly?.GetType(typeName, false, true);
			}
			catch (Exception)
			{
				// ignored
				return;
			}

			if (exportType2 == null)
				return;

			try
			{
				// If construction throws, the assignment never happens and export stays null.
				export = (IRenderingExtension)Activator.CreateInstance(exportType2);
			}
			catch (Exception)
			{
				return;
			}

			try
			{
				// An extension that is not IConfigurable is dropped, because the class needs a
				// settings object for its filters and options.
				if (export is IConfigurable configurable)
					settings = configurable.GetSupportedSettings(_isFpl);
				else
				{
					export = null;
					return;
				}
			}
			catch (Exception)
			{
				export = null;
				return;
			}

			// These presets set the properties that FilteredProperties hides, so the values chosen
			// here cannot be changed in the options UI.
			switch (exportType)
			{
				case ExportType.Html:
					SetPropertyIfAny(settings, "MhtOutput", _forceOneFile);
					break;
				case ExportType.Word:
					SetPropertyIfAny(settings, "UseMhtOutput", true);
					break;
				case ExportType.Image:
					if (_isFpl)
						SetPropertyIfAny(settings, "Pagination", true);
					break;
			}
		}

		/// <summary>
		/// Sets a public writable property by name through reflection; it does nothing when the
		/// settings are null, the property is absent or it has no public setter.
		/// </summary>
		private static void SetPropertyIfAny(ISettings settings, string propertyName, object value)
		{
			if (settings == null)
				return;

			PropertyInfo pi = settings.GetType().GetProperty(propertyName);

			if (pi == null)
				return;

			MethodInfo set = pi.GetSetMethod();

			if (set == null)
				return;

			set.Invoke(settings, new object[]
			{
				value
			});
		}
	}
}
