/*
 * Wraps a section-report exporter created by reflection from a per-format assembly and type name,
 * and gives the viewer's export UI its display name, file filter, extension and editable options.
 * The constructor builds the exporter through CreateExportFilter and enables the export only when
 * that returns an instance. Filter and Extension switch on the export type: HTML becomes
 * single-file MHT when forceOneFile is set, and XLS versus XLSX is decided by reading the
 * exporter's FileFormat property each time. DoExport hands the exporter to the viewer with either
 * a newly created file stream or a FileInfo, depending on IsOneFileExport.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Export;
using MessageBox = System.Windows.Forms.MessageBox;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
#pragma warning disable 1591
	/// <summary>
	/// Wraps a section-report IDocumentExport loaded by reflection; the exporter object itself
	/// serves as the editable options.
	/// </summary>
	internal class SectionExport : Export
	{
		/// <summary>
		/// Null when no exporter type was found for the export type; the constructor then leaves
		/// the export disabled.
		/// </summary>
		readonly IDocumentExport _export;
		readonly bool _forceOneFile;
		/// <summary>
		/// A null list means nothing is hidden, and GetFilteredProperties returns null in every
		/// case except non-CrossPlatform PDF.
		/// </summary>
		List<string> _filteredProperties;

		/// <summary>
		/// Defaults to multi-file HTML and skips the RDF assembly check.
		/// </summary>
		public SectionExport(ExportType type)
			: this(type, false, false)
		{
		}

		public SectionExport(ExportType type, bool forceOneFile, bool checkRdfRe)
			: base(type)
		{
			_forceOneFile = forceOneFile;
			_export = CreateExportFilter(type);
			// When checkRdfRe is set, this export also requires the Rdf export assembly to load.
			Enabled = _export != null && (!checkRdfRe || (checkRdfRe && CheckRdfRe()));
			// The resource key is built from the format name, e.g. Html with forceOneFile gives
			// SectionMhtDisplayName, while Pdf gives SectionPdfDisplayName.
			DisplayName = ExportResources.GetResource(string.Format("Section{0}DisplayName", type == ExportType.Html && _forceOneFile ? "Mht" : type.ToString()));
		}

		private bool CheckRdfRe()
		{
			try
			{
				// A load exception as well as a null result makes this return false.
				var assembly = Assembly.LoadWithPartialName("SOLDENIX.ActiveReports.Export.Rdf") ??
							   Assembly.Load(GrapeCity.ActiveReports.Viewer.Win.Internal.AssemblyNames2.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Rdf"));
				return assembly != null;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public override bool IsOneFileExport
		{
			// Only non-forced HTML is written as multiple files.
			get { return ExportType != ExportType.Html || _forceOneFile; }
		}

		public override IList<string> FilteredProperties
		{
			get { return _filteredProperties; }
		}

		public override string Filter
		{
			get
			{
				switch (ExportType)
				{
					case ExportType.Html:
						var htmlResId = _forceOneFile ? "MhtFilter" : "HtmlFilter";
						return ExportResources.GetResource(htmlResId);
					case ExportType.Pdf:
						return ExportResources.GetResource("PdfFilter");
					case ExportType.Word:
						return ExportResources.GetResource("RtfFilter");
					case ExportType.Xls:
						// Both spreadsheet formats share ExportType.Xls, so the exporter's current
						// FileFormat picks the filter; changing that option through ExportOptions
						// changes the filter and extension too.
						var xlsResId = IsXlsxExport(_export) ? "XlsxFilter" : "XlsFilter";
						return ExportResources.GetResource(xlsResId);
					case ExportType.Xml:
						return ExportResources.GetResource("TxtFilter");
					case ExportType.Image:
						return ExportResources.GetResource("TiffFilter");
					default:
						return ExportResources.GetResource("AllFilesFilter");
				}
			}
		}

		public override string Extension
		{
			get
			{
				switch (ExportType)
				{
					case ExportType.Html:
						return _forceOneFile ? ".mht" : ".html";
					case ExportType.Pdf:
						return ".pdf";
					case ExportType.Word:
						return ".rtf";
					case ExportType.Xls:
						return IsXlsxExport(_export) ? ".xlsx" : ".xls";
					case ExportType.Image:
						return ".tiff";
					case ExportType.Xml:
						return ".txt";
					default:
						return String.Empty;
				}
			}
		}

		public override object ExportOptions
		{
			// The exporter instance itself is returned, so edits made through the options editor
			// change the object that DoExport later passes to the viewer.
			get { return _export; }
		}

		/// <summary>
		/// The export runs on a separate task and is waited on, so the call still returns only
		/// after the file is written.
		/// </summary>
		public override void DoExport(IExportViewer viewer, string fileName)
		{
			var task = new Task(() =>
			{
				try
				{
					// Single-file formats get a stream created or truncated at fileName and closed
					// after the export; multi-file HTML receives a FileInfo instead of a stream.
					if (IsOneFileExport)
					{
						using (Stream stream = new FileStream(fileName, FileMode.Create))
							viewer.Export(_export, stream);
					}
					else
						viewer.Export(_export, new FileInfo(fileName));
				}
				catch (Exception e)
				{
					// Errors are reported through the viewer rather than rethrown, so Wait returns
					// normally even after a failed export.
					viewer.HandleError(e);
				}
			});

			task.Start();
			task.Wait();
			task.Dispose();
		}

		internal static bool IsXlsxExport(IDocumentExport export)
		{
			if (export == null)
				return false;
			// FileFormat is looked up on the runtime type of the exporter; one without a public
			// readable FileFormat counts as not XLSX.
			PropertyInfo propertyInfo = export.GetType().GetProperty("FileFormat");
			if (propertyInfo == null)
				return false;
			MethodInfo getter = propertyInfo.GetGetMethod();
			if (getter == null)
				return false;
			var format = getter.Invoke(export, new object[0]);
			if (format == null) return false;
			try
			{
				// A FileFormat value of 2 is treated as XLSX; a value that cannot be converted
				// counts as not XLSX.
				return Convert.ToInt32(format) == 2;
			}
			catch (InvalidCastException)
			{
				return false;
			}
		}

		/// <summary>
		/// Returns null when the export type has no case below or when the assembly or type is not
		/// found; GetType is called so that a missing type gives null instead of throwing, and the
		/// name match ignores case.
		/// </summary>
		internal static IDocumentExport CreateExportFilter(ExportType exportType)
		{
			Assembly exportAssembly = null;
			string exportClassName = null;
			switch (exportType)
			{
				case ExportType.Image:
					exportAssembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Image");
					exportClassName = "GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport";
					break;
				case ExportType.Html:
					exportAssembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Html");
					exportClassName = "GrapeCity.ActiveReports.Export.Html.Section.HtmlExport";
					break;
				case ExportType.Pdf:
					exportAssembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Pdf");
					exportClassName = "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport";
					break;
				case ExportType.Word:
					// Word and Xls exporters are only created when LoadExcelMsAssembly returns an
					// assembly; otherwise the filter stays null and the export is disabled.
					if (LoadExcelMsAssembly() != null)
					{
						exportAssembly = LoadAssembly("SOLDENIX.ActiveReports.Export.Word");
						exportClassName = "GrapeCity.ActiveReports.Export.Word.Section.RtfExport";
					}
					break;
				case ExportType.Xls:
					if (LoadExcelMsAssembly() != null)
					{
						exportAssembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Excel");
						exportClassName = "GrapeCity.ActiveReports.Export.Excel.Section.XlsExport";
					}
					break;
				case ExportType.Xml:
					exportAssembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
					exportClassName = "GrapeCity.ActiveReports.Export.Xml.Section.TextExport";
					break;
			}

			var exportClass = (exportAssembly != null) ? exportAssembly.GetType(exportClassName, false, true) : null;
			var filter = (IDocumentExport)(exportClass != null ? Activator.CreateInstance(exportClass) : null);
			// The text exporter is set to UTF-8 output; this assumes the type exposes a settable
			// Encoding property.
			if (exportClass != null && exportType == ExportType.Xml)
				exportClass.GetProperty("Encoding").GetSetMethod().Invoke(filter, new object[] { System.Text.Encoding.UTF8 });
			return filter;
		}

		/// <summary>
		/// Must be called for the mode to take effect; until then, no properties are filtered.
		/// </summary>
		internal void SetMode(CompatibilityModes mode)
		{
			_filteredProperties = GetFilteredProperties(ExportType, mode);
		}

		private static List<string> GetFilteredProperties(ExportType type, CompatibilityModes mode)
		{
			// In CrossPlatform mode nothing is hidden; otherwise a PDF export hides Watermark.
			if (mode == CompatibilityModes.CrossPlatform)
				return null;

			if (type == ExportType.Pdf)
				return new List<string> { "Watermark" };
			return null;
		}
	}
#pragma warning restore 1591
}
