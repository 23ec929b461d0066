/*
 * Converts one report read through IReportProvider into a PageReport, either as a section-based
 * layout or, when isFpl is set, as a single fixed page. ConvertReport builds an OLEDB data source
 * and dataset from the record source, then walks the report header, the nested group levels, the
 * detail band and the footers into one BandedList. Each control becomes a text box, check box,
 * line, container, image or subreport. Control sources are rewritten into expressions that
 * reference dataset fields, other report items or generated report parameters. Conversion state
 * lives in instance fields that ConvertReport and its helpers set up and read, so one instance
 * should not convert two reports at the same time.
 */
using GrapeCity.ActiveReports.Imports.Access.AccessWrapper;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using GrapeCity.ActiveReports.Imports.Access.CustomControls;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using Image = GrapeCity.ActiveReports.PageReportModel.Image;
using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
using DataRow = System.Data.DataRow;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
	/// <summary>
	/// ConvertReport must run before any private helper, since they all read _currentReport and
	/// _currentPageReport.
	/// </summary>
	internal class ReportConverter
	{
		/// <summary>
		/// Name shared by the dataset, the banded list's DataSetName and the running-sum scope used
		/// when RunningSum is neither 0 nor 1.
		/// </summary>
		private const string DATASET_NAME = "DataSet1";
		private const string DATASOURCE_NAME = "DataSource1";
		/// <summary>
		/// Group names are built as GROUP_LIST_NAME + GROUP_NAME + level, e.g. level 0 gives
		/// "listOuterGroup0".
		/// </summary>
		private const string GROUP_NAME = "Group";
		private const string GROUP_LIST_NAME = "listOuter";
		private const string DATA_PROVIDER = "OLEDB";
		/// <summary>
		/// The database file's full path is appended to these provider prefixes; the ACE one is
		/// chosen for .accdb files.
		/// </summary>
		private const string CONNECTION_STRING = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
		private const string CONNECTION_STRING_07 = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=";
		private const string ZERO_INCHES = "0in";
		private const string ONE_POINT = "1pt";

		/// <summary>
		/// Fallback paper used when the printer reports a paper size of zero or less.
		/// </summary>
		private static readonly ActiveReports.Rendering.Tools.PaperSizesProvider.PaperDescriptor LetterPageSize
			= new ActiveReports.Rendering.Tools.PaperSizesProvider.PaperDescriptor(PaperSizesProvider.PaperSizes.Letter, (Length)"8.5in", (Length)"11in");
		/// <summary>
		/// Set once the first control collection has registered every control name; ConvertReport
		/// resets it for each report.
		/// </summary>
		private bool _isProcessDatasetFieldNames;
		/// <summary>
		/// True only while page header or footer controls are converted, so ProcessFields also
		/// resolves names that collided with field names.
		/// </summary>
		private bool _inProcessingReportSections;
		private PageReport _currentPageReport;
		private bool _isFpl;
		/// <summary>
		/// Receives the banded list: the report body, or the first page of the FixedPage in
		/// fixed-page mode.
		/// </summary>
		private IRdlContainer _rdlContainer;
		/// <summary>
		/// Report handle kept open for the whole layout pass and disposed in ConvertReport's
		/// finally block.
		/// </summary>
		private IReport _currentReport;
		/// <summary>
		/// Maps each known name to its kind: "Fields" for dataset columns, "ReportItems" for
		/// control names, "Parameters" for unresolved references. StringDictionary keys ignore
		/// case.
		/// </summary>
		private StringDictionary _namesHtableItems;
		/// <summary>
		/// Maps an unresolved reference to its generated report parameter name, e.g. "Region" to
		/// "P_Region_".
		/// </summary>
		private StringDictionary _namesHtableParametersReportSource;
		/// <summary>
		/// Control names that were already keys in _namesHtableItems, e.g. a control named like a
		/// dataset field; consulted only for page header and footer.
		/// </summary>
		private StringDictionary _namesHtableSourceItemsReportSource;
		private BandedList _groupMain;
		/// <summary>
		/// Temporary folder for bitmaps exported from the database; created on demand by
		/// ProcessImage and deleted at the end of ConvertReport.
		/// </summary>
		private DirectoryInfo _directoryPicture;
		private string _reportName;

		private readonly IReportProvider _database;
		private readonly FileInfo _databaseFile;
		/// <summary>
		/// Backing delegate of the Progress event.
		/// </summary>
		private Func<int, bool> _progress;

		public event Func<int, bool> Progress
		{
			// Combines the handler and publishes it with CompareExchange, retrying whenever
			// another thread replaced _progress in between, so concurrent subscriptions are not
			// lost.
			add
			{
				Func<int, bool> handler = _progress;
				Func<int, bool> expected;
				do
				{
					expected = handler;
					var desired = (Func<int, bool>)Delegate.Combine(expected, value);
					handler = Interlocked.CompareExchange(ref _progress, desired, expected);
				}
				while (handler != expected);
			}
			// Same retry loop as add, removing the handler instead.
			remove
			{
				Func<int, bool> handler = _progress;
				Func<int, bool> expected;
				do
				{
					expected = handler;
					var desired = (Func<int, bool>)Delegate.Remove(expected, value);
					handler = Interlocked.CompareExchange(ref _progress, desired, expected);
				}
				while (handler != expected);
			}
		}

		/// <summary>
		/// Keeps the provider used to open reports and export images, and the file used for the
		/// connection string and schema query.
		/// </summary>
		public ReportConverter(IReportProvider database, FileInfo databaseFile)
		{
			_database = database;
			_databaseFile = databaseFile;
		}

		/// <summary>
		/// Reads the record source through a short-lived report handle, converts it and builds the
		/// data source, picks the target container, then reopens the report for the layout pass.
		/// Wrapper failures surface as AccessImportException, and the report handle and temporary
		/// picture folder are released whether or not the conversion succeeds.
		/// </summary>
		public PageReport ConvertReport(string reportName, bool isFpl)
		{
			var recordSource = string.Empty;
			using (var report = _database.OpenReport(reportName))
			{
				recordSource = report.RecordSource;
			}

			// Converted before Datasource so the dataset query and the schema lookup both use the
			// converted text.
			recordSource = RecordSourceConverter.ConvertRecordSource(recordSource);

			Trace.WriteLine(string.Format(Strings.FoundReportMessage, reportName));
			// Reset per report so the first control collection registers all control names again.
			_isProcessDatasetFieldNames = false;
			_namesHtableParametersReportSource = new StringDictionary();

			_currentPageReport = new PageReport();
			_currentPageReport.Report.Name = reportName;

			_directoryPicture = null;
			_reportName = reportName;

			Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Strings.StartReportConversion, reportName, LogFormats.RDLX));

			Datasource(recordSource, _databaseFile);

			_isFpl = isFpl;

			// In the non-fixed layout the body object stays referenced here after it moves into
			// the report section below.
			_rdlContainer = _currentPageReport.Report.Body;
			if (isFpl)
			{
				// Fixed-page mode puts a FixedPage in the body and sends all items to its single
				// page.
				var fpl = new FixedPage
				{
					Name = "FixedPage1"
				};
				fpl.Pages.Add(new Page());
				_currentPageReport.Report.Body.ReportItems.Add(fpl);
				_rdlContainer = fpl.Pages[0];
			}
			else
			{
				// Moves the body into a new section and clears the report-level body, header and
				// footer, so section-level page settings and headers apply.
				if (_currentPageReport.Report.ReportSections.Count == 0)
				{
					var reportSection = new ReportSection() { Name = "ReportSection1", Body = _currentPageReport.Report.Body };
					_currentPageReport.Report.ReportSections.Add(reportSection);
					_currentPageReport.Report.Body = null;
					_currentPageReport.Report.PageFooter = null;
					_currentPageReport.Report.PageHeader = null;
				};
			}

			try
			{
				// Kept in a field because every helper below reads the open report.
				_currentReport = _database.OpenReport(reportName);
				// Runs after the container setup because it writes the background image of the
				// body or of section 0.
				ImportPicture();
				if (isFpl)
				{
					PrinterInfoToPageSizeForFpl();
				}
				else
				{
					PrinterInfoToPageSize();
				}
				// Sections are imported before the header and footer print flags are applied,
				// since ProcessReportHeaderFooter creates section 0's header and footer objects.
				ImportReportSections();
				if (isFpl)
				{
					// In fixed-page mode ImportReportSections creates no page header or footer, so
					// this only touches ones the report already has.
					ProcessHeaderFooterForFpl();
				}
				else
				{
					ProcessHeaderFooter();
				}
			}
			catch (AccessWrapperException e)
			{
				throw new AccessImportException(e.Message, e);
			}
			finally
			{
				if (_currentReport != null)
						_currentReport.Dispose();

				// The folder exists only if some image had an empty Picture and the bitmaps were
				// exported.
				if (_directoryPicture != null && _directoryPicture.Exists)
				{
					try
					{
						_directoryPicture.Delete(true);
					}
					catch (IOException ioe)
					{
						throw new AccessImportException(Strings.ImageDirectoryDeleteException, ioe);
					}
				}
			}
			return _currentPageReport;
		}

		/// <summary>
		/// Builds one BandedList: report header band, a chain of groups starting at level 0 (which
		/// also places the detail band), report footer, then page header and footer outside the
		/// list. Its width follows the layout, and its height becomes the body height.
		/// </summary>
		private void ImportReportSections()
		{
			_groupMain = new BandedList("BandedList1");

			_groupMain.DataSetName = DATASET_NAME;

			if (TestSection(Section3.ReportHeader))
			{
				ProcessSection(_groupMain.Header, Section3.ReportHeader, string.Empty);

				Trace.WriteLine(Strings.ReportHeaderCopiedMessage);
			}

			// Groups[0] must exist before ProcessSections, which adds deeper groups by index.
			_groupMain.Groups.Add(new CustomControls.Group());
			ProcessSections(_groupMain.Groups[0], Section3.GroupHeader1);

			Trace.WriteLine(Strings.ReportGroupsCopiedMessage);

			if (TestSection(Section3.ReportFooter))
			{
				ProcessSection(_groupMain.Footer, Section3.ReportFooter, string.Empty);

				Trace.WriteLine(Strings.ReportFooterCopiedMessage);
			}

			// Page header and footer go to section 0's page, which exists only in the non-fixed
			// layout.
			if (!_isFpl && TestSection(Section3.PageHeader))
			{
				ProcessReportHeaderFooter(Section3.PageHeader);
				Trace.WriteLine(Strings.PageHeaderCopiedMessage);
			}

			if (!_isFpl && TestSection(Section3.PageFooter))
			{
				ProcessReportHeaderFooter(Section3.PageFooter);
				Trace.WriteLine(Strings.ReportFooterCopiedMessage);
			}

			// Fixed-page width is the report width, which already excludes the left and right
			// margins.
			_groupMain.Width = _isFpl ?
				_currentPageReport.Report.Width
				: _currentPageReport.Report.ReportSections[0].Width;

			// Fixed page: the page is widened to at least the report width, and a zero page height
			// becomes body height plus top and bottom margins, e.g. 3in + 0.5in + 0.5in = 4in.
			if (_isFpl)
			{
				_currentPageReport.Report.Body.Height = _groupMain.Height;
				if (_currentPageReport.Report.PageWidth < _currentPageReport.Report.Width)
				{
					_currentPageReport.Report.PageWidth = _currentPageReport.Report.Width;
				}
				if (_currentPageReport.Report.PageHeight.IsZero)
				{
					_currentPageReport.Report.PageHeight = _currentPageReport.Report.Body.Height + _currentPageReport.Report.TopMargin + _currentPageReport.Report.BottomMargin;
				}
			}
			else
			{
				_currentPageReport.Report.ReportSections[0].Body.Height = _groupMain.Height;
			}

			// Added last so the list is complete when it is placed in the container.
			_rdlContainer.ReportItems.Add(_groupMain.CustomReportItem);
		}

		/// <summary>
		/// Turns the report's own picture into the body background. The image is named after the
		/// report, so an exported bitmap is looked up as the report name plus ".bmp".
		/// </summary>
		private void ImportPicture()
		{
			var file = _currentReport.Picture as string;

			// Skip import if file field empty or if contain (none) value
			if (string.IsNullOrEmpty(file) || file == "(none)")
				return;

			var imageReport = new Image { Name = _currentPageReport.Report.Name };

			ProcessImage(_currentReport, imageReport);

			var backgroundImage = _isFpl ?
				_currentPageReport.Report.Body.Style.BackgroundImage :
				_currentPageReport.Report.ReportSections[0].Body.Style.BackgroundImage;

			// Only a PicturePages value of 0 applies the background; for other values the image is
			// still converted, which may add an embedded image, but is not attached.
			if (_currentReport.PicturePages == 0)
			{
				backgroundImage.Source = imageReport.Source;
				backgroundImage.Value = imageReport.Value;
				backgroundImage.MIMEType = imageReport.MIMEType;
				// Without tiling the background is drawn once.
				if (!_currentReport.PictureTiling)
				{
					backgroundImage.BackgroundRepeat = ExpressionInfo.FromString("NoRepeat");
				}
				Trace.WriteLine(Strings.WatermarkCopiedMessage);
			}
		}

		/// <summary>
		/// Copies printer margins, columns, orientation and paper size to report-level properties
		/// for fixed-page output. Any failure, including opening the printer, is logged and leaves
		/// a 6.5in report width; settings assigned before the failure stay.
		/// </summary>
		private void PrinterInfoToPageSizeForFpl()
		{
			IPrinterSettings printer = null;
			try
			{
				printer = _currentReport.OpenPrinter();

				// Printer values are in twips (1440 per inch)
				_currentPageReport.Report.TopMargin = Length.FromTwips(printer.TopMargin);
				_currentPageReport.Report.BottomMargin = Length.FromTwips(printer.BottomMargin);
				_currentPageReport.Report.LeftMargin = Length.FromTwips(printer.LeftMargin);
				_currentPageReport.Report.RightMargin = Length.FromTwips(printer.RightMargin);

				_currentPageReport.Report.Body.Columns = Convert.ToInt32(printer.ColumnCount);
				_currentPageReport.Report.Body.ColumnSpacing = Length.FromTwips(printer.ColumnSpacing);

				// Starts from the report design width; a non-default printer size uses the printer
				// column width instead, e.g. 7200 twips gives 5in.
				var width = Length.FromTwips(_currentReport.Width);
				if (!printer.IsDefaultSize)
					width = Length.FromTwips(printer.ColumnWidth);
				_currentPageReport.Report.Width = width;

				_currentPageReport.Report.PaperOrientation = GetPaperOrientation(printer.Orientation);

				// isLayout true: only the report-level page size is set.
				SetPaperSize(printer.PaperSize, true, printer.IsDefaultSize);

				Trace.WriteLine(Strings.PageSettingsCopiedMessage);
			}
			catch
			{
				Trace.TraceError(Strings.PrinterInaccessibleMessage);
				_currentPageReport.Report.Width = (Length)"6.5in";
			}
			finally
			{
				printer?.Dispose();
			}
		}

		/// <summary>
		/// Section-level counterpart: margins, columns, orientation and width go to report section
		/// 0, and SetPaperSize sets the page size. On any failure section 0 gets a 6.5in width.
		/// </summary>
		private void PrinterInfoToPageSize()
		{
			IPrinterSettings printer = null;
			try
			{
				printer = _currentReport.OpenPrinter();

				if (_currentPageReport.Report.ReportSections.Count > 0)
				{
					var reportSectionLayoutReport = _currentPageReport.Report.ReportSections[0];

					reportSectionLayoutReport.Width = Length.FromTwips(_currentReport.Width);
					reportSectionLayoutReport.Page.Columns = Convert.ToInt32(printer.ColumnCount);
					reportSectionLayoutReport.Page.ColumnSpacing = Length.FromTwips(printer.ColumnSpacing);
					reportSectionLayoutReport.Page.LeftMargin = Length.FromTwips(printer.LeftMargin);
					reportSectionLayoutReport.Page.TopMargin = Length.FromTwips(printer.TopMargin);
					reportSectionLayoutReport.Page.RightMargin = Length.FromTwips(printer.RightMargin);
					reportSectionLayoutReport.Page.BottomMargin = Length.FromTwips(printer.BottomMargin);
					reportSectionLayoutReport.Page.PaperOrientation = GetPaperOrientation(printer.Orientation);

					// As in the fixed-page case, a non-default size replaces the design width with
					// the printer column width.
					if (!printer.IsDefaultSize)
						reportSectionLayoutReport.Width = Length.FromTwips(printer.ColumnWidth);
				}

				SetPaperSize(printer.PaperSize, false, printer.IsDefaultSize);

				Trace.WriteLine(Strings.PageSettingsCopiedMessage);
			}
			catch
			{
				Trace.TraceError(Strings.PrinterInaccessibleMessage);
				_currentPageReport.Report.ReportSections[0].Width = (Length)"6.5in";
			}
			finally
			{
				printer?.Dispose();
			}
		}

		/// <summary>
		/// Creates a fresh page header or footer on section 0, replacing any existing one, and
		/// fills it from the Access section. The flag set around it makes ProcessFields also
		/// rewrite references to controls whose names collided with field names.
		/// </summary>
		private void ProcessReportHeaderFooter(Section3 section)
		{
			_inProcessingReportSections = true;
			using (var databaseSection = _currentReport.OpenSection(section))
			{
				PageHeaderFooter pageSection;
				if (section == Section3.PageHeader)
				{
					_currentPageReport.Report.ReportSections[0].Page.PageHeader = new PageHeaderFooter();
					pageSection = _currentPageReport.Report.ReportSections[0].Page.PageHeader;
				}
				else
				{
					_currentPageReport.Report.ReportSections[0].Page.PageFooter = new PageHeaderFooter();
					pageSection = _currentPageReport.Report.ReportSections[0].Page.PageFooter;
				}
				// Heights arrive in twips, so 1440 becomes 1in.
				pageSection.Height = Length.FromTwips(databaseSection.Height);
				pageSection.Style.BackgroundColor = MapColor(databaseSection.BackColor);
				// The control collection spans all sections; ProcessControls keeps only the
				// controls of this section.
				using (var controls = _currentReport.OpenControlCollection())
				{
					ProcessControls(controls, pageSection.ReportItems, section, string.Empty);
				}
			}
			_inProcessingReportSections = false;
		}

		/// <summary>
		/// Copies one Access section onto a band: repeat flag for group headers, height, page
		/// breaks, keep-together, then the section's controls. unsortedGroupListName is passed
		/// through as the running-sum scope for text boxes.
		/// </summary>
		private void ProcessSection(BandBase reportSection, Section3 section, string unsortedGroupListName)
		{
			using (var databaseSection = _currentReport.OpenSection(section))
			{
				//Check for repeat section property
				if (section.IsGroupHeader)
				{
					((HeaderFooterBand)reportSection).RepeatOnNewPage = databaseSection.RepeatSection;
				}

				MapBand(databaseSection, reportSection);

				MapForceNewPage(databaseSection.ForceNewPage, reportSection);

				reportSection.KeepTogether = databaseSection.KeepTogether;

				using (var controls = _currentReport.OpenControlCollection())
				{
					ProcessControls(controls, reportSection.ReportItems, section, unsortedGroupListName);
				}
			}
		}

		/// <summary>
		/// Converts one group level and recurses into the next. Level n becomes the group
		/// "listOuterGroup" + n with sorting, grouping expression and keep-together; the innermost
		/// level holds the detail band, and each footer is added after the deeper levels. With no
		/// group at level 0, only the detail band is converted.
		/// </summary>
		private void ProcessSections(CustomControls.Group groupMain, Section3 section)
		{
			int intGroupLevel = section.GroupLevel;
			if (TestGroupLevel(intGroupLevel))
			{
				string strGroupControlSource;
				bool SortOrder;
				int GroupOption;
				long GroupInterval;
				byte KeepTogether;

				using (var groupLevel = _currentReport.OpenGroupLevel(intGroupLevel))
				{
					strGroupControlSource = groupLevel.ControlSource;
					SortOrder = groupLevel.SortOrder;
					GroupOption = groupLevel.GroupOn;
					GroupInterval = groupLevel.GroupInterval;
					KeepTogether = groupLevel.KeepTogether;
				}

				// E.g. level 1 gives "Group1" and "listOuterGroup1", which also scopes running
				// sums inside this group.
				string strGroupName = GROUP_NAME + intGroupLevel;
				string listGroupName = GROUP_LIST_NAME + strGroupName;
				groupMain.Name = listGroupName;

				// The sort key is the plain field expression, e.g. "OrderDate" becomes
				// "=Fields!OrderDate.Value"; GroupOn options apply only to the grouping
				// expression.
				var sortBy = new PageReportModel.SortBy
				{
					SortExpression = RetreiveFormatFieldsInformation(strGroupControlSource, 0, string.Empty)
				};

				// A true SortOrder means descending.
				sortBy.Direction = SortOrder ? SortByDirection.Descending : SortByDirection.Ascending;

				//  Sort
				groupMain.Sorting.Add(sortBy);

				// Only a value of 1 turns KeepTogether on; any other value leaves the group's
				// default.
				if (KeepTogether == 1)
				{
					groupMain.KeepTogether = true;
				}

				//  Map GroupBy (group field and interval)
				groupMain.GroupExpression = RetreiveFormatFieldsInformation(strGroupControlSource, GroupOption, GroupInterval);


				if (TestSection(section))
				{
					ProcessSection(groupMain.Header, section, listGroupName);
				}

				// Groups[intGroupLevel + 1] is the group just added only because groups are
				// appended in level order starting at index 0.
				if (TestGroupLevel(intGroupLevel + 1))
				{
					_groupMain.Groups.Add(new CustomControls.Group());
					ProcessSections(_groupMain.Groups[(intGroupLevel + 1)], section.NextGroupHeaderFooter);
				}
				else if (TestSection(Section3.Detail))
				{
					// No deeper level: the detail band sits inside this innermost group, with this
					// group's list name as running-sum scope.
					ProcessSection(_groupMain.Detail, Section3.Detail, listGroupName);
				}

				Section3 SectionDB;
				// This level's footer is the section that follows its header.
				if (TestSection(section.NextSection))
				{
					SectionDB = section.NextSection;
					ProcessSection(groupMain.Footer, SectionDB, listGroupName);
				}
			}
			else if (intGroupLevel == 0 && TestSection(Section3.Detail))
			{
				// Reached only from the top call when the report has no group levels.
				ProcessSection(_groupMain.Detail, Section3.Detail, string.Empty);
			}
		}

		/// <summary>
		/// Overload without progress reporting.
		/// </summary>
		private void ProcessControls(IControlCollection controls, ReportItemCollection reportItems, Section3 section, string unsortedGroupListName)
		{
			ProcessControls(controls, reportItems, section, unsortedGroupListName, null);
		}

		/// <summary>
		/// On the first call of a conversion, registers every control name before any control is
		/// converted, so expressions in any section can resolve references to controls that come
		/// later. Then converts the controls whose Section matches, dispatching on control type;
		/// unsupported types, and subforms in fixed-page mode, are only logged.
		/// </summary>
		private void ProcessControls(IControlCollection controls, ReportItemCollection reportItems, Section3 section, string unsortedGroupListName, Func<int, bool> progress)
		{
			// amound is the total number of steps; it doubles when the registration pass runs,
			// e.g. 10 controls give 20 steps and progress values 0, 5, ... 95.
			var amound = controls.Count;
			var i = 0;
			if (progress != null)
			{
				progress(0);
			}

			if (!_isProcessDatasetFieldNames)
			{
				amound += controls.Count;
				foreach (IControl control in controls)
				{
					// A name already present, e.g. a dataset field with the same name, keeps its
					// kind and the control is recorded in the collision dictionary instead.
					if (!_namesHtableItems.ContainsKey(control.Name))
					{
						_namesHtableItems.Add(control.Name, "ReportItems");
					}
					else
					{
						_namesHtableSourceItemsReportSource.Add(control.Name, "ReportItems");
					}

					if (progress != null)
					{
						// A false return from the callback aborts the import.
						if (!progress(i++*100/amound))
						{
							throw new AccessImportException(Strings.ImportAbortedException);
						}
					}
				}
			}

			_isProcessDatasetFieldNames = true;
			foreach (IControl control in controls)
			{
				if (control.Section == section)
				{
					if (control as ITextBoxControl != null)
                    {
                        reportItems.Add(ProcessFields((ITextBoxControl)control, unsortedGroupListName));
					}
                    else if (control as ICheckBoxControl != null)
                    {
                        reportItems.Add(ProcessCheckBox((ICheckBoxControl)control));
					}
                    else if (control as ILabelControl != null)
                    {
                        reportItems.Add(ProcessLabels((ILabelControl)control));
					}
                    else if (control as ILineControl != null)
                    {
                        reportItems.Add(ProcessLines((ILineControl)control));
					}
                    else if (control as AccessShapeControl != null)
                    {
                        reportItems.Add(ProcessRectangles((AccessShapeControl)control));
					}
                    else if (control as IImageControl != null)
                    {
						reportItems.Add(ProcessImages((IImageControl)control));
					}
                    else if (control as ISubformControl != null)
                    {
                        if (!_isFpl)
                        {
                            reportItems.Add(ProcessSubreport((ISubformControl)control));
						}
                        else
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Strings.ControlTypeNotSupportedMessage, control.GetType().FullName));
						}
                    }
                    else if (control as AccessPageBreakControl != null)
                    {
						reportItems.Add(ProcessPageBreakes((AccessPageBreakControl)control));
					}
                    else if (control as IButtonControl != null)
                    {
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Strings.ControlTypeNotSupportedMessage, ((IButtonControl)control).AccessItemName));
					}
					else
                    {
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Strings.ControlTypeNotSupportedMessage, control?.GetType().FullName ?? "null"));
					}
				}

				if (progress != null)
				{
					// Conversion progress counts every control, including those of other sections;
					// the return value is ignored here.
					progress(i++*100/amound);
				}
			}
		}

		/// <summary>
		/// The checked state is the raw control source text, without the field rewriting applied to
		/// text boxes.
		/// </summary>
		private CheckBox ProcessCheckBox(ICheckBoxControl control)
		{
			var checkBox = new CheckBox();

			ReportItemSharedProperties(control, checkBox);

			checkBox.Checked = ExpressionInfo.FromString(control.ControlSource);

			checkBox.ZIndex = 20;

			return checkBox;
		}

		
		/// <summary>
		/// Builds a text box from the shared text styling, then derives the format string and the
		/// value expression from the control source; RunningSum selects a plain, group-scoped or
		/// dataset-scoped value.
		/// </summary>
		private TextBox ProcessFields(ITextBoxControl control, string unsortedGroupListName)
		{
			var objTextBox = GetObjTextBoxReportControl(control);

			objTextBox.CanGrow = control.CanGrow;

			objTextBox.CanShrink = control.CanShrink;

			objTextBox.Style.Format = ExpressionInfo.FromString(GetFormatValue(control.ControlSource, control.Format, control.DecimalPlaces));

			objTextBox.Value = RetreiveFormatFieldsInformation(control.ControlSource, control.RunningSum, unsortedGroupListName, control.Name);

			return objTextBox;
		}

		/// <summary>
		/// Labels keep their caption as a literal value.
		/// </summary>
		private static TextBox ProcessLabels(ILabelControl label)
		{
			var labelText = GetObjTextBoxReportControl(label);

			labelText.Value = ExpressionInfo.FromString(label.Caption);

			return labelText;
		}

		/// <summary>
		/// Shared styling for text boxes and labels: position and borders, alignment, font, colour
		/// and vertical writing.
		/// </summary>
		private static TextBox GetObjTextBoxReportControl(ITextControl control)
		{
			var textBox = new TextBox();

			ReportItemSharedProperties(control, textBox);

			textBox.Style.TextAlign = ConvertTextAlignByteToString(control.TextAlign);
			textBox.Style.FontFamily = ExpressionInfo.FromString(control.FontName);
			// Written with invariant culture, so 10.5 becomes "10.5pt" in every locale.
			textBox.Style.FontSize = ExpressionInfo.FromString(control.FontSize.ToString(CultureInfo.InvariantCulture) + "pt");
			textBox.Style.FontWeight = ExpressionInfo.FromString(control.FontWeight.ToString());

			if (control.FontItalic)
			{
				textBox.Style.FontStyle = ExpressionInfo.FromString("Italic");
			}

			if (control.FontUnderline)
			{
				textBox.Style.TextDecoration = ExpressionInfo.FromString("Underline");
			}

			textBox.Style.Color = MapColor(control.ForeColor);

			// Vertical text maps to top-to-bottom, right-to-left writing.
			if (control.Vertical)
			{
				textBox.Style.WritingMode = ExpressionInfo.FromString("tb-rl");
			}

			textBox.ZIndex = 20;

			return textBox;
		}

		/// <summary>
		/// Copies the control's bounding box; a slanted line is flipped by moving Top to the bottom
		/// edge and negating Height, e.g. Top 1in and Height 0.5in become Top 1.5in and Height
		/// -0.5in.
		/// </summary>
		private static Line ProcessLines(ILineControl line)
		{
			var lineControl = new Line();

			ReportItemSharedProperties(line, lineControl);

			if (line.LineSlant)
			{
				lineControl.Top = lineControl.Top + lineControl.Height;
				lineControl.Height = new Length(ZERO_INCHES) - lineControl.Height;
			}

			lineControl.ZIndex = 20;

			return lineControl;
		}

		/// <summary>
		/// Rectangles get ZIndex 0, below images (10) and other items (20), so overlapping controls
		/// are drawn above them.
		/// </summary>
		private static Container ProcessRectangles(AccessShapeControl rectangle)
		{
			var container = new Container();

			ReportItemSharedProperties(rectangle, container);

			container.ZIndex = 0;

			return container;
		}

		private Image ProcessImages(IImageControl imageControl)
		{
			var image = new Image();

			ReportItemSharedProperties(imageControl, image);

			ProcessImage(imageControl, image);

			image.ZIndex = 10;

			return image;
		}

		/// <summary>
		/// Page breaks become zero-width containers that break after themselves.
		/// </summary>
		private static Container ProcessPageBreakes(AccessPageBreakControl pageBreak)
		{
			var container = new Container();

			ReportItemSharedProperties(pageBreak, container);

			container.Width = Length.Empty;
			container.PageBreakAtEnd = true;

			return container;
		}

		/// <summary>
		/// The report name is the text after the last '.', e.g. "Report.Sales" gives "Sales";
		/// without a dot LastIndexOf returns -1 and the whole name is used.
		/// </summary>
		private static Subreport ProcessSubreport(ISubformControl subreportControl)
		{
			var subreport = new Subreport();

			ReportItemSharedProperties(subreportControl, subreport);

			var intSlash = subreportControl.SourceObjectName.LastIndexOf(".");

			subreport.ReportName = subreportControl.SourceObjectName.Substring(intSlash + 1);

			subreport.ZIndex = 20;

			return subreport;
		}

		/// <summary>
		/// With a blank record source no data source or dataset is created and both name
		/// dictionaries start empty, so references that are not control names become report
		/// parameters. Otherwise an OLEDB data source and DataSet1 are added, and the dataset's
		/// columns seed _namesHtableItems as "Fields".
		/// </summary>
		private void Datasource(string recordSource, FileInfo databaseFile)
		{
			if (string.IsNullOrWhiteSpace(recordSource))
			{
				_namesHtableItems = new StringDictionary();
				_namesHtableSourceItemsReportSource = new StringDictionary();
				return;
			}
			var dataSource = new DataSource();
			dataSource.Name = DATASOURCE_NAME;

			dataSource.ConnectionProperties.DataProvider = DATA_PROVIDER;

			var connectionString = IsThisAccdb(databaseFile) ? CONNECTION_STRING_07 : CONNECTION_STRING;
			dataSource.ConnectionProperties.ConnectString = ExpressionInfo.FromString(connectionString + databaseFile.FullName);
			_currentPageReport.Report.DataSources.Add(dataSource);

			var dataSet = new DataSet();
			dataSet.Name = DATASET_NAME;
			dataSet.Query.DataSourceName = DATASOURCE_NAME;
			dataSet.Query.CommandText = ExpressionInfo.FromString(recordSource);

			_namesHtableItems = ProccessFieldsSchema(dataSet, recordSource, databaseFile);
			_namesHtableSourceItemsReportSource = new StringDictionary();
			_currentPageReport.Report.DataSets.Add(dataSet);
		}

		/// <summary>
		/// Applies the report's PageHeader and PageFooter codes to report-level headers that
		/// already exist.
		/// </summary>
		private void ProcessHeaderFooterForFpl()
		{
			if (_currentPageReport.Report.PageHeader != null)
			{
				SetPageHeaderFooter(_currentPageReport.Report.PageHeader, _currentReport.PageHeader);
			}

			if (_currentPageReport.Report.PageFooter != null)
			{
				SetPageHeaderFooter(_currentPageReport.Report.PageFooter, _currentReport.PageFooter);
			}
		}

		/// <summary>
		/// Same for section 0's page header and footer, which exist only when the report had those
		/// sections.
		/// </summary>
		private void ProcessHeaderFooter()
		{
			if (_currentPageReport.Report.ReportSections[0].Page.PageHeader != null)
			{
				SetPageHeaderFooter(_currentPageReport.Report.ReportSections[0].Page.PageHeader, _currentReport.PageHeader);
			}

			if (_currentPageReport.Report.ReportSections[0].Page.PageFooter != null)
			{
				SetPageHeaderFooter(_currentPageReport.Report.ReportSections[0].Page.PageFooter, _currentReport.PageFooter);
			}
		}

		/// <summary>
		/// The extension compare ignores case, so ".ACCDB" also selects the ACE provider.
		/// </summary>
		private static bool IsThisAccdb(FileSystemInfo file)
		{
			return file.Extension.ToLower(CultureInfo.InvariantCulture).Equals(".accdb");
		}
		#region ReportSection

		/// <summary>
		/// Sets the band height from twips and returns it in inches.
		/// </summary>
		private static float MapBand(ISection dbLayout, BandBase layout)
		{
			// convert from twips (1440 per inch)
			layout.Height = Length.FromTwips(dbLayout.Height);
			return layout.Height.ToInches();
		}

		/// <summary>
		/// Name, borders, padding, visibility, optional back colour and twip-based geometry shared
		/// by every item type. Negative positions or sizes are clamped to 0.
		/// </summary>
		private static void ReportItemSharedProperties(IControl baseControl, ReportItem reportItem)
		{
            reportItem.Name = ConvertToValidName(baseControl.Name);

			MapCommonProperties(baseControl, reportItem.Style);

            reportItem.Visibility.Hidden = MapVisible(baseControl.Visible);

			// Back colour is copied only for controls with BackStyle 1; other values leave the
			// background unset.
			if (baseControl as IBackgroundControl != null && ((IBackgroundControl)baseControl).BackStyle == 1)
				reportItem.Style.BackgroundColor = MapColor(((IBackgroundControl)baseControl).BackColor);

			// convert from twips
            reportItem.Left = Length.FromTwips(ConvertToPositive(baseControl.Left));
            reportItem.Top = Length.FromTwips(ConvertToPositive(baseControl.Top));
            reportItem.Width = Length.FromTwips(ConvertToPositive(baseControl.Width));
            reportItem.Height = Length.FromTwips(ConvertToPositive(baseControl.Height));
		}

		private static short ConvertToPositive(short num)
		{
			if (num >= 0)
				return num;
			return 0;
		}

		#endregion

		/// <summary>
		/// Maps the size mode, then fills the image either from a file path or, when Picture is
		/// empty, from a bitmap exported into the temporary folder and stored as an embedded image
		/// named after the item.
		/// </summary>
		private void ProcessImage(IPictureProperties imageControl, Image image)
        {
			image.Sizing = MapSizeMode(imageControl.SizeMode);

			var file = imageControl.Picture as string;
			if (string.IsNullOrEmpty(file))
			{
				// The export runs at most once per conversion and later images reuse the folder,
				// whose name is the temp path plus the current tick count.
				if (_directoryPicture == null)
				{
					_directoryPicture = new DirectoryInfo(Path.GetTempPath() + DateTime.Now.Ticks);
					_database.ExportXml(_reportName, _directoryPicture);
				}

				System.Drawing.Image importImage = null;
				try
				{
					var embedded = new EmbeddedImage();
					// The exported bitmap must be named exactly like image.Name, so callers set
					// the name first.
					importImage = System.Drawing.Image.FromFile($"{_directoryPicture.FullName}\\{image.Name}.bmp");

                    var memstr = new MemoryStream();
					// Re-saved as BMP so the embedded data matches the image/bmp MIME type.
					importImage.Save(memstr, ImageFormat.Bmp);
                    embedded.ImageData = Convert.ToBase64String(memstr.ToArray());
					embedded.MIMEType = "image/bmp";

					var strName = ConvertToValidName(image.Name);
					embedded.Name = (string)ExpressionInfo.FromString(strName);
					_currentPageReport.Report.EmbeddedImages.Add(embedded);
					image.Value = ExpressionInfo.FromString(strName);
					image.Source = ImageSource.Embedded;
					image.MIMEType = ExpressionInfo.FromString(embedded.MIMEType);
                }
				catch (COMException)
				{
					// A COM failure is logged and leaves the literal expression "null" as the
					// value.
					Trace.WriteLine(string.Format(Strings.ImageInformationException, image.Name));
					image.Value = ExpressionInfo.FromString("null");
                }
				catch (OutOfMemoryException e)
				{
					// Image.FromFile throws OutOfMemoryException for data it cannot read as an
					// image, so this is reported as an incompatible format.
					throw new AccessImportException(string.Format(Strings.IncompatibleFormatException, image.Name), e.InnerException);
                }
				catch (FileNotFoundException e)
				{
					// A missing bitmap is only written to the console; the image keeps no value.
					Console.WriteLine(new AccessImportException(string.Format(Strings.BmpNotFoundException, image.Name), e.InnerException).Message);
				}
				finally
				{
					importImage?.Dispose();
				}
			}
			else
			{
				// A picture path becomes a literal string expression, e.g. logo.bmp gives
				// ="logo.bmp".
				image.Value = ExpressionInfo.FromString(string.Format(CultureInfo.InvariantCulture, "=\"{0}\"", file));

			}
		}

		/// <summary>
		/// printOn 1 sets PrintOnLastPage, 2 sets PrintOnFirstPage, 3 sets neither, and any other
		/// value sets both; flags not set keep their prior value.
		/// </summary>
		private static void SetPageHeaderFooter(PageHeaderFooter headerFooter, byte printOn)
		{
			switch (printOn)
			{
				case 1:
					headerFooter.PrintOnLastPage = true;
					break;
				case 2:
					headerFooter.PrintOnFirstPage = true;
					break;
				case 3:
					break;
				default:
					headerFooter.PrintOnFirstPage = true;
					headerFooter.PrintOnLastPage = true;
					break;
			}
		}

		/// <summary>
		/// Drops everything before the first letter, then replaces each character that is not a
		/// letter, digit, connector or combining mark with '_'. Example: "1st Name" becomes "st
		/// Name", then "st_Name"; a name with no letters becomes empty.
		/// </summary>
		private static string ConvertToValidName(string name)
		{
			var rx = new Regex("[\\p{Lu}\\p{Ll}\\p{Lt}\\p{Lo}].*");
			var startString = rx.Match(name).ToString();

			var charEx = new Regex("[^\\p{Lu}\\p{Ll}\\p{Lt}\\p{Lm}\\p{Lo}\\p{Nl}\\p{Nd}\\p{Mn}\\p{Mc}\\p{Pc}]");
			return charEx.Replace(startString, "_");
		}

		#region Test functions

		/// <summary>
		/// Probes existence by opening the group level; an AccessWrapperException means there is
		/// none. The handle is disposed either way.
		/// </summary>
		private bool TestGroupLevel(int groupLevel)
		{
			IGroupLevel level = null;
			try
			{
				level = _currentReport.OpenGroupLevel(groupLevel);
				return true;
			}
			catch (AccessWrapperException)
			{
				return false;
			}
			finally
			{
				level?.Dispose();
			}
		}

		/// <summary>
		/// Same probe for sections.
		/// </summary>
		private bool TestSection(Section3 section)
		{
			ISection layout = null;
			try
			{
				layout = _currentReport.OpenSection(section);
				return true;
			}
			catch (AccessWrapperException)
			{
				return false;
			}
			finally
			{
				layout?.Dispose();
			}
		}

		#endregion

		#region Retrieve Database Information

		/// <summary>
		/// Runs the record source with SchemaOnly to read column names without fetching rows, adds
		/// one dataset field per distinct name and returns the names tagged "Fields". An
		/// OleDbException is logged and whatever was collected so far is returned; other exceptions
		/// propagate.
		/// </summary>
		private static StringDictionary ProccessFieldsSchema(DataSet dataSet, string recordSource, FileInfo databaseFile)
		{
			var connectionString =
				(IsThisAccdb(databaseFile) ? CONNECTION_STRING_07 : CONNECTION_STRING) + databaseFile.FullName;

			StringDictionary collectionValue = null;
			try
			{
				collectionValue = new StringDictionary();
				using (var connection = new OleDbConnection(connectionString))
				{
					connection.Open();

					using (var objAdapter = new OleDbCommand(recordSource, connection))
					{

						using (IDataReader objReader = objAdapter.ExecuteReader(CommandBehavior.SchemaOnly))
						{

							var fieldTabla = objReader.GetSchemaTable();
							if (fieldTabla == null)
							{
								Trace.WriteLine(Strings.DataSourceSchemaEmptyMessage);
								return collectionValue;
							}
						    
							foreach (DataRow myRow in fieldTabla.Rows)
							{
								//  Avoid repeated name files
								var fieldName = Convert.ToString(myRow["ColumnName"]);
								// StringDictionary ignores case, so columns differing only in case
								// are added once.
								if (!collectionValue.ContainsKey(fieldName))
								{
									// The field name is made valid, while its data field keeps the
									// column name.
									dataSet.Fields.Add(new Field(ConvertToValidName(fieldName), fieldName, null));
									collectionValue.Add(fieldName, "Fields");
								}
							}
						}
					};
				}
				Trace.WriteLine(string.Format(Strings.DataSourceFieldsImportedMessage, collectionValue.Count));
			}
			catch (OleDbException oe)
			{
				Trace.TraceError(oe.Message);
			}
			return collectionValue;
		}

		#endregion
		

		#region Layout Mapping

		/// <summary>
		/// Maps border style, colour and width and, for text controls, padding. Items that are not
		/// controls use style 0, width 1 and colour 0.
		/// </summary>
		private static void MapCommonProperties(IVisibleItem @base, Style style)
		{
			byte bstyle = 0;
			byte borderWidth = 1;
			var bgcolor = 0;
			{
				//container types items
				if (@base as IControl != null)
				{
                    bstyle = ((IControl)@base).BorderStyle;
                    borderWidth = ((IControl)@base).BorderWidth;
                    bgcolor =  ((IControl)@base).BorderColor;
                }
				style.BorderStyle.Default = MapBorderStyle(bstyle, @base.SpecialEffect, out var doubleBorder);

				Length length;
				// Raised, sunken, etched and unknown effects force a light grey 2pt border.
				if (doubleBorder)
				{
					style.BorderColor.Default = ExpressionInfo.FromString("LightGrey");
					style.BorderWidth.Default = ExpressionInfo.FromString("2pt");
					length = (Length)"2pt";
				}
				else
				{
					style.BorderColor.Default = MapColor(bgcolor);
					// Width 0 becomes a hairline .25pt; other widths are taken as points, e.g. 3
					// gives "3pt".
					if (borderWidth == 0)
					{
						style.BorderWidth.Default = ExpressionInfo.FromString(".25pt");
						length = (Length)"0.25pt";
					}
					else
					{
						style.BorderWidth.Default = ExpressionInfo.FromString($"{Convert.ToString(borderWidth, CultureInfo.InvariantCulture)}pt");
						length = (Length)$"{Convert.ToString(borderWidth, CultureInfo.InvariantCulture)}pt";
					}
				}
				if (@base as ITextControl != null)
				{
                    var tmargin = Length.FromTwips(((ITextControl)@base).TopMargin);
                    var bmargin = Length.FromTwips(((ITextControl)@base).BottomMargin);
                    var lmargin = Length.FromTwips(((ITextControl)@base).LeftMargin);
                    var rmargin = Length.FromTwips(((ITextControl)@base).RightMargin);
                    // Padding is the border width minus 2pt, at least 1pt, raised to each side's
                    // own margin when larger. Example: a 3pt border gives 1pt, and a 160-twip
                    // (8pt) left margin gives 8pt on the left.
                    var mpadding = length - (Length)"2pt";
					if (mpadding < (Length)ONE_POINT)
					{
						mpadding = (Length)ONE_POINT;
					}
					style.PaddingTop = mpadding >= tmargin ? ExpressionInfo.FromString((string)mpadding) : ExpressionInfo.FromString((string)tmargin);
					style.PaddingBottom = mpadding >= bmargin ? ExpressionInfo.FromString((string)mpadding) : ExpressionInfo.FromString((string)bmargin);
					style.PaddingLeft = mpadding >= lmargin ? ExpressionInfo.FromString((string)mpadding) : ExpressionInfo.FromString((string)lmargin);

					if (mpadding >= rmargin)
					{
						style.PaddingRight = ExpressionInfo.FromString((string)mpadding);
					}
					else
					{
						style.PaddingRight = ExpressionInfo.FromString((string)rmargin);
					}
				}
			}
		}

		/// <summary>
		/// Flat controls map their border style code; any other special effect yields an effect
		/// style with doubleBorder set, which MapCommonProperties turns into a fixed 2pt grey
		/// border.
		/// </summary>
		private static ExpressionInfo MapBorderStyle(byte borderStyle, byte specialEffect, out bool doubleBorder)
		{
			doubleBorder = false;

			string result;

			switch (specialEffect)
			{
				case 0: //flat
					switch (borderStyle)
					{
						case 0:
							result = "None";
							break;
						case 1:
							result = "Solid";
							break;
						case 2:
						case 3:
							result = "Dashed";
							break;
						case 4:
						case 5:
						case 6:
						case 7:
							result = "Dotted";
							break;
						default:
							result = "Solid";
							break;
					}
					break;
				case 1: //raised
					result = "Outset";
					doubleBorder = true;
					break;
				case 2: //sunken
					result = "Inset";
					doubleBorder = true;
					break;
				case 3: //etched
					result = "Groove";
					doubleBorder = true;
					break;
				default:
					result = "None";
					doubleBorder = true;
					break;
			}

			return ExpressionInfo.FromString(result);
		}

		/// <summary>
		/// Size mode 0 clips, 1 fits, 3 fits proportionally and any other value auto-sizes.
		/// </summary>
		private static ImageSizing MapSizeMode(byte mode)
		{
			switch (mode)
			{
				case 0:
					return ImageSizing.Clip;
				case 1:
					return ImageSizing.Fit;
				case 3:
					return ImageSizing.FitProportional;
				default:
					return ImageSizing.AutoSize;
			}
		}

		/// <summary>
		/// Colours arrive as OLE values; named colours are written by name, others as an HTML
		/// colour string.
		/// </summary>
		private static ExpressionInfo MapColor(int color)
		{
			if (ColorTranslator.FromOle(color).IsNamedColor)
			{
				return ExpressionInfo.FromString(ColorTranslator.FromOle(color).Name);
			}
			return ExpressionInfo.FromString(ColorTranslator.ToHtml(ColorTranslator.FromOle(color)));
		}

		/// <summary>
		/// Produces the Hidden expression, so a visible control gives "false".
		/// </summary>
		private static ExpressionInfo MapVisible(bool visible)
		{
			return ExpressionInfo.FromString(
				(!visible).ToString().ToLower(CultureInfo.InvariantCulture));
		}
		#endregion

		#region Retrieve Format Fields from databese
		/// <summary>
		/// Turns an Access format name and a decimal count into a .NET format string or, for
		/// boolean formats, an IIF expression. Date and time names and Euro return at once; numeric
		/// names become a standard specifier plus the decimal count, e.g. Fixed with 2 gives "F2",
		/// or the bare letter when dec is 255.
		/// </summary>
		private static string GetFormatValue(string controlSource, string format, byte dec)
		{
			var bomb = true;

			// Lower-case month tokens become .NET month tokens before the switch, e.g. "dd-mmm-yy"
			// becomes "dd-MMM-yy".
			format = format.Replace("mmm", "MMM");
			switch (format)
			{
				case "Long Date":
					return "D";
				case "Long Time":
					return "T";
				case "Medium Date":
					return "dd-MMM-yy";
				case "Medium Time":
					return "t";
				case "Short Date":
					return "d";
				case "Short Time":
					return "HH:mm";
				case "True/False":
				{
					// Every '=' is removed so the source can sit inside IIF, e.g. "=[Paid]" gives
					// =IIF([Paid],"True","False").
					var val = controlSource.Replace("=", "");
					return String.Format(CultureInfo.InvariantCulture, "=IIF({0},\"True\",\"False\")", val);
				}
				case "Yes/No":
				{
					var val = controlSource.Replace("=", "");
					return string.Format(CultureInfo.InvariantCulture, "=IIF({0},\"Yes\",\"No\")", val);
				}
				case "On/Off":
				{
					var val = controlSource.Replace("=", "");
					return string.Format(CultureInfo.InvariantCulture, "=IIF({0},\"On\",\"Off\")", val);
				}
				// General Date depends on whether the source calls Date() or Time().
				case "General Date":
					if (controlSource.IndexOf("Date()", StringComparison.Ordinal) > -1)
					{
						return "d";
					}
					if (controlSource.IndexOf("Time()", StringComparison.Ordinal) > -1)
					{
						return "T";
					}
					return "G";
				case "Euro":
					return "€0.00";
				case "Scientific":
					format = "E";
					break;
				case "Currency":
					format = "C";
					break;
				case "Standard":
					format = "N";
					break;
				case "General Number":
					format = "G";
					break;
				case "Fixed":
					format = "F";
					break;
				case "Percent":
					format = "P";
					break;
				default:
					bomb = false;
					break;
			}

			// Custom or empty formats: dec 255 keeps the format text, 0 gives "0", 1 to 15 give
			// "0." plus that many zeros (3 gives "0.000"), and any other count gives an empty
			// string.
			if (!bomb)
			{
				if (dec == 255)
				{
					return format;
				}
				if (dec == 0)
				{
					return "0";
				}
				if ((dec > 0) && (dec < 16))
				{
					var decCero = new StringBuilder("0.", 17);
					return decCero.Append('0',dec).ToString();
				}
			}
			else
			{
				if (dec == 255)
				{
					return format;
				}

				return format + dec.ToString(CultureInfo.InvariantCulture);
			}
			return "";
		}
		#endregion

		#region Retrieve  Parameters from databese

		/// <summary>
		/// Turns an Access control source into an expression. A bare name becomes a plain field
		/// reference for valueFxns 0, a RunningValue sum scoped to ms_Access_Report_Name for 1, or
		/// one scoped to DataSet1 for any other value; a source starting with '=' is rewritten
		/// instead. Then each Fields!x.Value reference is resolved by ProcessFields.
		/// </summary>
		private ExpressionInfo RetreiveFormatFieldsInformation(string controlSource, byte valueFxns, string ms_Access_Report_Name, string controlName = null)
		{
			if (!string.IsNullOrEmpty(controlSource))
			{
				if (valueFxns == 0)
				{
					if (controlSource[0] != '=')
					{
						// E.g. "Amount" becomes "=Fields!Amount.Value".
						controlSource = string.Format(CultureInfo.InvariantCulture, "=Fields!{0}.Value", controlSource);
					}
					else
					{
						ConverterRelatedMembersToValue(ref controlSource);
					}
				}
				else if (valueFxns == 1)
				{
					if (controlSource[0] != '=')
					{
						// E.g. "Amount" in group level 1 becomes
						// =RunningValue(Fields!Amount.Value, Sum, "listOuterGroup1").
						controlSource = String.Format(CultureInfo.InvariantCulture, "=RunningValue(Fields!{0}.Value, Sum, \"{1}\")",
													 controlSource, ms_Access_Report_Name);
					}
					else
					{
						ConverterRunningSum(ref controlSource, ms_Access_Report_Name);
					}
				}
				else
				{
					if (controlSource[0] != '=')
					{
						controlSource = string.Format(CultureInfo.InvariantCulture, "=RunningValue(Fields!{0}.Value, Sum, \"{1}\")",
													 controlSource, DATASET_NAME);
					}
					else
					{
						ConverterRunningSum(ref controlSource, DATASET_NAME);
					}
				}
			}
			// With IgnorePatternWhitespace the layout and # notes are ignored, leaving a lazy
			// capture of each name between Fields! and the next .Value. An empty source yields no
			// matches.
			var regTextBox = new Regex("\r\n\t\t\t\tFields\\!\t\t\t\t# Find the beginning keyword of 'Field!'\r\n\t\t\t\t(?<field>.+?)\t\t\t# Grab all characters and name the word 'field'.  This allows for foreign characters\r\n\t\t\t\t\\.Value\t\t\t\t\t# Character reading ends at .Value", RegexOptions.IgnorePatternWhitespace);
			// Matches come from the text before rewriting; each ProcessFields call replaces its
			// reference in controlSource.
			foreach (Match m in regTextBox.Matches(controlSource))
			{
				ProcessFields(m, controlName, ref controlSource);
			}
			return ExpressionInfo.FromString(controlSource);
		}

		private void ProcessFields(Match match, string controlName, ref string sourceChanging)
		{
			var strMatch = match.Groups["field"].ToString();
			if (!_namesHtableItems.ContainsKey(strMatch))
			{
				_namesHtableItems.Add(strMatch, "Parameters");
				var NameHTableParameter = ConvertToValidName(strMatch);
				// E.g. "Start Date" gives "Start_Date", then "P_Start_Date_".
				NameHTableParameter = String.Format(CultureInfo.InvariantCulture, "P_{0}_", NameHTableParameter);
				var reportParam = new PageReportModel.ReportParameter
				{
					Name = NameHTableParameter,
					Nullable = true,
					Prompt = (ExpressionInfo)strMatch
				};
				_currentPageReport.Report.ReportParameters.Add(reportParam);
				var newParmReport = new PageReportModel.QueryParameter()
				{
					Name = "@" + strMatch,
					Value = ExpressionInfo.FromString(string.Format(CultureInfo.CurrentCulture, "=Parameters!{0}.Value", NameHTableParameter))
				};

				// The data source name is set again before the first query parameter is added.
				// Without a dataset only the report parameter is added.
				if (_currentPageReport.Report.DataSets.Count > 0)
				{
					if (_currentPageReport.Report.DataSets[0].Query.QueryParameters.Count == 0)
					{
						_currentPageReport.Report.DataSets[0].Query.DataSourceName = DATASOURCE_NAME;
					}
					_currentPageReport.Report.DataSets[0].Query.QueryParameters.Add(newParmReport);
				}
				_namesHtableParametersReportSource.Add(strMatch, NameHTableParameter);
			}

			// A text box never points at itself: a reference matching its own name, ignoring case,
			// stays a field or parameter reference.
			if (!string.IsNullOrEmpty(controlName) && !string.Equals(controlName, strMatch, StringComparison.InvariantCultureIgnoreCase))
			{
				// Control names resolve to ReportItems; in page header and footer, names that
				// collided with a field also resolve to the control.
				if ((_namesHtableItems[strMatch] == "ReportItems") ||
					(_inProcessingReportSections && (_namesHtableSourceItemsReportSource[strMatch] == "ReportItems")))
				{
					sourceChanging = sourceChanging.Replace(String.Format(CultureInfo.InvariantCulture, "Fields!{0}.Value", strMatch),
															String.Format(CultureInfo.InvariantCulture, "ReportItems!{0}.Value",
																		   ConvertToValidName(strMatch)));
					return;
				}
			}
			if (_namesHtableItems[strMatch] == "Parameters")
			{
				sourceChanging = sourceChanging.Replace(String.Format(CultureInfo.InvariantCulture, "Fields!{0}.Value", strMatch),
														String.Format(CultureInfo.InvariantCulture, "Parameters!{0}.Value",
																	   _namesHtableParametersReportSource[strMatch]));
			}
			else
			{
				sourceChanging = sourceChanging.Replace(String.Format(CultureInfo.InvariantCulture, "Fields!{0}.Value", strMatch),
														String.Format(CultureInfo.InvariantCulture, "Fields!{0}.Value",
																	   ConvertToValidName(strMatch)));
			}
		}

		/// <summary>
		/// Builds the grouping expression from the field expression and the GroupOn code; code 0 or
		/// any unlisted code keeps the plain field expression.
		/// </summary>
		private ExpressionInfo RetreiveFormatFieldsInformation(string controlSource, int  groupFunction, long interval)
		{
			var strResult = controlSource;
			if (!string.IsNullOrEmpty(strResult))
			{
				strResult = (string)RetreiveFormatFieldsInformation(strResult, 0, string.Empty);

				if (groupFunction == 1) // 1 First Letter
				{
					// Appends a substring call, e.g. interval 1 gives
					// =Fields!Name.Value.substring(0, 1).
					strResult = string.Format(CultureInfo.InvariantCulture, "{0}.substring(0, {1})", strResult, interval);
				}
				else if (groupFunction == 2) // 2 Year
				{
					// The leading '=' is trimmed so the field can be wrapped, e.g.
					// =Year(Fields!OrderDate.Value).
					strResult = string.Format(CultureInfo.InvariantCulture, "=Year({0})", strResult.Trim(new[] { '=' }));
				}
				else if (groupFunction == 3) //  3 Quarter
				{
					// Adding 4 times the year keeps the same quarter of different years apart:
					// quarter q of year Y gives q + 4Y.
					strResult = string.Format(CultureInfo.InvariantCulture, "=DatePart(\"q\", {0}) + 4 * Year({0})", strResult.Trim(new[] { '=' }));
				}
				else if (groupFunction == 4) // 4 Month
				{
					strResult = string.Format(CultureInfo.InvariantCulture, "=Month({0})", strResult.Trim(new[] { '=' }));
				}
				else if (groupFunction == 5) //  5 Week
				{
					// Week keys add 53 per year for the same reason.
					strResult = string.Format(CultureInfo.InvariantCulture, "=DatePart(\"ww\", {0}) + 53 * Year({0})", strResult.Trim(new[] { '=' }));
				}
				else if (groupFunction == 6) //  6 Day
				{
					strResult = string.Format(CultureInfo.InvariantCulture, "=Day({0})", strResult.Trim(new[] { '=' }));
				}
				else if (groupFunction == 7) //  7 Hour
				{
					strResult = string.Format(CultureInfo.InvariantCulture, "=Hour({0})", strResult.Trim(new[] { '=' }));
				}
				else if (groupFunction == 8) // 8 Minute
				{
					strResult = string.Format(CultureInfo.InvariantCulture, "=Minute({0})", strResult.Trim(new[] { '=' }));
				}
				else if (groupFunction == 9) // 9 Interval
				{
					// E.g. interval 10 gives =Int((Fields!Qty.Value) / 10), so values 0 to 9 share
					// group 0.
					strResult = string.Format(CultureInfo.InvariantCulture, "=Int(({0}) / {1})", strResult.Trim(new[] { '=' }), interval);
				}
			}
			return ExpressionInfo.FromString(strResult);
		}

		/// <summary>
		/// Rewrites Access expression syntax by text replacement. [Page] and [Pages] are replaced
		/// before the bracket rule, which would otherwise turn them into Fields!Page.Value; then
		/// each '[' becomes "Fields!" and each ']' ".Value", e.g. "=[Price]*2" gives
		/// "=Fields!Price.Value*2".
		/// </summary>
		private static void ConverterRelatedMembersToValue(ref string controlSource)
		{
			controlSource = controlSource.Replace("[Page]", "Globals.PageNumber");

			controlSource = controlSource.Replace("[Pages]", "Globals.TotalPages");

			controlSource = controlSource.Replace("mmm", "MMM");
			controlSource = controlSource.Replace("Null", "System.DBNull.Value");

			controlSource = controlSource.Replace("[", "Fields!");
			controlSource = controlSource.Replace("]", ".Value");

			// Format names inside the expression are adjusted depending on whether it uses Date()
			// or Time().
			if (controlSource.IndexOf("Date()", StringComparison.Ordinal) > -1)
			{
				controlSource = controlSource.Replace("Date()", "Today()");
				controlSource = controlSource.Replace("General Date", "Short Date");
				controlSource = controlSource.Replace("Medium Date", "dd-MMM-yy");
			}
			else if (controlSource.IndexOf("Time()", StringComparison.Ordinal) > -1)
			{
				controlSource = controlSource.Replace("Time()", "TimeOfDay()");
				controlSource = controlSource.Replace("General Date", "Long Time");
				controlSource = controlSource.Replace("Short Time", "HH:mm");
				controlSource = controlSource.Replace("Medium Time", "Short Time");
			}
			else
			{
				controlSource = controlSource.Replace("General Date", "G");
				controlSource = controlSource.Replace("Medium Date", "dd-MMM-yy");
				controlSource = controlSource.Replace("Short Time", "HH:mm");
				controlSource = controlSource.Replace("Medium Time", "Short Time");
			}
		}

		/// <summary>
		/// Turns an aggregate call into a RunningValue call. Example: "=Sum([Amount])" becomes
		/// "=Sum(Fields!Amount.Value)"; the text between '=' and the first '(' is "Sum", which is
		/// replaced by RunningValue, and the function name and scope are inserted before the last
		/// ')', giving =RunningValue(Fields!Amount.Value, Sum, "scope"). A source without '(' gets
		/// only the syntax rewrite.
		/// </summary>
		private static void ConverterRunningSum(ref string controlSource, string reportName)
		{
			if (controlSource.IndexOf('=') != 0)
			{
				return;
			}
			ConverterRelatedMembersToValue(ref controlSource);

			var index = controlSource.IndexOf('(');
			if (index != -1)
			{
				var sumField = controlSource.Substring(1, index - 1);
				controlSource = controlSource.Replace(sumField, "RunningValue");
				index = controlSource.LastIndexOf(')');

				controlSource = controlSource.Insert(index, String.Format(", {0}, \"{1}\"", sumField, reportName));
			}
		}
		#endregion

		/// <summary>
		/// Code 1 breaks before the band, 2 after it, 3 both; other values add no break.
		/// </summary>
		private static void MapForceNewPage(byte forceNewPage, BandBase section)
		{
			switch (forceNewPage)
			{
				case 1:
					section.PageBreakAtStart = true;
					break;
				case 2:
					section.PageBreakAtEnd = true;
					break;
				case 3:
					section.PageBreakAtStart = true;
					section.PageBreakAtEnd = true;
					break;
			}
		}

		/// <summary>
		/// Codes 1 to 3 map to Left, Center and Right; all others to General.
		/// </summary>
		private static ExpressionInfo ConvertTextAlignByteToString(byte textAlign)
		{
			string result;
			switch (textAlign)
			{
				case 1:
					result = "Left";
					break;
				case 2:
					result = "Center";
					break;
				case 3:
					result = "Right";
					break;
				default:
					result = "General";
					break;
			}
			return ExpressionInfo.FromString(result);
		}

        /// <summary>
        /// Looks up the paper size, falling back to Letter for zero or negative codes. The
        /// report-level page size is always set; section 0's page size only in the section layout
        /// and only when the printer does not use its default size.
        /// </summary>
        private void SetPaperSize(int paperSizeValue, bool isLayout, bool isDefaultSize)
		{
			var paperDescriptor = paperSizeValue > 0 ?
				PaperSizesProvider.GetActualPaperSize((PaperSizesProvider.PaperSizes)paperSizeValue) :
				LetterPageSize;

			if (!isLayout)
			{
				if (!isDefaultSize)
				{
					_currentPageReport.Report.ReportSections[0].Page.PageWidth = paperDescriptor.Width;
					_currentPageReport.Report.ReportSections[0].Page.PageHeight = paperDescriptor.Height;
				}
			}

			_currentPageReport.Report.PageWidth = paperDescriptor.Width;
			_currentPageReport.Report.PageHeight = paperDescriptor.Height;
		}

        /// <summary>
        /// 2 gives landscape; 1 and every other value give portrait.
        /// </summary>
        private PaperOrientation GetPaperOrientation(int paperOrientation)
        {
            switch (paperOrientation)
            {
                case 1:
                    return PaperOrientation.Portrait;
                case 2:
                    return PaperOrientation.Landscape;
                default:
                    return PaperOrientation.Portrait;
            }
        }
    }
}
