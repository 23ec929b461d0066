/*
 * Offers a section-report IDocumentExport filter as an export choice in the Windows viewer.
 * CreateExportFilter loads the filter by reflection, and the filter object itself is returned as
 * ExportOptions for the user to edit. Plain HTML is the only multi-file output. DoExport runs
 * viewer.Export on a task and waits for it, and errors go to HandleError. Hidden properties stay
 * null until SetMode supplies a compatibility mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Export;

using GrapeCity.ActiveReports.Viewer.Win.Internal.Export;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	internal class SectionExport : Export
	{
		private readonly IDocumentExport _export;
		private readonly bool _forceOneFile;
		/// <summary>
		/// Null until SetMode is called.
		/// </summary>
		private List<string> _filteredProperties;

		public SectionExport(ExportType exportType)
			: this(exportType, false, false)
		{ }

		public SectionExport(ExportType exportType, bool forceOneFile, bool showRdfExportFormats)
			: base(exportType)
		{
			_forceOneFile = forceOneFile;
			_export = CreateExportFilter(exportType);
			// Needs a filter; when showRdfExportFormats is set, the RDF assembly must also load.
			Enabled = (_export != null) && (!showRdfExportFormats || (showRdfExportFormats && CheckRdfRe()));
			DisplayName = ExportResources.GetResource(string.Format("Section{0}DisplayName",
				exportType == ExportType.Html && _forceOneFile ? "Mht" : exportType.ToString()));
		}

		private bool CheckRdfRe()
		{
			try
			{
				return Assembly.Load(AssemblyNameProvider.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Rdf")) != null;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public override bool IsOneFileExport
		{
			get
			{
				// Only HTML without forced MHT produces several files.
				return ExportType != ExportType.Html || _forceOneFile;
			}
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
					case ExportType.Image:
						return ExportResources.GetResource("TiffFilter");
					case ExportType.Html:
						return ExportResources.GetResource(_forceOneFile ? "MhtFilter" : "HtmlFilter");
					case ExportType.Pdf:
						return ExportResources.GetResource("PdfFilter");
					case ExportType.Word:
						return ExportResources.GetResource("RtfFilter");
					case ExportType.Xls:
						// Reads FileFormat from the filter itself, so switching it in the options
						// changes the filter and the extension.
						return ExportResources.GetResource(IsXlsxExport(_export) ? "XlsxFilter" : "XlsFilter");
					case ExportType.Xml:
						// The Xml type uses the text filter and saves as .txt.
						return ExportResources.GetResource("TxtFilter");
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
					case ExportType.Image:
						return ".tiff";
					case ExportType.Html:
						return _forceOneFile ? ".mht" : ".html";
					case ExportType.Pdf:
						return ".pdf";
					case ExportType.Word:
						return ".rtf";
					case ExportType.Xls:
						return IsXlsxExport(_export) ? ".xlsx" : ".xls";
					case ExportType.Xml:
						return ".txt";
					default:
						return string.Empty;
				}
			}
		}

		public override object ExportOptions
		{
			get { return _export; }
		}

		public override void DoExport(IExportViewer viewer, string fileName)
		{
			// The task is created unstarted, so Start must run before Wait or Wait would not
			// return.
			var task = new Task(() =>
			{
				try
				{
					if (IsOneFileExport)
					{
						using (FileStream stream = new FileStream(fileName, FileMode.Create))
						{
							viewer.Export(_export, stream);
						}
					}
					else
					{
						// Passing a FileInfo lets the exporter write several files, such as HTML
						// with its resources.
						viewer.Export(_export, new System.IO.FileInfo(fileName));
					}
				}
				catch (Exception e)
				{
					viewer.HandleError(e);
				}
			});
			task.Start();
			task.Wait();
			task.Dispose();
		}

		/// <summary>
		/// Reads FileFormat by reflection; a missing property, missing getter or null value gives
		/// false. An enum value whose number is 1 counts as xlsx.
		/// </summary>
		internal static bool IsXlsxExport(IDocumentExport export)
		{
			if (export == null)
				return false;
			PropertyInfo fileFormatProp = export.GetType().GetProperty("FileFormat");

			if (fileFormatProp == null)
				return false;

			MethodInfo getMethod = fileFormatProp.GetGetMethod();

			if (getMethod == null)
				return false;

			object value = getMethod.Invoke(export, new object[0]);
			if (value == null)
				return false;
			try
			{
				return Convert.ToInt32(value) == 1;
			}
			catch (InvalidCastException)
			{
				return false;
			}
		}

		internal static IDocumentExport CreateExportFilter(ExportType exportType)
		{
			Assembly assembly = null;
			string className = null;
			switch (exportType)
			{
				case ExportType.Image:
					assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Image");
					className = "GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport";
					break;
				case ExportType.Html:
					assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Html");
					className = "GrapeCity.ActiveReports.Export.Html.Section.HtmlExport";
					break;
				case ExportType.Pdf:
					assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Pdf");
					className = "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport";
					break;
				case ExportType.Word:
					if (Export.LoadExcelMsAssembly() != null)
					{
						assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Word");
						className = "GrapeCity.ActiveReports.Export.Word.Section.RtfExport";
					}
					break;
				case ExportType.Xls:
					if (Export.LoadExcelMsAssembly() != null)
					{
						assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Excel");
						className = "GrapeCity.ActiveReports.Export.Excel.Section.XlsExport";
					}
					break;
				case ExportType.Xml:
					assembly = Export.LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
					className = "GrapeCity.ActiveReports.Export.Xml.Section.TextExport";
					break;
			}

			// Unsupported types or missing assemblies yield a null filter, which disables the
			// export.
			Type type = assembly?.GetType(className, false, true);
			IDocumentExport result = (IDocumentExport)(type != null ? Activator.CreateInstance(type) : null);
			switch (exportType)
			{
				case ExportType.Xml:
					if (type != null)
						type.GetProperty("Encoding").GetSetMethod().Invoke(result, new object[] { Encoding.UTF8 });
					break;
			}
			return result;
		}

		internal void SetMode(CompatibilityModes mode)
		{
			_filteredProperties = GetFilteredProperties(ExportType, mode);
		}

		/// <summary>
		/// CrossPlatform hides nothing; any other mode hides Watermark for Pdf only.
		/// </summary>
		private static List<string> GetFilteredProperties(ExportType type, CompatibilityModes mode)
		{
			switch (mode)
			{
				case CompatibilityModes.CrossPlatform:
					return null;
			}
			switch (type)
			{
				case ExportType.Pdf:
					return new List<string>() { "Watermark" };
			}
			return null;
		}
	}
}
