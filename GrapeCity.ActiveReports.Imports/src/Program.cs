/*
 * Entry point of the console import tool: it parses the arguments, sets up trace output, expands
 * the input path into ConvertionItems and converts them one at a time. Main sets the static
 * _parameters field first, and every helper reads it, so no helper may run before parsing.
 * ConvertItem hands each item to one converter method per source format. Those methods log through
 * Trace and return false on the errors they expect. Main catches any other exception, so one bad
 * file does not stop the rest of the batch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Registry;
using GrapeCity.ActiveReports.Imports.Access;
using GrapeCity.ActiveReports.Imports.Crystal;
using GrapeCity.ActiveReports.Imports.Excel;
using GrapeCity.ActiveReports.Imports.Properties;
using GrapeCity.ActiveReports.Imports.Rpx;
using GrapeCity.ActiveReports.Rdl.Import;
using GrapeCity.ActiveReports.Rdl.Persistence;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Imports
{
	internal class Program
	{
		private static ConversionParameters _parameters;

		[STAThread]
		private static void Main(string[] args)
		{
			_parameters = CommandLineParser.ParseCommandLine(args);

			if (_parameters.Help)
			{
				Console.WriteLine(Resources.Help);
				return;
			}

			InitTrace();

			//Register chart report item to the registry.
			ChartReportItemRegistrar.Register();

			// null means nothing was found at the input path; an empty list is still logged, as
			// zero reports.
			IList<ConvertionItems> convertionItems = GetConvertionItems();

			if (convertionItems == null)
			{
				Trace.WriteLine(Resources.Error_No_reports_found);
				return;
			}
			Trace.WriteLine(string.Format(Resources.Log_NumReportsFound, convertionItems.Count));

			foreach (ConvertionItems convertionItem in convertionItems)
			{
				// Affects only the format name shown in the log: any non-Section target, Unknown
				// included, is labelled RDL while AllowCpl is on.
				bool isRdlExport = convertionItem.TargetReportType != TargetReportTypes.Section && _parameters.AllowCpl;
				Trace.WriteLine(string.Format(Resources.Log_ConvertItem, convertionItem.SourceFileName, convertionItem.SourceReportType,
											  convertionItem.TargetFileName, isRdlExport ? "RDL" : convertionItem.TargetReportType.ToString()));
				// Only emits a warning; the conversion still goes ahead with the given file name.
				ValidateOutputPath(convertionItem);

				bool result = false;
				try
				{
					// Exceptions not handled inside the converter methods are logged here and
					// leave result false, and the loop moves on to the next item.
					result = ConvertItem(convertionItem);
				}
				catch (Exception ex)
				{
					Trace.TraceError(ex.Message);
				}

				Trace.WriteLine(result ? Resources.Log_ConvertItemSuccess : Resources.Log_ConvertItemError);
			}
		}

		/// <summary>
		/// Warns when the target extension does not match the target kind, for example format rpx
		/// writing to out.rdlx. Unknown targets and names without an extension are not checked, and
		/// extension case is ignored.
		/// </summary>
		private static void ValidateOutputPath(ConvertionItems convertionItems)
		{
			if (convertionItems.TargetReportType == TargetReportTypes.Unknown)
				return;

			var extension = Path.GetExtension(convertionItems.TargetFileName);

			if (!string.IsNullOrEmpty(extension))
			{
				extension = extension.ToLowerInvariant();
				switch (convertionItems.TargetReportType)
				{
					case TargetReportTypes.Section:
						if (extension != ".rpx")
						{
							Trace.TraceWarning(Resources.Log_ExtensionNotCorrespondsFormat);
						}
						break;
					case TargetReportTypes.Page:
						if (extension != ".rdlx")
						{
							Trace.TraceWarning(Resources.Log_ExtensionNotCorrespondsFormat);
						}
						break;
				}
			}
		}

		private static void InitTrace()
		{
			// Both listeners share a filter that drops Information events and events from the
			// ExpressionInfo source. The filter applies to event calls such as Trace.TraceError
			// and Trace.TraceWarning; plain Trace.WriteLine output reaches the listeners
			// unfiltered.
			Trace.Listeners.Add(new ConsoleTraceListener { Filter = new ConsoleImportTraceFilter() });
			// AutoFlush pushes each message to the console and the log file at once, so earlier
			// output is kept if the process stops partway through a batch.
			Trace.AutoFlush = true;

			if (!string.IsNullOrEmpty(_parameters.LogFile))
			{
				Trace.Listeners.Add(new TextWriterTraceListener(_parameters.LogFile) { Filter = new ConsoleImportTraceFilter() });
			}
		}

		/// <summary>
		/// An Unknown source returns false without logging anything here; Main then records the
		/// item as failed.
		/// </summary>
		private static bool ConvertItem(ConvertionItems convertionItem)
		{
			bool result;

			switch (convertionItem.SourceReportType)
			{
				case SourceReportTypes.Crystal:
					result = ConvertCrystal(convertionItem);
					break;
				case SourceReportTypes.Access:
					result = ConvertAccess(convertionItem);
					break;
				case SourceReportTypes.Excel:
					result = ConvertExcel(convertionItem);
					break;
				case SourceReportTypes.Rpx:
					result = ConvertRpx(convertionItem);
					break;
				case SourceReportTypes.SSRS:
					result = ConvertRdl(convertionItem);
					break;
				default:
					result = false;
					break;
			}
			return result;
		}

		private static bool ConvertRdl(ConvertionItems convertionItem)
		{
			try
			{
				// CreateDirectory does nothing when the folder already exists.
				if (_parameters.OutPath != null)
					Directory.CreateDirectory(_parameters.OutPath);

				// RDL sources are converted only to Page targets.
				if (convertionItem.TargetReportType != TargetReportTypes.Page)
				{
					Trace.TraceError(Resources.Error_UnsupportedTargetExtension);
					return false;
				}

				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.StartReportConversion, convertionItem.SourceFileName, LogFormats.Rdl));

				var options = new ImportOptions();

				// The mode is compared case-insensitively; a missing -TbConversionMode (null) or
				// any other word selects SmartConvert.
				switch (_parameters.TextBoxConversionMode?.ToLower())
				{
					case "all":
						options.TextBoxOptions.ConversionType = TextBoxConversionType.ConvertAll;
						break;
					case "none":
						options.TextBoxOptions.ConversionType = TextBoxConversionType.None;
						break;
					default:
						options.TextBoxOptions.ConversionType = TextBoxConversionType.SmartConvert;
						break;
				}

				// Without the switch, the tablix conversion type keeps the ImportOptions default.
				if (_parameters.UseTablixSmartConversion)
				{
					options.TablixOptions.ConversionType = TablixConversionType.SmartConvert;
				}


				options.ChartOptions.ConvertToDV = true;
				// The imported report is serialized straight to the item's target path through
				// PersistenceFilter.
				var report = new ReportImporter().ImportRdl(new FileInfo(convertionItem.SourceFileName), options);
				new PersistenceFilter(
						ReportComponentFactory.Instance,
						report, new DefaultResourceLocator()).SerializeRoot(report, new FileInfo(convertionItem.TargetFileName));

				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.ReportConversionSuccess, convertionItem.SourceFileName));

				Trace.WriteLine(string.Format(Resources.Log_SaveFile, convertionItem.TargetFileName));

				return true;
			}
			catch (Exception ex)
			{
				// Every exception is caught here, so ConvertRdl never throws to Main.
				Trace.TraceError(string.Format(Resources.ReportConversionFail, convertionItem.SourceFileName) + ", " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Converts every report in the database and writes each one to OutPath under the report's
		/// own name, as .rdlx or .rpx; the item's TargetFileName is not used. On IO or Access
		/// import errors it also prints the usage text.
		/// </summary>
		private static bool ConvertAccess(ConvertionItems convertionItem)
		{
			try
			{
				var convertationFile = new FileInfo(convertionItem.SourceFileName);
				// Checked before the output folder is touched, so nothing is created when Access
				// is missing.
				if (!AccessConverter.IsAccessInstalled)
				{
					Trace.TraceError(Resources.Error_AccessIsNotInstalled);
					return false;
				}
				var di = new DirectoryInfo(_parameters.OutPath);
				if (di != null && !di.Exists)
				{
					di.Create();
				}

				if (convertionItem.TargetReportType == TargetReportTypes.Page)
				{
					PageReport[] result;
					// The converter is disposed as soon as conversion returns; saving works only
					// with the returned report objects.
					using (var converter = CreateAccessConverter(convertationFile))
					{
						result = converter.ConvertToPage(converter.AllReports);
					}
					foreach (var r in result)
					{
						var targetFileName = Path.Combine(_parameters.OutPath, r.Report.Name + ".rdlx");
						Trace.WriteLine(string.Format(Resources.Log_SaveFile, targetFileName));
						r.Save(new FileInfo(targetFileName));
					}
					return true;
				}
				else if (convertionItem.TargetReportType == TargetReportTypes.Section)
				{
					SectionReport[] result;
					using (var converter = CreateAccessConverter(convertationFile))
					{
						result = converter.ConvertToSection(converter.AllReports);
					}
					foreach (var r in result)
					{
						var targetFileName = Path.Combine(_parameters.OutPath, r.Name + ".rpx");
						Trace.WriteLine(string.Format(Resources.Log_SaveFile, targetFileName));
						// Section layouts are written as indented XML with new lines entitized,
						// the same settings the Crystal path uses.
						using (var writer = XmlWriter.Create(targetFileName, new XmlWriterSettings() { Indent = true, NewLineHandling = NewLineHandling.Entitize }))
						{
							r.SaveLayout(writer);
						}
					}
					return true;
				}
			}
			catch (IOException ex)
			{
				Trace.TraceError(ex.Message);
				Console.WriteLine(Resources.Help);
				return false;
			}
			catch (AccessImportException ex)
			{
				Trace.TraceError(ex.Message);
				Console.WriteLine(Resources.Help);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Unlike the Access path, this converts one report to the item's TargetFileName, using a
		/// converter built from the DataSource and ConnectionString options.
		/// </summary>
		private static bool ConvertCrystal(ConvertionItems convertionItem)
		{
			try
			{
				var convertationFile = new FileInfo(convertionItem.SourceFileName);
				// Checked before the output folder is created, as in ConvertAccess.
				if (!CrystalConverter.IsCrystalInstalledAndSupported)
				{
					Trace.TraceError(Resources.Error_CrystalIsNotInstalled);
					return false;
				}

				Directory.CreateDirectory(_parameters.OutPath);

				if (convertionItem.TargetReportType == TargetReportTypes.Page)
				{
					var convert = CreateCrystalConverter();
					convert.LogCrystalVertion();
					PageReport result = convert.ConvertToPage(convertationFile);
					Trace.WriteLine(string.Format(Resources.Log_SaveFile, convertionItem.TargetFileName));
					result.Save(new FileInfo(convertionItem.TargetFileName));
					return true;
				}
				else if (convertionItem.TargetReportType == TargetReportTypes.Section)
				{
					var convert = CreateCrystalConverter();
					convert.LogCrystalVertion();
					SectionReport result = convert.ConvertToSection(convertationFile);
					Trace.WriteLine(string.Format(Resources.Log_SaveFile, convertionItem.TargetFileName));
					using (XmlWriter writer = XmlWriter.Create(convertionItem.TargetFileName, new XmlWriterSettings() { Indent = true, NewLineHandling = NewLineHandling.Entitize }))
					{
						result.SaveLayout(writer);
					}
					return true;
				}
			}
			catch (IOException ex)
			{
				Trace.TraceError(ex.Message);
				return false;
			}
			catch (CrystalImportException ex)
			{
				Trace.TraceError(ex.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Accepts only Page output. AllowCpl chooses ConvertToRdl over ConvertToPage; both get
		/// every sheet from GetSheets plus the merge-sheets and formula-as-text switches. Each
		/// returned entry is saved as OutPath\&lt;key without extension&gt;.rdlx, so one workbook
		/// can produce several files.
		/// </summary>
		private static bool ConvertExcel(ConvertionItems convertionItem)
		{
			try
			{
				if (_parameters.OutPath != null)
					Directory.CreateDirectory(_parameters.OutPath);

				if (convertionItem.TargetReportType == TargetReportTypes.Page)
				{
					var converSourceFile = new FileInfo(convertionItem.SourceFileName);

					var convertedReports = _parameters.AllowCpl
											   ? ExcelConverter.ConvertToRdl(converSourceFile,
																	  ExcelConverter.GetSheets(converSourceFile), _parameters.MergeSheets, _parameters.FormulaAsText)
											   : ExcelConverter.ConvertToPage(converSourceFile,
																		 ExcelConverter.GetSheets(converSourceFile), _parameters.MergeSheets, _parameters.FormulaAsText);

					foreach (KeyValuePair<string, Report> pair in convertedReports)
					{
						string outFileName = Path.Combine(_parameters.OutPath, Path.GetFileNameWithoutExtension(pair.Key) + ".rdlx");
						Trace.WriteLine(string.Format(Resources.Log_SaveFile, outFileName));
						new PersistenceFilter(
							ReportComponentFactory.Instance,
							pair.Value, new DefaultResourceLocator()).SerializeRoot(pair.Value, new FileInfo(outFileName));
					}
				}
				else
				{
					// Caught just below, which turns a non-Page target into a logged error and a
					// false result.
					throw new ExcelImportException(Resources.Error_ImportExcel_WrongOutputFormat);
				}
			}
			catch (IOException ex)
			{
				Trace.TraceError(ex.Message);
				return false;
			}
			catch (ExcelImportException ex)
			{
				Trace.TraceError(ex.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// RPX input is converted only to Page targets; AllowCpl picks ConvertToRdl, and otherwise
		/// ConvertToPage, which also takes the banded-list switch.
		/// </summary>
		private static bool ConvertRpx(ConvertionItems convertionItem)
		{
			try
			{
				if (_parameters.OutPath != null)
					Directory.CreateDirectory(_parameters.OutPath);

				if (convertionItem.TargetReportType != TargetReportTypes.Page)
				{
					Trace.TraceError(Resources.Error_UnsupportedTargetExtension);
					return false;
				}

				var converter = CreateRpxConverter();

				PageReport result = _parameters.AllowCpl
					? converter.ConvertToRdl(new FileInfo(convertionItem.SourceFileName), _parameters.UseNewChart)
					: converter.ConvertToPage(new FileInfo(convertionItem.SourceFileName), _parameters.UseBandedListMode, _parameters.UseNewChart);

				Trace.WriteLine(string.Format(Resources.Log_SaveFile, convertionItem.TargetFileName));
				result.Save(new FileInfo(convertionItem.TargetFileName));
			}
			catch (Exception ex) when (ex is IOException || ex is RpxImportException)
			{
				// The exception filter lets every other exception type pass up to Main's handler.
				Trace.TraceError(ex.Message);
				return false;
			}

			return true;
		}

		private static AccessConverter CreateAccessConverter(FileInfo sourceFile)
		{
			// AllowCpl is the only option the Access converter receives here.
			return new AccessConverter(sourceFile)
			{
				AllowCpl = _parameters.AllowCpl,
			};
		}

		private static CrystalConverter CreateCrystalConverter()
		{
			return new CrystalConverter(_parameters.DataSource, _parameters.ConnectionString, string.Empty)
			{
				AllowCpl = _parameters.AllowCpl,
			};
		}

		private static RpxConverter CreateRpxConverter()
		{
			return new RpxConverter();
		}

		/// <summary>
		/// Expands InPath in one of three ways. An existing file gives one item. A folder path
		/// without '*' gives one item for each top-level file with a supported source extension. A
		/// path containing '*' is split into a folder and a search pattern. Returns null when the
		/// folder does not exist or no separator comes before the '*'.
		/// </summary>
		private static IList<ConvertionItems> GetConvertionItems()
		{
			if (File.Exists(_parameters.InPath))
			{
				return new List<ConvertionItems> { new ConvertionItems(_parameters.InPath, GetOutPath(), _parameters.OutFormat) };
			}

			int indexOfWildCard = _parameters.InPath.IndexOf("*");
			if (indexOfWildCard < 0)
			{
				if (!Directory.Exists(_parameters.InPath))
				{
					return null;
				}

				return new List<ConvertionItems>(
					Directory.GetFiles(_parameters.InPath)
					.Select(fileName => new
					{
						fileName,
						extension = (Path.GetExtension(fileName) ?? string.Empty).ToLowerInvariant(),
					})
					.Where(s => s.extension == ".rpt" || s.extension == ".rdl" || s.extension == ".mdb" || s.extension == ".accdb" || s.extension == ".xlsx" || s.extension == ".rpx")
					.Select(s => new ConvertionItems(
						s.fileName,
						Path.Combine(_parameters.OutPath, Path.GetFileNameWithoutExtension(s.fileName) + "." + _parameters.OutFormat), _parameters.OutFormat)));
			}

			// Searches backward from the first '*', so C:\in\*.rpt gives folder C:\in and pattern
			// *.rpt. Matches are not filtered by extension, so an unsupported file becomes an
			// Unknown item and fails later.
			int indexOfLastSeparator = _parameters.InPath.LastIndexOf(Path.DirectorySeparatorChar, indexOfWildCard);
			if (indexOfLastSeparator < 0)
			{
				return null;
			}

			string fullPath = _parameters.InPath.Substring(0, indexOfLastSeparator);
			string wildCardFileName = _parameters.InPath.Remove(0, indexOfLastSeparator + 1);

			// Directory.GetFiles already returns paths that include fullPath, so they are used as
			// they are.
			return new List<ConvertionItems>(
				Directory.GetFiles(fullPath, wildCardFileName)
				.Select(fileName => new
				{
					fileName,
					fullName = fileName,
				})
				.Select(s => new ConvertionItems(
					s.fullName,
					Path.Combine(_parameters.OutPath, Path.GetFileNameWithoutExtension(s.fileName) + "." + _parameters.OutFormat), _parameters.OutFormat)));
		}

		/// <summary>
		/// Used for an existing input file, where it gives OutPath\&lt;input
		/// name&gt;.&lt;format&gt;; for example InPath d\Sales.rpt, OutPath out and format rdlx
		/// give out\Sales.rdlx.
		/// </summary>
		private static string GetOutPath()
		{
			return File.Exists(_parameters.InPath)
				? Path.Combine(_parameters.OutPath, Path.GetFileNameWithoutExtension(_parameters.InPath) + "." + _parameters.OutFormat)
				: _parameters.OutPath;
		}

		/// <summary>
		/// Passes every event type except Information, and drops anything from the ExpressionInfo
		/// trace source.
		/// </summary>
		private class ConsoleImportTraceFilter : TraceFilter
		{
			public override bool ShouldTrace(TraceEventCache cache, string source, TraceEventType eventType, int id, string formatOrMessage, object[] args, object data1, object[] data)
			{
				return eventType != TraceEventType.Information && source != "ExpressionInfo";
			}
		}
	}
}
