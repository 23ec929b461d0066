/*
 * Offers a page-report rendering extension as an export choice in the Windows viewer. The
 * extension is loaded by reflection from a separate export assembly chosen by ExportType. The
 * constructor creates the extension and its settings object once, and Enabled is false when
 * loading, creating or configuring the extension fails. IsOneFileExport, Filter and Extension read
 * the live settings on every call, so option changes the user makes alter the dialog filter, the
 * extension and the output layout. DoExport renders on a pool thread into one file stream or
 * through a file-stream provider rooted at the target's folder, and blocks until rendering ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Export;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	internal class PageExport : Export
	{
		/// <summary>
		/// Null when the assembly, type or IConfigurable check fails in CreateRenderingExtension;
		/// the constructor then disables the export.
		/// </summary>
		private readonly IRenderingExtension _export;
		/// <summary>
		/// Also returned as ExportOptions, so the options the user edits are the same object the
		/// getters below read.
		/// </summary>
		private readonly ISettings _settings;
		/// <summary>
		/// Passed to GetSupportedSettings; it also drives the Image Pagination setting and which
		/// properties are hidden.
		/// </summary>
		private readonly bool _isFpl;
		/// <summary>
		/// Only changes behaviour for Html, where it selects single-file MHT naming, filter and
		/// extension.
		/// </summary>
		private readonly bool _forceOneFile;

		public PageExport(ExportType exportType, bool isFpl)
			: this(exportType, isFpl, false)
		{
		}

		public PageExport(ExportType exportType, bool isFpl, bool forceOneFile)
			: base(exportType)
		{
			_forceOneFile = forceOneFile;
			_isFpl = isFpl;
			// CreateRenderingExtension reads _isFpl and _forceOneFile, so both fields must be
			// assigned before this call.
			CreateRenderingExtension(exportType, out _export, out _settings);
			Enabled = _export != null;
			// For example, Html with forceOneFile looks up "PageMhtDisplayName", and Pdf looks up
			// "PagePdfDisplayName".
			string resourceName = string.Format(
				"Page{0}DisplayName",
				exportType == ExportType.Html && _forceOneFile ? "Mht" : exportType.ToString());
			DisplayName = ExportResources.GetResource(resourceName);
		}

		public override bool IsOneFileExport
		{
			get
			{
				// With no settings there is nothing to request several files, so the export is
				// treated as single-file.
				if (_settings == null)
					return true;
				switch (ExportType)
				{
					case ExportType.Image:
						bool pagination;
						// Image is single-file unless Pagination parses as true; "True" gives
						// false, while a missing or unparsable value gives true.
						return !(bool.TryParse(_settings.GetSettings()["Pagination"], out pagination) && pagination);

					case ExportType.ExcelTD:
						string fileformat = _settings.GetSettings()["FileFormat"];
						// ExcelTD is multi-file only for CSV, compared ignoring case; a missing
						// FileFormat counts as empty and stays single-file.
						return !"CSV".Equals(fileformat ?? string.Empty, StringComparison.InvariantCultureIgnoreCase);

					case ExportType.Html:
						bool hasResource;
						// Html becomes multi-file only when MhtOutput parses as false; a missing
						// or unparsable value leaves it single-file.
						if (bool.TryParse(_settings.GetSettings()["MhtOutput"], out hasResource) && !hasResource)
							return false;
						break;

				}
				return true;
			}
		}

		/// <summary>
		/// Names of settings hidden from the options editor; null hides none.
		/// </summary>
		public override IList<string> FilteredProperties
		{
			get
			{
				switch (ExportType)
				{
					case ExportType.Image:
						// In FPL mode the constructor forces Pagination to true, so the user
						// cannot change it.
						return _isFpl ? new[] { "Pagination" } : null;
					case ExportType.Html:
						// Forced MHT also hides settings that only apply to multi-file HTML
						// output.
						return _forceOneFile ? new[] { "MhtOutput", "StyleStream", "RenderingEngine", "EmbedImages" } : new[] { "MhtOutput" };
					case ExportType.Word:
						return new[] { "UseMhtOutput" };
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
						// ImageType is upper-cased first, so "png" maps to PngFilter; any other
						// type falls through to AllFilesFilter.
						string type = _settings.GetSettings()["ImageType"].ToUpperInvariant();
						switch (type)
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
						}
						return ExportResources.GetResource("AllFilesFilter");
					case ExportType.Html:
						return ExportResources.GetResource(_forceOneFile ? "MhtFilter" : "HtmlFilter");
					case ExportType.Pdf:
						return ExportResources.GetResource("PdfFilter");
					case ExportType.Word:
						// FileFormat "ooxml" with TOCAutoUpdate true gives the docm filter,
						// "ooxml" alone gives docx, and anything else gives doc.
						return ExportResources.GetResource(IsDocxExport() ? (IsDocmExport()  ? "DocmFilter" : "DocxFilter") : "DocFilter");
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
				}
				// Types without a case, such as Rdf, look up "<Type>Filter" and fall back to
				// AllFilesFilter when that resource is null.
				return ExportResources.GetResource(ExportType.ToString() + "Filter") ??
					ExportResources.GetResource("AllFilesFilter");
			}
		}
		/// <summary>
		/// True only when the FileFormat setting equals "xlsx" ignoring case; no settings or an
		/// empty value give false.
		/// </summary>
		private bool IsXlsxExport()
		{
			if (_settings == null)
				return false;

			string FileFormat = _settings.GetSettings()["FileFormat"];

			return !string.IsNullOrEmpty(FileFormat) && FileFormat.Equals("xlsx", StringComparison.InvariantCultureIgnoreCase);
		}
		/// <summary>
		/// True only when FileFormat equals "csv" ignoring case, which also makes ExcelTD output
		/// multi-file.
		/// </summary>
		private bool IsCsvExport()
		{
			if (_settings == null)
				return false;

			string FileFormat = _settings.GetSettings()["FileFormat"];

			return !string.IsNullOrEmpty(FileFormat) && FileFormat.Equals("csv", StringComparison.InvariantCultureIgnoreCase);
		}
		/// <summary>
		/// Word treats FileFormat "ooxml", ignoring case, as the docx family.
		/// </summary>
		private bool IsDocxExport()
		{
			if (_settings == null)
				return false;

			string FileFormat = _settings.GetSettings()["FileFormat"];

			return !string.IsNullOrEmpty(FileFormat) && FileFormat.Equals("ooxml", StringComparison.InvariantCultureIgnoreCase);
		}
		/// <summary>
		/// Both FileFormat and TOCAutoUpdate must be present; if either is missing the result is
		/// false.
		/// </summary>
		private bool IsDocmExport()
		{
			if (_settings == null)
				return false;

			string FileFormat = _settings.GetSettings()["FileFormat"];
			string TocAutoUpdate = _settings.GetSettings()["TOCAutoUpdate"];

			if (string.IsNullOrEmpty(FileFormat))
				return false;

			if (string.IsNullOrEmpty(TocAutoUpdate))
				return false;

			// Convert.ToBoolean accepts "true" or "false" in any case, so "TRUE" with "ooxml"
			// yields docm.
			return Convert.ToBoolean(TocAutoUpdate) && FileFormat.Equals("ooxml", StringComparison.InvariantCultureIgnoreCase);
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
						string type = _settings.GetSettings()["ImageType"];
						// The extension is the lower-cased ImageType, so "TIFF" gives ".tiff".
						return "." + type.ToLowerInvariant();
					case ExportType.Html:
						return _forceOneFile ? ".mht" : ".html";
					case ExportType.Pdf:
						return ".pdf";
					case ExportType.Word:
						return IsDocxExport() ? (IsDocmExport() ? ".docm" : ".docx") : ".doc";
					case ExportType.Xml:
						return ".xml";
					case ExportType.Xls:
						return IsXlsxExport() ? ".xlsx" : ".xls";
					case ExportType.ExcelTD:
						return IsCsvExport() ? ".csv" : ".xlsx";
				}
				// Csv, Json, Txt and any other type get no default extension here.
				return string.Empty;
			}
		}

		public override object ExportOptions
		{
			get { return _settings; }
		}

		public override void DoExport(IExportViewer viewer, string fileName)
		{
			// Copies the settings before the task starts, so edits made during rendering do not
			// reach this run.
			NameValueCollection settings = _settings == null ? new NameValueCollection() : new NameValueCollection(_settings.GetSettings());
			var task = Task.Run(() =>
			{
				try
				{
					// IsOneFileExport reads the live settings, not the copy, to choose between one
					// stream and several files.
					if (IsOneFileExport)
					{
						FileStream fs;
						switch (ExportType)
						{
							case ExportType.ExcelTD:
								fs = new FileStream(fileName, FileMode.Create);
								break;
							case ExportType.Image:
								// Image in single-file mode still uses a provider:
								// "C:\out\rep.png" gives folder C:\out and base name "rep".
								viewer.Render(_export, new FileStreamProvider(new DirectoryInfo(Path.GetDirectoryName(fileName)), Path.GetFileNameWithoutExtension(fileName)), settings);
								return;
							default:
								fs = new FileStream(fileName, FileMode.Create);
								break;
						}

						// Disposing here closes the file whether Render returns or throws.
						using (fs)
						{
							viewer.Render(_export, new SingleStreamStreamProvider(fs), settings);
						}
						return;
					}

					// Multi-file formats write next to fileName, using its name without the
					// extension as the base.
					viewer.Render(_export, new FileStreamProvider(new DirectoryInfo(Path.GetDirectoryName(fileName)), Path.GetFileNameWithoutExtension(fileName)), settings);
				}
				catch (Exception e)
				{
					// Errors are passed to the viewer and never leave DoExport.
					viewer.HandleError(e);
				}
			});
			// Blocks the caller until the background render and error handling finish.
			task.Wait();
			task.Dispose();
		}

		/// <summary>
		/// Word, Xls and ExcelTD choose an assembly only when LoadExcelMsAssembly returns non-null;
		/// otherwise both outputs stay null. Csv, Json and Txt share the Xml assembly.
		/// </summary>
		private void CreateRenderingExtension(ExportType exportType, out IRenderingExtension export, out ISettings settings) {
			Assembly assembly = null;
			string className = null;
			switch (exportType) {
				case ExportType.Html:
					assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Html");
					className = "GrapeCity.ActiveReports.Export.Html.Page.HtmlRenderingExtension";
					break;
				case ExportType.Pdf:
					assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Pdf");
					className = "GrapeCity.ActiveReports.Export.Pdf.Page.PdfRenderingExtension";
					break;
				case ExportType.Word:
					if (Export.LoadExcelMsAssembly() != null) {
						assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Word");
						className = "GrapeCity.ActiveReports.Export.Word.Page.WordRenderingExtension";
					}
					break;
				case ExportType.Xls:
					if (Export.LoadExcelMsAssembly() != null) {
						assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Excel");
						className = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelRenderingExtension";
					}
					break;
				case ExportType.Xml:
					assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
					className = "GrapeCity.ActiveReports.Export.Xml.Page.XmlRenderingExtension";
					break;
				case ExportType.Image:
					assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Image");
					className = "GrapeCity.ActiveReports.Export.Image.Page.ImageRenderingExtension";
					break;
				case ExportType.Csv:
					assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
					className = "GrapeCity.ActiveReports.Export.Text.Page.CsvRenderingExtension";
					break;
				case ExportType.Json:
					assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
					className = "GrapeCity.ActiveReports.Export.Text.Page.JsonRenderingExtension";
					break;
				case ExportType.Txt:
					assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
					className = "GrapeCity.ActiveReports.Export.Text.Page.TxtRenderingExtension";
					break;
				case ExportType.ExcelTD:
					if (Export.LoadExcelMsAssembly() != null) {
						assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Excel");
						className = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelTransformationDevice";
					}
					break;
			}
			// Both outputs start null, so every early return below leaves the export disabled.
			export = null;
			settings = null;
			Type type;
			try
			{
				// Case-insensitive lookup that returns null instead of throwing when the type is
				// absent; a null assembly also gives a null type.
				type = assembly?.GetType(className, false, true);
			}
			catch (Exception)
			{
				return;
			}
			if (type == null)
				return;

			try
			{
				export = Activator.CreateInstance(type) as IRenderingExtension;
			}
			catch (Exception)
			{
				return;
			}
			try
			{
				// An extension that is not IConfigurable is discarded, which disables the export.
				if (export is IConfigurable configurable)
				{
					settings = configurable.GetSupportedSettings(_isFpl);
				}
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
			// Sets the same settings that FilteredProperties hides, so the user cannot override
			// them.
			switch (exportType)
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
			}
		}

		/// <summary>
		/// Sets a public writable property by reflection, and does nothing if the settings are null
		/// or the property is missing or read-only.
		/// </summary>
		private static void SetPropertyIfAny(ISettings settings, string propertyName, object value)
		{
			if (settings == null)
				return;
			PropertyInfo propertyInfo = settings.GetType().GetProperty(propertyName);
			if (propertyInfo == null)
				return;
			MethodInfo setMethod = propertyInfo.GetSetMethod();
			if (setMethod == null)
				return;
			setMethod.Invoke(settings, new[] { value });
		}
		private class JsonRe : IRenderingExtension
		{
			public void Render(IReport report, StreamProvider streamProvider)
			{
				Render(report, streamProvider, new NameValueCollection(), CancellationToken.None);
			}

			public void Render(IReport report, StreamProvider streamProvider, NameValueCollection settings)
			{
				Render(report, streamProvider, settings, CancellationToken.None);
			}

			public void Render(IReport report, StreamProvider streamProvider, NameValueCollection settings, CancellationToken cancellationToken)
			{
				PageDocument pageDocument = report.GetService(typeof(PageDocument)) as PageDocument;
				if (pageDocument != null)
				{
					using (var rootStream = streamProvider.CreatePrimaryStream("application/json", "json").OpenStream())
					{
						pageDocument.SaveSnapshot(rootStream, false);
					}
				}
			}
			internal class Settings : ISettings
			{
				public NameValueCollection GetSettings()
				{
					return new NameValueCollection();
				}

				public void ApplySettings(NameValueCollection settings)
				{
				}
			}
		}
	}
}
