/*
 * Turns a section-based report, loaded from an .rpx XML layout or passed in as an object, into a
 * PageReport. The result is either a fixed-page report or an RDLX report with one report section.
 * Each public method funnels into one pipeline that fills the target report step by step:
 * parameters, calculated-field substitution, page setup, script, main data source, optional banded
 * list, controls, charts and z-order, then placement. The source report, the target report, the
 * map from source controls to converted items and the overflow placeholders live in instance
 * fields, so each conversion overwrites the previous one's state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Imports.Rpx.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using PageDocument = GrapeCity.ActiveReports.PageReportModel;
using Band = GrapeCity.ActiveReports.Imports.Rpx.Internal.Band;

namespace GrapeCity.ActiveReports.Imports.Rpx
{
	/// <summary>Converts a report in .rpx format into a PageReport object.</summary>
	public sealed class RpxConverter
	{
		/// <summary>
		/// Source report being converted; set at the start of each conversion and read by every
		/// later step.
		/// </summary>
		private SectionReport _currentArReport;
		private PageReport _targetReport;
		/// <summary>
		/// Maps each source control to the item made from it. It is rebuilt per conversion, filled
		/// by item and chart conversion, and drives z-order, placement and cross-section sizing.
		/// </summary>
		private Dictionary<ARControl, ReportItem> _convertedControls;

		/// <summary>
		/// Name of the data source in converted report.
		/// </summary>
		internal const string DatasourceName = "DataSource1";

		/// <summary>
		/// Name of the data set in converted report.
		/// </summary>
		internal const string DatasetName = "DataSet1";

		/// <summary>
		/// Converts a rpx report into a PageReport object. Based on the rpx report it creates an rdlx report.
		/// </summary>
		/// <param name="rptFile"><see cref="FileInfo">Rpx file</see> to convert</param>
		/// <param name="useNewChart">Use new chart conversion</param>
		/// <returns>Converted <see cref="PageReport"/> object.</returns>
		public PageReport ConvertToRdl(FileInfo rptFile, bool useNewChart)
		{
			// Every RDLX entry point passes true for banded-list mode, so RDLX output is always
			// built around a banded list; only Page output can take the non-banded path.
			return ConvertReport(rptFile, ReportType.Rdl, true, useNewChart);
		}

		/// <summary>
		/// Converts a rpx report into a PageReport object. Based on the rpx report it creates an rdlx report.
		/// </summary>
		/// <param name="rptFile"><see cref="FileInfo">Rpx file</see> to convert</param>
		/// <returns>Converted <see cref="PageReport"/> object.</returns>
		public PageReport ConvertToRdl(FileInfo rptFile)
		{
			return ConvertReport(rptFile, ReportType.Rdl, true, false);
		}
		/// <summary>
		/// Converts a <see cref="SectionReport"/> object into a PageReport object. Based on the rpx report it creates an rdlx report.
		/// </summary>
		/// <param name="report"><see cref="SectionReport"/> to convert</param>
		/// <param name="useNewChart">Use new chart conversion</param>
		/// <returns>Converted <see cref="PageReport"/> object.</returns>
		public PageReport ConvertToRdl(SectionReport report, bool useNewChart)
		{
			return ConvertReport(report, ReportType.Rdl, true, useNewChart);
		}
		/// <summary>
		/// Converts a rpx report into a PageReport object.
		/// </summary>
		/// <param name="rptFile"><see cref="FileInfo">Rpx file</see> to convert</param>
		/// <param name="bandedListMode">If true, imports an fpl report as rdlx</param>
		/// <param name="useNewChart">Use new chart conversion</param>
		/// <returns>Converted <see cref="PageReport"/> object.</returns>
		public PageReport ConvertToPage(FileInfo rptFile, bool bandedListMode, bool useNewChart)
		{
			return ConvertReport(rptFile, ReportType.Page, bandedListMode, useNewChart);
		}
		/// <summary>
		/// Converts a rpx report into a PageReport object.
		/// </summary>
		/// <param name="rptFile"><see cref="FileInfo">Rpx file</see> to convert</param>
		/// <param name="bandedListMode">If true, imports an fpl report as rdlx</param>
		/// <returns>Converted <see cref="PageReport"/> object.</returns>
		public PageReport ConvertToPage(FileInfo rptFile, bool bandedListMode)
		{
			return ConvertReport(rptFile, ReportType.Page, bandedListMode, false);
		}

		/// <summary>
		/// Converts a <see cref="SectionReport"/> object into a PageReport object.
		/// </summary>
		/// <param name="report">A <see cref="SectionReport"/> to convert</param>
		/// <param name="bandedListMode">If true, imports an fpl report as rdlx</param>
		/// <param name="useNewChart">Use new chart conversion</param>
		/// <returns>Converted <see cref="PageReport"/> object.</returns>
		public PageReport ConvertToPage(SectionReport report, bool bandedListMode, bool useNewChart)
		{
			return ConvertReport(report, ReportType.Page, bandedListMode, useNewChart);
		}
		/// <summary>
		/// Overflow placeholders for extra columns in Page mode; filled by CreateBandedList, sized
		/// and placed by SerializeBandedList, and emptied after every conversion.
		/// </summary>
		private List<OverflowPlaceHolder> _ophs = new List<OverflowPlaceHolder>();

		private PageReport ConvertReport(FileInfo rptFile, ReportType reportType, bool isBandedListMode, bool useNewChart)
		{
			// The trace shows RDLX for Rdl and the enum's own name otherwise; the SectionReport
			// overload writes no such line.
			Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Strings.StartReportConversion, rptFile.Name,
										  reportType == ReportType.Rdl ? @"RDLX" : reportType.ToString()));

			_currentArReport = LoadRpxReport(rptFile);
			// The report must be loaded before CreateReport, which reads its page size and blanks
			// its printer names.
			_targetReport = CreateReport(rptFile.FullName, reportType);

			ConvertReport(reportType, isBandedListMode, useNewChart);

			return _targetReport;
		}

		private PageReport ConvertReport(SectionReport report, ReportType reportType, bool isBandedListMode, bool useNewChart)
		{
			_currentArReport = report;
			_targetReport = CreateReport(report.Name, reportType);

			ConvertReport(reportType, isBandedListMode, useNewChart);

			return _targetReport;
		}

		private void ConvertReport(ReportType reportType, bool isBandedListMode, bool useNewChart)
		{
			try
			{
				// Reset per run so items from an earlier conversion on the same instance are not
				// placed again.
				_convertedControls = new Dictionary<ARControl, ReportItem>();

				ConvertDeclaredReportParameters();
				// Calculated fields are inlined into control DataField values before the data
				// source and the controls are converted, since both read DataField.
				ConvertCalculatedFields();
				ConvertReportMarginsAndPaperOrientation(reportType == ReportType.Page);
				CopyScript();

				// The main data source must be added before the banded list, items and charts: the
				// banded list takes its data set name, and later steps test whether DataSources[0]
				// uses the XML provider.
				var dataSetName = ConvertMainDataSource(isBandedListMode);

				BandedListDefinition bandedList = null;
				if (isBandedListMode)
					bandedList = CreateBandedList(dataSetName, reportType);

				bool isCPL = reportType == ReportType.Rdl;

				// Available width is the per-column banded list width in banded mode, else the
				// section width for RDLX, else the page width. Cross-section controls are
				// converted only for non-banded Page output.
				ConvertReportItems(isBandedListMode ? bandedList.Width : isCPL ? _targetReport.Report.ReportSections[0].Width : _targetReport.Report.PageWidth, isCPL, !isCPL && !isBandedListMode);

				ConvertCharts(isBandedListMode ? bandedList.Width : isCPL ? _targetReport.Report.ReportSections[0].Width : _targetReport.Report.PageWidth, reportType, useNewChart);

				// Runs after both item and chart conversion so z-indexes cover every converted
				// control.
				ConvertZLevel();

				if (isBandedListMode)
				{
					InsertConvertedControlsToBandedList(bandedList, reportType);
					SerializeBandedList(bandedList, reportType);
				}
				else
				{
					InsertConvertedControlsToPage();
					UpdateCrossSectionControls();

					// Background watermark
					Watermark2Background(_currentArReport, _targetReport);
				}
			}
			finally
			{
				// Placeholders are cleared even when a step throws, so a later conversion does not
				// reuse them.
				_ophs.Clear();
			}
		}

		private PageReport CreateReport(string name, ReportType reportType)
		{
			// The printer names are blanked on the source document before its page size is read
			// below.
			_currentArReport.Document.Printer.PrinterName = string.Empty;
			_currentArReport.Document.Printer.PrinterSettings.PrinterName = string.Empty;

			var r = new PageReport();

			var sectionSize = _currentArReport.GetPageSize();
			var rdlPageWidth = sectionSize.Width.RoundLength(2);
			var rdlPageHeight = sectionSize.Height.RoundLength(2);

			// Page output puts a FixedPage holding one Page into the body; later steps add items
			// to Pages[0].
			if (reportType == ReportType.Page)
			{
				r.Report.PageHeight = rdlPageHeight;
				// Setting PageWidth first let calculate report width well.
				r.Report.PageWidth = r.Report.Width = rdlPageWidth;

				var fixedPage = new FixedPage { Name = "FixedPage1" };
				r.Report.Body = new Body { ReportItems = { fixedPage } };
				fixedPage.Pages.Add(new Page());
			}
			else
			{
				// RDLX output moves the report's default body, header, footer, columns and margins
				// into a single ReportSection and then clears them on the report, so later steps
				// must use ReportSections[0].
				var section = new PageDocument.ReportSection
				{
					Name = "ReportSection1",
					Body = r.Report.Body,
					Width = rdlPageWidth,
					Page =
					{
						Columns = r.Report.Body.Columns,
						ColumnSpacing = r.Report.Body.ColumnSpacing,
						PageFooter = r.Report.PageFooter,
						PageHeader = r.Report.PageHeader,
						LeftMargin = r.Report.LeftMargin,
						TopMargin = r.Report.TopMargin,
						RightMargin = r.Report.RightMargin,
						BottomMargin = r.Report.BottomMargin,
						PageWidth = rdlPageWidth,
						PageHeight = rdlPageHeight
					}
				};
				r.Report.ReportSections.Add(section);

				r.Report.Body = null;
				r.Report.PageFooter = null;
				r.Report.PageHeader = null;

				r.Report.Width = rdlPageWidth;
			}
			// Only the file name without extension is kept, e.g. Sales.rpx becomes Sales.
			r.Report.Name = Path.GetFileNameWithoutExtension(name);

			return r;
		}

		private SectionReport LoadRpxReport(FileInfo rptFile)
		{
			var report = new SectionReport();
			try
			{
				using (var fileStream = rptFile.OpenRead())
				using (var rdr = new StreamReader(fileStream, Encoding.UTF8))
				{
					var settings = new XmlReaderSettings();
					// DTD processing is prohibited, so a layout containing a document type
					// declaration fails to load.
					settings.DtdProcessing = DtdProcessing.Prohibit;
					using (var xr = XmlReader.Create(rdr, settings))
						report.LoadLayout(xr);
				}
			}
			catch (Exception)
			{
				// Any failure while opening, reading or parsing surfaces as an RpxImportException
				// naming the file's full path.
				throw new RpxImportException(string.Format(Strings.UnableToLoadReport, rptFile.FullName));
			}

			return report;
		}

		private void ConvertDeclaredReportParameters()
		{
			foreach (SectionReportModel.Parameter param in this._currentArReport.Parameters)
			{
				var p = QueryParameterBuilder.ConvertToReportParameter(param);
				// Names are compared case-sensitively; the first parameter with a given name is
				// kept and later ones are skipped.
				if (_targetReport.Report.ReportParameters.Any(p2 => p2.Name.Equals(p.Name)))
					continue;
				_targetReport.Report.ReportParameters.Add(p);
			}
		}

		private void ConvertCalculatedFields()
		{
			// Convert calculated fields
			// Calculated field references replace by their formula here
			foreach (ARControl control in _currentArReport.Sections.Cast<Section>()
				.SelectMany(ar => ar.Controls.Cast<ARControl>()))
			{
				// Matching is by substring, so a DataField containing the field name anywhere
				// counts. The break means at most one calculated field, the first in collection
				// order, is substituted per control.
				foreach (GrapeCity.ActiveReports.Data.Field field in _currentArReport.CalculatedFields)
				{
					if (control.DataField != null && control.DataField.Contains(field.Name))
					{
						// A leading '=' is stripped so the formula can be spliced into another
						// expression, e.g. '=A+B' becomes 'A+B'.
						var formula = field.Formula.StartsWith("=") ? field.Formula.Substring(1) : field.Formula;
						// If field is a string and is being concatenated by + sign.
						if (field.FieldType == GrapeCity.ActiveReports.Data.FieldTypeEnum.String)
						{
							// For string fields the DataField is first replaced by the formula
							// with each '+' turned into '&', and the name replacement below then
							// runs on that result.
							control.DataField = formula.Replace('+', '&');
						}
						control.DataField = control.DataField.Replace(field.Name, formula);
						break;
					}
				}
			}
		}

		private void ConvertReportMarginsAndPaperOrientation(bool isFpl)
		{
			// With no page settings the report keeps the size and margins set by CreateReport.
			if (_currentArReport.PageSettings == null)
				return;
			var sectionSize = _currentArReport.GetPageSize();
			_targetReport.Report.SetPageSize(sectionSize);
			// Default and Portrait are portrait, otherwise landscape
			var orientation =
				_currentArReport.PageSettings.Orientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Default
				|| _currentArReport.PageSettings.Orientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait
					? PaperOrientation.Portrait
					: PaperOrientation.Landscape;
			// Page output keeps margins and orientation on the report itself; RDLX keeps them on
			// the first section's page. Source margins are taken as inches.
			if (isFpl)
			{
				_targetReport.Report.LeftMargin = new GrapeCity.ActiveReports.PageReportModel.Length(
					_currentArReport.PageSettings.Margins.Left, Length.Unit.Inches);
				_targetReport.Report.TopMargin = new GrapeCity.ActiveReports.PageReportModel.Length(
					_currentArReport.PageSettings.Margins.Top, Length.Unit.Inches);
				_targetReport.Report.RightMargin = new GrapeCity.ActiveReports.PageReportModel.Length(
					_currentArReport.PageSettings.Margins.Right, Length.Unit.Inches);
				_targetReport.Report.BottomMargin = new GrapeCity.ActiveReports.PageReportModel.Length(
					_currentArReport.PageSettings.Margins.Bottom, Length.Unit.Inches);
				_targetReport.Report.PaperOrientation = orientation;
			}
			else
			{
				_targetReport.Report.ReportSections[0].Page.LeftMargin = new GrapeCity.ActiveReports.PageReportModel.Length(
					_currentArReport.PageSettings.Margins.Left, Length.Unit.Inches);
				_targetReport.Report.ReportSections[0].Page.TopMargin = new GrapeCity.ActiveReports.PageReportModel.Length(
					_currentArReport.PageSettings.Margins.Top, Length.Unit.Inches);
				_targetReport.Report.ReportSections[0].Page.RightMargin = new GrapeCity.ActiveReports.PageReportModel.Length(
					_currentArReport.PageSettings.Margins.Right, Length.Unit.Inches);
				_targetReport.Report.ReportSections[0].Page.BottomMargin = new GrapeCity.ActiveReports.PageReportModel.Length(
					_currentArReport.PageSettings.Margins.Bottom, Length.Unit.Inches);
				_targetReport.Report.ReportSections[0].Page.PaperOrientation = orientation;
			}
		}

		private void CopyScript()
		{
			string script = _currentArReport.Script;
			if (string.IsNullOrEmpty(script))
				return;

			// Comment line continuation
			script = '\'' + script.Replace(Environment.NewLine,
				Environment.NewLine + '\'');

			// Every line of the script has been prefixed with an apostrophe, the Visual Basic
			// comment marker, so the source script is carried over as commented-out code; lines a
			// and b become 'a and 'b.
			_targetReport.Report.Code = script;
		}

		private BandedListDefinition CreateBandedList(string dataSetName, ReportType reportType)
		{
			// One column and empty spacing apply when there is no Detail section; spacing also
			// stays empty when it is not positive.
			var cols = 1;
			var colSpacing = PageDocument.Length.Empty;
			var detail = (Detail)_currentArReport.Sections.Cast<Section>().FirstOrDefault(s => s is Detail);
			if(detail != null)
			{
				cols = detail.ColumnCount;
				if (detail.ColumnSpacing > 0)
				{
					colSpacing = new PageDocument.Length(detail.ColumnSpacing, PageDocument.Length.Unit.Inches);
				}
			}

			var bandedList = new BandedListDefinition
			{
				Name = "ParentBandedList",
				CustomData = new CustomData { DataSetName = dataSetName }
			};
			// For RDLX the section page takes the column count and spacing, and the section width
			// becomes the print width. The banded list gets one column's share: a 6.5in width, 3
			// columns and 0.25in spacing give (6.5 - 0.5) / 3 = 2in.
			if (reportType == ReportType.Rdl)
			{
				_targetReport.Report.ReportSections[0].Page.Columns = cols;
				_targetReport.Report.ReportSections[0].Page.ColumnSpacing = colSpacing;
				_targetReport.Report.ReportSections[0].Width = StyleExpressionHelper.ToLength(_currentArReport.PrintWidth);
				// Calculate the Banded List width according to the number of columns.
				bandedList.Width = cols == 1 ? _targetReport.Report.ReportSections[0].Width :
				PageDocument.Length.Multiply(_targetReport.Report.ReportSections[0].Width - PageDocument.Length.Multiply(colSpacing, cols - 1), 1f / cols);
			}
			else
			{
				_targetReport.Report.Width = _targetReport.Report.PageWidth;
				// Note: We should set print width for banded list width and attach X extra placeholders which
				// X = cols - 1, These extra placeholders will be overflow targets of each distrubuted banded lists.
				var bandedListWidth = StyleExpressionHelper.ToLength(_currentArReport.PrintWidth);
				var maxWidth = _targetReport.Report.Width;
				// The print width is used as is only if it fits the page width together with both
				// margins; otherwise it becomes page width minus margins, e.g. an 8.5in page, 1in
				// margins and a 7in print width give 6.5in.
				var w = bandedListWidth + _targetReport.Report.LeftMargin + _targetReport.Report.RightMargin <= maxWidth
					? bandedListWidth
					: maxWidth - (_targetReport.Report.LeftMargin + _targetReport.Report.RightMargin);
				// Set banded list width by the number of columns
				if (cols > 1)
				{
					// Set banded list width by the number of columns
					bandedList.Width = PageDocument.Length.Multiply(w - PageDocument.Length.Multiply(colSpacing, cols - 1), 1f / cols);

					// Holds the previous placeholder so each OverflowName links to the next one,
					// forming the chain banded list -> Column2 -> Column3 and so on.
					OverflowPlaceHolder overflow = null;
					// Calculate position of the each overflow targets
					var accLeft = bandedList.Left + bandedList.Width + colSpacing;
					// One placeholder per extra column, each one column width plus spacing right
					// of the previous. With 2in columns and 0.25in spacing, Column2 starts 2.25in
					// and Column3 starts 4.5in right of the banded list's left edge.
					for (var i = 0; i < cols - 1; i++)
					{
						// Attach new placeholder here
						var oph = new OverflowPlaceHolder
						{
							Name = $"Column{i + 2}",
							Left = accLeft,
							Width = bandedList.Width,
						};
						_ophs.Add(oph);

						if (overflow != null)
							overflow.OverflowName = oph.Name;
						else
							bandedList.OverflowName = oph.Name;
						overflow = oph;
						accLeft = oph.Width + oph.Left + colSpacing;
					}
				}
				else
				{
					// 異常系、bandedListの右マージンと左マージンが指定された横幅以上に場合
					if (w < PageDocument.Length.Zero)
					{
						// The error names the margins when their sum exceeds the report width, and
						// the width otherwise.
						throw _targetReport.Report.LeftMargin + _targetReport.Report.RightMargin > _targetReport.Report.Width
							? new RpxImportException(Strings.IncorrectReportMargins)
							: new RpxImportException(Strings.IncorrectReportWidth);
					}

					bandedList.Width = w;
				}
			}
			return bandedList;
		}

		private Dictionary<Section, Band> CreateBandsFromSections(BandedListDefinition bandedList, ReportType reportType)
		{
			// pageWidth is computed from the page height minus top and bottom margins, which is
			// the printable height passed on to band building.
			var pageWidth = _targetReport.Report.PageHeight -
				(_targetReport.Report.TopMargin + _targetReport.Report.BottomMargin);
			// The count is checked because the main data source is added before this runs only
			// when one is imported.
			return SectionBandBuilder.BuildMatches(bandedList, _currentArReport.Sections, pageWidth, reportType, _targetReport.Report.DataSources.Count > 0 && _targetReport.Report.DataSources[0].ConnectionProperties.DataProvider.Equals("XML", StringComparison.InvariantCultureIgnoreCase));
		}

		private void ConvertCharts(PageDocument.Length width, ReportType reportType, bool useNewChart)
		{
			// Charts are gathered here because item conversion is given only non-chart controls.
			var charts = _currentArReport.Sections
				.Cast<Section>()
				.SelectMany(section => section.Controls
					.Cast<ARControl>(), (section, control) => new { section, control })
				.Where(x => x.control is ChartControl)
				.Select(x => x.control as ChartControl);

			// Tests whether the first data source, the main one when one was imported, uses the
			// XML provider. Chart data sources are appended after this check and so never come
			// first when a main source exists.
			var isXmlDatasource = _targetReport.Report.DataSources.Count > 0 && _targetReport.Report.DataSources[0].ConnectionProperties.DataProvider.Equals("XML", StringComparison.InvariantCultureIgnoreCase);
			var config = new ChartConverter.Config
			{
				Type = reportType,
				Width = width,
				UseNewChart = useNewChart,
				IsXmlDatasource = isXmlDatasource
			};
			var result = ChartConverter.BuildCharts(charts, config);

			foreach (var image in result.EmbeddedImages)
				_targetReport.Report.EmbeddedImages.Add(image);
			foreach (var dataTableInfo in result.DataSets)
			{
				// A chart may supply a data source, a data set, both or neither; only the non-null
				// parts are added.
				if (dataTableInfo.Source != null)
					_targetReport.Report.DataSources.Add(dataTableInfo.Source);
				if (dataTableInfo.DataSetModel != null)
					_targetReport.Report.DataSets.Add(dataTableInfo.DataSetModel);
			}
			// Chart items are merged into the map; item conversion received only non-chart
			// controls.
			_convertedControls = _convertedControls.Union(result.ReportItemsByControl).ToDictionary(k => k.Key, v => v.Value);
		}

		private string ConvertMainDataSource(bool bandedListMode)
		{
			// Extract main datasource help class
			var main = DataSourceConverter.ImportDataSource(_currentArReport.DataSource, DatasourceName, DatasetName, bandedListMode);
			// With nothing imported the name is empty, so no source or fields are added and a
			// banded list gets an empty data set name.
			if (main == null)
				return string.Empty;

			// We need Convert data source before Controls.
			var dbControls = _currentArReport.Sections.Cast<Section>()
				.SelectMany(section => section.Controls.Cast<ARControl>(), (section, control) => new { section, control })
				.Where(x => !(x.control is ChartControl))
				.Select(x => x.control);

			// Fields are derived from the DataField values of all non-chart controls, which is why
			// calculated fields are inlined first.
			DataSourceConverter.AddFieldsFromControls(main.DataSetModel, dbControls,
				main.Source.ConnectionProperties.DataProvider.Equals("XML", StringComparison.InvariantCultureIgnoreCase));

			_targetReport.Report.DataSources.Add(main.Source);
			_targetReport.Report.DataSets.Add(main.DataSetModel);

			return main.DataSetModel.Name;
		}

		private void ConvertReportItems(PageDocument.Length width, bool isCPL, bool isConvertCrossSection)
		{
			var reportItems = ReportItemConverter.ConvertControls(_currentArReport.Sections.Cast<Section>()
				.SelectMany(section => section.Controls.Cast<ARControl>(), (section, control) => new { section, control })
				.Where(x => !(x.control is ChartControl))
				.Select(x => x.control), _targetReport, width, isCPL, isConvertCrossSection);
			// Merged into the map, which is still empty on the first call after the reset in
			// ConvertReport.
			_convertedControls = _convertedControls.Union(reportItems).ToDictionary(k => k.Key, v => v.Value);
		}

		private void ConvertZLevel()
		{
			StyleExpressionHelper.AssignZIndexes(_currentArReport.Sections.Cast<Section>(), _convertedControls);
		}

		private void InsertConvertedControlsToBandedList(BandedListDefinition bandedList, ReportType reportType)
		{
			// Add the converted controls to the corresponding bands.

			var bands = CreateBandsFromSections(bandedList, reportType);

			foreach (Section section in _currentArReport.Sections)
			{
				// Sections that produced no band are skipped together with their controls.
				if (bands.ContainsKey(section))
				{
					var rowBand = bands[section];
					foreach (ARControl control in section.Controls)
					{
						// Controls that were not converted have no entry and are left out.
						if (_convertedControls.TryGetValue(control, out var result))
						{
							// In Page mode the item's bottom is checked against the heights of all
							// sections enumerated before its own. An item reaching past the
							// printable height or width is reported and left out of its band; e.g.
							// earlier sections of 0.5in and 1in move an item at top 0.2in to 1.7in
							// for the check.
							if (reportType == ReportType.Page)
							{
								// If the report item exceeds the size of the band in advance, it will be out of the band at design time, so warning.
								var bottoms = _currentArReport.Sections
									.Cast<Section>()
									.ToDictionary(s => s, s => new PageDocument.Length(s.Height, PageDocument.Length.Unit.Inches))
									.TakeWhile(s => s.Key != section)
									.Select(s => s.Value)
									.ToList();
								var top = bottoms.Count > 0 ? bottoms.Aggregate((x, y) => x + y) : new PageDocument.Length(0, PageDocument.Length.Unit.Inches);
								if (result.Top + result.Height + top > (_targetReport.Report.PageHeight - (_targetReport.Report.TopMargin + _targetReport.Report.BottomMargin)) ||
									result.Left + result.Width > (_targetReport.Report.PageWidth - (_targetReport.Report.LeftMargin + _targetReport.Report.RightMargin)))
								{
									Trace.TraceWarning(Strings.PlacedOutsideOfPaperSize, control.Name);
									continue;
								}
							}
							// Items in the header or footer band are also added to the item list
							// of the first row grouping.
							if (bandedList.Header != null && rowBand == bandedList.Header || bandedList.Footer != null && rowBand == bandedList.Footer)
							{
								bandedList.CustomData.DataRowGroupings[0].ReportItems.Add(result);
							}
							rowBand.ReportItems.Add(result);
						}
					}
				}
			}
		}

		private void InsertConvertedControlsToPage()
		{
			// Heights of every section, enumerated in the sections' order, used to sum the heights
			// above each control.
			var bottoms = _currentArReport.Sections.Cast<Section>().ToDictionary(section => section, section => new PageDocument.Length(section.Height, PageDocument.Length.Unit.Inches));
			var fixedPage = _targetReport.Report.Body.ReportItems.Cast<FixedPage>().FirstOrDefault();
			foreach (var control in _convertedControls)
			{
				var section = control.Key.Parent as Section;
				// Sections before the control's parent. A control whose parent is not a Section
				// compares against null, so every height is summed.
				var tops = bottoms.TakeWhile(s => s.Key != section).Select(s => s.Value).ToList();
				var top = tops.Count > 0 ? tops.Aggregate((x, y) => x + y) : new PageDocument.Length(0, PageDocument.Length.Unit.Inches);
				// The origine of the Page is not same.
				control.Value.Top += top;

				// Fixed page coordinates start at the page top rather than at each section, hence
				// the added offset. Items ending beyond page size minus margins are reported and
				// not placed.
				if (control.Value.Top + control.Value.Height > (_targetReport.Report.PageHeight - (_targetReport.Report.TopMargin + _targetReport.Report.BottomMargin)) ||
					control.Value.Left + control.Value.Width > (_targetReport.Report.PageWidth - (_targetReport.Report.LeftMargin + _targetReport.Report.RightMargin)))
				{
					Trace.TraceWarning(Strings.PlacedOutsideOfPaperSize, control.Value.Name);
					continue;
				}
				// Without a FixedPage the item is not added anywhere.
				fixedPage?.Pages[0].ReportItems.Add(control.Value);
			}
		}

		private void UpdateCrossSectionControls()
		{
			var sectionLengths = _currentArReport.Sections
				.Cast<Section>()
				.ToDictionary(section => section, section => new PageDocument.Length(section.Height, PageDocument.Length.Unit.Inches));
			foreach (var c in _convertedControls)
			{
				// A box spans from its own section down to the matching end section, less its Top
				// in the start section and plus its Bottom in the end section. Its width is Right
				// minus Left.
				if (c.Key is CrossSectionBox box)
				{
					c.Value.Height = CrossSectionHeight(c.Key, sectionLengths) - StyleExpressionHelper.ToLength(box.Top) + StyleExpressionHelper.ToLength(box.Bottom);
					c.Value.Width = StyleExpressionHelper.ToLength(box.Right - box.Left);
				}
				else if (c.Key is CrossSectionLine line)
				{
					// Lines get the same height rule but keep their converted width.
					c.Value.Height = CrossSectionHeight(c.Key, sectionLengths) - StyleExpressionHelper.ToLength(line.Top) + StyleExpressionHelper.ToLength(line.Bottom);
				}
			}
		}

		/// <summary>
		/// Sums the section heights from the control's section up to, but not including, its mirror
		/// section. For ReportHeader, PageHeader, GroupHeader, Detail, GroupFooter, PageFooter,
		/// ReportFooter, a GroupHeader control has beginIndex 2 and forwardCount 1, so the end is
		/// index 4, GroupFooter, and the result is GroupHeader plus Detail. Empty is returned when
		/// the parent is no Section, the control sits in a Detail section, or the mirror index lies
		/// past the end.
		/// </summary>
		private PageDocument.Length CrossSectionHeight
			(ARControl control, Dictionary<Section, PageDocument.Length> sectionLengths)
		{
			var section = control.Parent as Section;
			if (section == null)
				return PageDocument.Length.Empty;

			var beginIndex = sectionLengths.TakeWhile(s => s.Key != section).Count();
			var forwardCount = sectionLengths.Skip(beginIndex).TakeWhile(s => !(s.Key is Detail)).Count();
			if (forwardCount == 0)
				return PageDocument.Length.Empty;
			var endSection = sectionLengths.Skip(beginIndex + forwardCount * 2).Select(s => s.Key).FirstOrDefault();
			if (endSection == null) return PageDocument.Length.Empty;
			var lengths = sectionLengths.Skip(beginIndex).TakeWhile(s => s.Key != endSection).Select(s => s.Value).ToList();
			// Aggregate without a seed throws on an empty sequence, so an empty list yields zero
			// inches instead.
			if (lengths.Count <= 0) return new PageDocument.Length(0, PageDocument.Length.Unit.Inches);
			return lengths.Aggregate((x, y) => x + y);
		}

		private void SerializeBandedList(BandedListDefinition bandedList, ReportType reportType)
		{
			// Band items are copied before the banded list is wrapped as a custom report item.
			SectionBandBuilder.CopyBandItems(bandedList);
			if (reportType == ReportType.Rdl)
			{
				// For RDLX the section body takes the banded list's height and receives the banded
				// list as a custom report item.
				_targetReport.Report.ReportSections[0].Body.Height = bandedList.Height;
				_targetReport.Report.ReportSections[0].Body.ReportItems.Add(BandedListConverter.ToCustomReportItem(bandedList));
			}
			else
			{
				var fixedPage = _targetReport.Report.Body.ReportItems.Cast<FixedPage>().FirstOrDefault();
				fixedPage?.Pages[0].ReportItems.Add(BandedListConverter.ToCustomReportItem(bandedList));
				// OverflowPlaceHolders処理
				_ophs.ForEach(x => x.Height = bandedList.Height);
				// Placeholders get the banded list's height even without a FixedPage, but are
				// added only after the banded list on its first page.
				if (fixedPage == null)
					return;
				fixedPage.Pages[0].ReportItems.AddRange(_ophs);
			}
		}

		private static void Watermark2Background(SectionReport report, PageReport targetReport)
		{
			// Without a watermark nothing is embedded.
			if (report.Watermark == null)
				return;
			// The image is embedded as base64 under the name Watermark, with the MIME type taken
			// from the image.
			var eImage = new EmbeddedImage
			{
				Name = (string)ExpressionInfo.FromString("Watermark"),
				MIMEType = ReportItemConverter.GetImageMimeType(report.Watermark),
				ImageData = Convert.ToBase64String(ReportItemConverter.GetImageStream(report.Watermark).ToArray())
			};
			targetReport.Report.EmbeddedImages.Add(eImage);

			// The background is set only when the body holds a FixedPage; it becomes the first
			// page's non-repeating embedded background image.
			var bg = targetReport.Report.Body.ReportItems.Cast<FixedPage>().FirstOrDefault()?.Pages[0].Style.BackgroundImage;
			if (bg != null)
			{
				bg.BackgroundRepeat = ExpressionInfo.FromString("NoRepeat");
				bg.MIMEType = ExpressionInfo.FromString(eImage.MIMEType);
				bg.Source = ImageSource.Embedded;
				bg.Value = ExpressionInfo.FromString(eImage.Name);
			}
		}
	}
}
