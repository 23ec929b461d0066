/*
 * Converts a Crystal Reports document into a PageReport whose body is a banded list bound to one
 * data set. ConvertReport loads the document from a file and disposes it afterwards, while
 * ConvertDocument works on a document the caller already holds. The layout follows one of two
 * paths. If complete conversion is off or CrystalConverter.IsFpl holds, page settings go on the
 * report itself and the list sits inside a FixedPage. Otherwise everything goes into a single
 * ReportSection that also carries the page header and footer. Each call resets the logger, group
 * counter and output report, then fills page geometry, data source, parameters and bands in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using GrapeCity.ActiveReports.Imports.Crystal.AssemblyResources;
using GrapeCity.ActiveReports.Imports.Crystal.CustomControls;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Imports.Crystal.Internal
{
	internal sealed class CrystalReportConverter
	{
		/// <summary>
		/// Collects import messages for one conversion; ConvertReport writes them to Trace on
		/// success, ConvertDocument does not.
		/// </summary>
		private ImportLogger _sqlTracer;
		/// <summary>
		/// Source document read by BuildCustomListControl and AddGroups; in ConvertReport it is
		/// only usable inside the inner try, since the finally disposes it.
		/// </summary>
		private CrystalDecisions.CrystalReports.Engine.ReportDocument _crystalReport;
		private PageReport _fplReport;
		/// <summary>
		/// Passed to every band converter and to ReportHelpers.ConvertToExpression; replaced by
		/// ParseDataConnection when the data source builder returns a non-empty map.
		/// </summary>
		private Dictionary<string, string> _fieldMap = new Dictionary<string, string>();
		private readonly string _dataProvider;
		private readonly ExpressionInfo _parsedConnectionString;
		private readonly string _sqlQuery;
		/// <summary>
		/// Shared by the banded list's DataSetName and the data set created in ParseDataConnection,
		/// which is how the list finds its data.
		/// </summary>
		private const string DATASET_NAME = "DataSet1";
		private const string DATASOURCE_NAME = "DataSource1";
		/// <summary>
		/// When false the fixed-page path is taken even if IsFpl would say otherwise.
		/// </summary>
		private readonly bool _allowCompleteConversion;
		/// <summary>
		/// Page geometry captured by GetReportSection or PlacePageSizeOnDetail; ConvertDocument
		/// copies it back onto the output.
		/// </summary>
		private GrapeCity.ActiveReports.PageReportModel.Length _bottomMarginInTwips, _topMarginInTwips, _leftMarginInTwips, _rightMarginInTwips;
		/// <summary>
		/// Holds an orientation value, not a length, despite the field name.
		/// </summary>
		private GrapeCity.ActiveReports.PageReportModel.PaperOrientation _paperOrientationInTwips;
		private GrapeCity.ActiveReports.PageReportModel.Length _widthInTwips;
		/// <summary>
		/// Numbers generated group names, so a report with two group headers yields Group1 and
		/// Group2; reset to 1 at the start of each conversion.
		/// </summary>
		private int groupCounter;

		/// <summary>
		/// The connection string is parsed into an expression once here; when provider, connection
		/// string and query are all non-empty they replace whatever data source the report itself
		/// describes.
		/// </summary>
		public CrystalReportConverter(string provider, string connectionString, string sqlQuery, bool allowCpl)
		{
			_dataProvider = provider;
			_parsedConnectionString = ExpressionInfo.FromString(connectionString);
			_sqlQuery = sqlQuery;
			_allowCompleteConversion = allowCpl;
		}

		/// <summary>
		/// This is the entry point
		/// </summary>
		public PageReport ConvertReport(FileInfo reportFile)
		{
			ReportDocument crReport = null;
			try
			{
				// Fresh logger and counter per call, so messages and group names do not carry over
				// from an earlier conversion on the same instance.
				_sqlTracer = new ImportLogger();
				groupCounter = 1;

				_fplReport = new PageReport();
				// Default the FPL report name to the report file name, so if the FPL report is exported to RPX directly
				// it retains an identifiable name. Otherwise it will be set as "Report" by default.
				_fplReport.Report.Name = Path.GetFileNameWithoutExtension(reportFile.Name);
				// Local and field point at the same document, so the finally below ends the
				// field's usefulness too.
				crReport = _crystalReport = new ReportDocument();
				try
				{
					// Load the passed CR report file.
					crReport.Load(reportFile.FullName);
					// Both branches must run before BuildDetailSection, which reads the width they
					// set and, on the section path, the ReportSection they create.
					if (!_allowCompleteConversion || CrystalConverter.IsFpl(crReport)) {
						GetReportSection(crReport);
					} else {
						// build report section
						BuildReportSection(crReport);
						// set the detail size equal to the page size
						PlacePageSizeOnDetail(crReport);
					}
					// Data connection runs before the bands are built so that _fieldMap already
					// holds the builder's field names when band converters use it.
					ParseDataConnection(crReport);
					ParseParameters(crReport);
					BuildDetailSection(crReport);
				}
				finally
				{
					crReport?.Dispose();
				}

				foreach (ImportMessage message in _sqlTracer.Messages)
				{
					Trace.WriteLine(message.Message);
				}

				return _fplReport;
			}
			catch (IOException)
			{
				// I/O errors and import errors pass through unchanged; any other exception is
				// traced with the file name and wrapped, keeping the original as the inner
				// exception.
				throw;
			}
			catch (CrystalImportException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
											  CrystalReportsImportResources.ReportConversionFail,
											  reportFile.Name));
				throw new CrystalImportException("Report Conversion Failed: " + ex.Message, ex);
			}
		}

		/// <summary>
		/// Same pipeline as ConvertReport, but the caller keeps ownership of the document, so it is
		/// not disposed here.
		/// </summary>
		internal PageReport ConvertDocument(ReportDocument x)
		{
			try {
				_sqlTracer = new ImportLogger();
				groupCounter = 1;
				_fplReport = new PageReport();
				// Default the FPL report name to the report document name, so if the FPL report is exported to RPX directly
				// it retains an identifiable name. Otherwise it will be set as "Report" by default.
				_fplReport.Report.Name = x.Name;
				_crystalReport = x;

				// Page settings are read from the document here; the margins, orientation and
				// width applied below come from the captured fields.
				var isReportFpl = !_allowCompleteConversion || CrystalConverter.IsFpl(_crystalReport);

				if (isReportFpl) {
					GetReportSection(_crystalReport);
				} else {
					// build report section
					BuildReportSection(_crystalReport);
					// set the detail size equal to the page size
					PlacePageSizeOnDetail(_crystalReport);
				}
				ParseDataConnection(_crystalReport);
				ParseParameters(_crystalReport);
				BuildDetailSection(_crystalReport);

				// Writes the geometry captured by GetReportSection or PlacePageSizeOnDetail back
				// onto the same targets it was read from, after the bands have been built.
				if (isReportFpl) {
					_fplReport.Report.BottomMargin = _bottomMarginInTwips;
					_fplReport.Report.TopMargin = _topMarginInTwips;
					_fplReport.Report.LeftMargin = _leftMarginInTwips;
					_fplReport.Report.RightMargin = _rightMarginInTwips;
					_fplReport.Report.PaperOrientation = _paperOrientationInTwips;
					_fplReport.Report.Width = _widthInTwips;
				} else {
					// Index 0 exists here because BuildReportSection created it on this path.
					_fplReport.Report.ReportSections[0].Width = _widthInTwips;
					_fplReport.Report.ReportSections[0].Page.LeftMargin = _leftMarginInTwips;
					_fplReport.Report.ReportSections[0].Page.TopMargin = _topMarginInTwips;
					_fplReport.Report.ReportSections[0].Page.RightMargin = _rightMarginInTwips;
					_fplReport.Report.ReportSections[0].Page.BottomMargin = _bottomMarginInTwips;
				}
			} catch (IOException) {
				throw;
			} catch (CrystalImportException) {
				throw;
			} catch (Exception ex) {
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
											  CrystalReportsImportResources.ReportConversionFail,
											  x.Name));
				throw new CrystalImportException("Report Conversion Failed: " + ex.Message, ex);
			}
			return _fplReport;
		}

		/// <summary>
		/// Creates the single section only when none exists, moving the report's Body into it and
		/// clearing the report-level body, header and footer. The later code that indexes
		/// ReportSections[0] relies on this.
		/// </summary>
		private void BuildReportSection(ReportDocument crReport)
		{
			if (_fplReport.Report.ReportSections.Count == 0)
			{
				// add default ReportSection
				GrapeCity.ActiveReports.PageReportModel.ReportSection section = new GrapeCity.ActiveReports.PageReportModel.ReportSection();
				section.Name = "ReportSection1";
				section.Body = _fplReport.Report.Body;
				_fplReport.Report.ReportSections.Add(section);

				//We don't need this items since they already has been added to the ReportSection
				_fplReport.Report.Body = null;
				_fplReport.Report.PageFooter = null;
				_fplReport.Report.PageHeader = null;
			}
		}

		/// <summary>
		/// Builds the root banded list at the page content width, then sets the body height to the
		/// list's height once the bands are filled. On the fixed-page path the list goes onto the
		/// only Page of a new FixedPage; otherwise it goes straight into the section body.
		/// </summary>
		private void BuildDetailSection(ReportDocument crReport)
		{
			BandedListControl customControl = new BandedListControl("ParentBandedList");
			customControl.DataSetName = DATASET_NAME;
			bool isReportFpl = !_allowCompleteConversion || CrystalConverter.IsFpl(crReport);
			if (isReportFpl) {
				// page size was set previously
				customControl.Width = _fplReport.Report.Width;
			} else {
				customControl.Width = _fplReport.Report.ReportSections[0].Width;
			}

			BuildCustomListControl(customControl, isReportFpl);

			if (isReportFpl) {
				_fplReport.Report.Body.Height = customControl.Height;
			} else {
				_fplReport.Report.ReportSections[0].Body.Height = customControl.Height;
			}

			if (isReportFpl) {
				var page1 = new GrapeCity.ActiveReports.PageReportModel.FixedPage();
				page1.Name = "FixedPage1";
				var fixedPage = page1;
				fixedPage.Pages.Add(new GrapeCity.ActiveReports.PageReportModel.Page());

				_fplReport.Report.Body.ReportItems.Add(fixedPage);
				fixedPage.Pages[0].ReportItems.Add(customControl.CustomReportItem);

			} else {
				_fplReport.Report.ReportSections[0].Body.ReportItems.Add(customControl.CustomReportItem);
			}
		}

		/// <summary>
		/// Receives a percentage; returning false aborts the import with a CrystalImportException.
		/// With 10 areas it is called with 0 before the loop, then 10, 20 … 100 after each area
		/// (integer division of index times 100 by the count).
		/// </summary>
		public event Func<int, bool> Progress;

		/// <summary>
		/// Walks the areas in document order and assigns each to a band. groupLevel tracks nesting:
		/// for areas GH1, GH2, D, GF2, GF1, the headers go to Groups[0] and Groups[1], leaving the
		/// level at 2. The footers then take it back down to 1 and 0, so each footer lands on the
		/// group its header opened.
		/// </summary>
		private void BuildCustomListControl(BandedListControl report, bool isReportFpl)
		{
			int groupLevel = 0; // the level will be decreased every time the group footer will be added to the report
			int areasCount = _crystalReport.ReportDefinition.Areas.Count;
			int currentAreaIndex = 0;
			Action progressCheck = () => {
				if (Progress != null)
					if (!Progress(currentAreaIndex++ * 100 / areasCount))
						throw new CrystalImportException("Import aborted");
			};
			progressCheck();

			foreach (Area area in _crystalReport.ReportDefinition.Areas)
			{
				switch (area.Kind)
				{
					case AreaSectionKind.PageHeader:
						// Page header and footer are only kept on the section path; on the
						// fixed-page path these areas are dropped without a message.
						if (!isReportFpl) {
							// page header as page header
							HeaderFooterConverter rh = new HeaderFooterConverter(_fplReport, _crystalReport, _sqlTracer, _fieldMap,
								isReportFpl);
							rh.BuildBand(area);
							_fplReport.Report.ReportSections[0].Page.PageHeader = rh.ConvertToPageHeaderFooter();
						}
						break;
					case AreaSectionKind.ReportHeader:
						HeaderFooterConverter areaHeaderSection = new HeaderFooterConverter(_fplReport, _crystalReport, _sqlTracer, _fieldMap,
							isReportFpl);
						areaHeaderSection.BuildBand(area);
						report.Header = (HeaderFooterBand)areaHeaderSection.Band;

						break;
					case AreaSectionKind.GroupHeader:
					{
						// Adds the group first so that Groups[groupLevel] exists before the header
						// is assigned to it.
						AddGroups(report);

						HeaderFooterConverter footerBand = new HeaderFooterConverter(_fplReport, _crystalReport, _sqlTracer, _fieldMap,
							isReportFpl);
						footerBand.BuildBand(area);
						report.Groups[groupLevel].Header = (HeaderFooterBand)footerBand.Band;
						groupLevel++;
						break;
					}
					case AreaSectionKind.Detail:
						PageBodyConverter d = new PageBodyConverter(_fplReport, _crystalReport, _sqlTracer, _fieldMap, isReportFpl);
						d.BuildBand(area);
						report.Detail = (DetailBand)d.Band;
						break;
					case AreaSectionKind.GroupFooter:
						// Decrement happens before indexing, so the footer pairs with the
						// innermost open header.
						groupLevel--;
						if (groupLevel < 0)
						{
							_sqlTracer.LogImportMessage(MessageSeverity.Error,
								CrystalReportsImportResources.GroupMismatch);
						}
						HeaderFooterConverter groupFooter = new HeaderFooterConverter(_fplReport, _crystalReport, _sqlTracer, _fieldMap,
							isReportFpl);
						groupFooter.BuildBand(area);
						report.Groups[groupLevel].Footer = (HeaderFooterBand)groupFooter.Band;
						break;
					case AreaSectionKind.ReportFooter:
						HeaderFooterConverter reportFooterSection = new HeaderFooterConverter(_fplReport, _crystalReport, _sqlTracer, _fieldMap,
							isReportFpl);
						reportFooterSection.BuildBand(area);
						report.Footer = (HeaderFooterBand)reportFooterSection.Band;

						break;
					case AreaSectionKind.PageFooter:
						if (!isReportFpl) {
							// page footer as page footer
							HeaderFooterConverter pf = new HeaderFooterConverter(_fplReport, _crystalReport, _sqlTracer, _fieldMap, isReportFpl);
							pf.BuildBand(area);
							_fplReport.Report.ReportSections[0].Page.PageFooter = pf.ConvertToPageHeaderFooter();
						}
						break;
					// Other area kinds are skipped with a warning rather than failing the import.
					default:
						_sqlTracer.LogImportMessage(MessageSeverity.Warning,
							String.Format(CrystalReportsImportResources.AreaSectionKindNotSupported, area.Kind.ToString()));
						break;
				}

				progressCheck();
			}

			// add missing groups
			if (groupLevel != 0) {
				_sqlTracer.LogImportMessage(MessageSeverity.Error,
						CrystalReportsImportResources.GroupMismatch);
			}
		}

		/// <summary>
		/// The nth group header reads the nth group name field, because list.Groups.Count is the
		/// index. descending becomes true whenever a group sort field matches the condition field
		/// by name, whatever its direction, and it only decides whether the SortOrderNotFound
		/// warning is logged. OriginalOrder adds no sorting, and a condition field that is not a
		/// database field still produces a group, plus a warning.
		/// </summary>
		private void AddGroups(BandedListControl list)
		{
			CustomControls.Group listGroup = new CustomControls.Group("Group" + groupCounter);
			groupCounter++;

			bool descending = false;
			CrystalDecisions.CrystalReports.Engine.Group group = _crystalReport.DataDefinition.GroupNameFields[list.Groups.Count].Group;
			listGroup.GroupExpression = ReportHelpers.ConvertToExpression(group.ConditionField, _fieldMap, _sqlTracer);

			foreach (SortField sf in _crystalReport.DataDefinition.SortFields)
			{
				if (group.ConditionField.Name == sf.Field.Name &&
					sf.SortType == SortFieldType.GroupSortField)
				{
					descending = true;
					switch (sf.SortDirection)
					{
						case SortDirection.OriginalOrder:
							break;
						case SortDirection.AscendingOrder:
							listGroup.Sorting.Add(new GrapeCity.ActiveReports.PageReportModel.SortBy(listGroup.GroupExpression,
								GrapeCity.ActiveReports.PageReportModel.SortByDirection.Ascending));
							break;
						case SortDirection.DescendingOrder:
							listGroup.Sorting.Add(new GrapeCity.ActiveReports.PageReportModel.SortBy(listGroup.GroupExpression,
								GrapeCity.ActiveReports.PageReportModel.SortByDirection.Descending));
							break;
						default:
							_sqlTracer.LogImportMessage(MessageSeverity.Warning,
								string.Format(CrystalReportsImportResources.SortOrderNotImported,
									sf.SortDirection.ToString(), group.ConditionField.FormulaName));
							break;
					}
				}
			}

			if (descending == false)
			{
				_sqlTracer.LogImportMessage(MessageSeverity.Warning,
					string.Format(CrystalReportsImportResources.SortOrderNotFound, group.ConditionField.FormulaName));
			}

			if (group.ConditionField.Kind != FieldKind.DatabaseField)
			{
				_sqlTracer.LogImportMessage(MessageSeverity.Warning,
					string.Format(CrystalReportsImportResources.GroupNameFieldWarning,
						group.ConditionField.FormulaName));
			}
			list.Groups.Add(listGroup);
		}

		/// <summary>
		/// Creates DataSource1 and DataSet1 linked by name. If all three constructor values are
		/// set, they are used directly, with no fields. Otherwise the report's tables are grouped
		/// by connection info and only the first group is passed to DataSourceBuilder. The result
		/// is used only when its provider is known. If there are no tables, or the provider is
		/// UNKNOWN, neither object is added to the report.
		/// </summary>
		private void ParseDataConnection(ReportDocument ldReport)
		{
			// even if the resulting FPL is empty, still connect the data source so that it can be retrieved from the report
			GrapeCity.ActiveReports.PageReportModel.DataSource ds = new GrapeCity.ActiveReports.PageReportModel.DataSource();
			ds.Name = DATASOURCE_NAME;

			GrapeCity.ActiveReports.PageReportModel.DataSet dataSet = new GrapeCity.ActiveReports.PageReportModel.DataSet();
			dataSet.Name = DATASET_NAME;
			dataSet.Query.DataSourceName = ds.Name;

			if (!(string.IsNullOrEmpty((string)_parsedConnectionString) || string.IsNullOrEmpty(_dataProvider) || string.IsNullOrEmpty(_sqlQuery)))
			{
				ds.ConnectionProperties.DataProvider = _dataProvider;
				ds.ConnectionProperties.ConnectString = _parsedConnectionString;
				dataSet.Query.CommandText = ExpressionInfo.FromString(_sqlQuery);
				_fplReport.Report.DataSources.Add(ds);
				_fplReport.Report.DataSets.Add(dataSet);
				return;
			}
			// A null Tables collection is treated the same as an empty one.
			if (ldReport.Database.Tables?.Count>0)
			{
				var firstGroup = ldReport.Database.Tables.Cast<CrystalDecisions.CrystalReports.Engine.Table>().GroupBy(x => x.LogOnInfo.ConnectionInfo, ConnectionInfoComparer.Instance).FirstOrDefault();
				var data = DataSourceBuilder.BuildDataSourceInfo(firstGroup.Key, firstGroup.ToList(), ldReport.Database.Links);
				if (data.Provider != DataProvider.UNKNOWN)
				{
					ds.ConnectionProperties.DataProvider = data.Provider.ToString();
					ds.ConnectionProperties.ConnectString = (ExpressionInfo)data.ConnectionString;
					dataSet.Query.CommandText = (ExpressionInfo)data.Query;
					if (data.FieldMap?.Count>0)
					{
						foreach (var value in data.FieldMap.Values)
						{
							// Each map value becomes a field whose name and data field are the
							// same string.
							dataSet.Fields.Add(new GrapeCity.ActiveReports.PageReportModel.Field(value, value, null));
						}

						_fieldMap = data.FieldMap;
					}
					_fplReport.Report.DataSources.Add(ds);
					_fplReport.Report.DataSets.Add(dataSet);	
				}
				
			}
		}

		/// <summary>
		/// Each Crystal parameter becomes a nullable report parameter with a cleaned name and its
		/// prompt text; no type or default value is copied.
		/// </summary>
		private void ParseParameters(ReportDocument ldReport)
		{
			foreach (ParameterFieldDefinition crParam in ldReport.DataDefinition.ParameterFields)
			{
				var name = ReportHelpers.RemoveInvalidNameCharacters(crParam.ParameterFieldName);

				var newParam = new GrapeCity.ActiveReports.PageReportModel.ReportParameter();
				newParam.Name = name;
				newParam.Nullable = true;
				newParam.Prompt = (ExpressionInfo)crParam.PromptText;
				
				_fplReport.Report.ReportParameters.Add(newParam);
			}
		}

		/// <summary>
		/// Reads margins, orientation and content width (in twips) onto the report itself, then
		/// lets SetPageSize apply the page size at report level. The captured fields are read after
		/// SetPageSize runs, so they reflect whatever it leaves.
		/// </summary>
		private void GetReportSection(ReportDocument crReport)
		{
			_fplReport.Report.BottomMargin = GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(crReport.PrintOptions.PageMargins.bottomMargin);
			_fplReport.Report.LeftMargin = GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(crReport.PrintOptions.PageMargins.leftMargin);
			_fplReport.Report.RightMargin = GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(crReport.PrintOptions.PageMargins.rightMargin);
			_fplReport.Report.TopMargin = GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(crReport.PrintOptions.PageMargins.topMargin);
			_fplReport.Report.PaperOrientation = convertPagerOrientation(crReport.PrintOptions.PaperOrientation);
			_fplReport.Report.Width = GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(crReport.PrintOptions.PageContentWidth);
			PageSizeExtensions.SetPageSize(_fplReport.Report, true, crReport);
			_bottomMarginInTwips = _fplReport.Report.BottomMargin;
			_leftMarginInTwips = _fplReport.Report.LeftMargin;
			_rightMarginInTwips = _fplReport.Report.RightMargin;
			_topMarginInTwips = _fplReport.Report.TopMargin;
			_widthInTwips = _fplReport.Report.Width;
			_paperOrientationInTwips = _fplReport.Report.PaperOrientation;
		}

		/// <summary>
		/// Section-path counterpart of GetReportSection: the same print options go onto
		/// ReportSections[0] and its Page, then are captured the same way.
		/// </summary>
		private void PlacePageSizeOnDetail(ReportDocument crReport)
		{
			_fplReport.Report.ReportSections[0].Width = GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(crReport.PrintOptions.PageContentWidth);
			_fplReport.Report.ReportSections[0].Page.LeftMargin = GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(crReport.PrintOptions.PageMargins.leftMargin);
			_fplReport.Report.ReportSections[0].Page.TopMargin = GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(crReport.PrintOptions.PageMargins.topMargin);
			_fplReport.Report.ReportSections[0].Page.RightMargin = GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(crReport.PrintOptions.PageMargins.rightMargin);
			_fplReport.Report.ReportSections[0].Page.BottomMargin = GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(crReport.PrintOptions.PageMargins.bottomMargin);
			PageSizeExtensions.SetPageSize(_fplReport.Report, false, crReport);
			_bottomMarginInTwips = _fplReport.Report.ReportSections[0].Page.BottomMargin;
			_leftMarginInTwips = _fplReport.Report.ReportSections[0].Page.LeftMargin;
			_rightMarginInTwips = _fplReport.Report.ReportSections[0].Page.RightMargin;
			_topMarginInTwips = _fplReport.Report.ReportSections[0].Page.TopMargin;
			_widthInTwips = _fplReport.Report.ReportSections[0].Width;
			_paperOrientationInTwips = _fplReport.Report.ReportSections[0].Page.PaperOrientation;
		}

		private GrapeCity.ActiveReports.PageReportModel.PaperOrientation convertPagerOrientation(PaperOrientation x)
		{
			// Portrait and the default orientation both map to Portrait; every other value maps to
			// Landscape.
			if (x == PaperOrientation.Portrait || x == PaperOrientation.DefaultPaperOrientation)
			{
				return GrapeCity.ActiveReports.PageReportModel.PaperOrientation.Portrait;
			}
			return GrapeCity.ActiveReports.PageReportModel.PaperOrientation.Landscape;
		}
	}
}
