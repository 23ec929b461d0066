/*
 * Converts Access reports, opened through the report provider, into SectionReport objects, one per
 * report name. ConvertReports walks the names and hands each opened report to ConvertReport, which
 * builds a fresh page in _page and keeps the Access report in _reportEngine so every helper reads
 * and writes the same pair. A conversion first attaches an OLE DB data source built from the
 * record source. It then copies the module code as a commented script, rebuilds the sections in
 * layout order, and finally applies printer margins, columns and paper size. Each Access control
 * inside a section is mapped by type to an ActiveReports control, with twip coordinates divided by
 * 1440 to get inches. Because each conversion overwrites the two shared fields, reports are
 * converted strictly one after another.
 */
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Imports.Access.AccessWrapper;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using CheckBox = GrapeCity.ActiveReports.SectionReportModel.CheckBox;
using Line = GrapeCity.ActiveReports.SectionReportModel.Line;
using PageBreak = GrapeCity.ActiveReports.SectionReportModel.PageBreak;
using Shape = GrapeCity.ActiveReports.SectionReportModel.Shape;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
	using PaperSizesProvider = GrapeCity.ActiveReports.Rendering.Tools.PaperSizesProvider;
	/// <summary>
	/// Converter to utilize Access report
	/// </summary>
	internal sealed class AccessReportConverter
	{
		/// <summary>
		/// Provider prefix for files that are not .accdb; SetDataSource appends the database path
		/// directly after "Data Source=".
		/// </summary>
		private const string CONNECTION_STRING = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
		/// <summary>
		/// Provider prefix chosen by SetDataSource when the database file has the .accdb extension.
		/// </summary>
		private const string CONNECTION_STRING_07 = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=";
		/// <summary>
		/// Fallback paper used by SetPaperSize when the printer reports a paper size of zero or
		/// less: Letter, 8.5 by 11 inches.
		/// </summary>
		readonly PaperSizesProvider.PaperDescriptor _defaultPaperDescriptor = new PaperSizesProvider.PaperDescriptor(PaperSizesProvider.PaperSizes.Letter, (Length)"8.5in", (Length)"11in");

		/// <summary>
		/// Creates the named sections and controls added to the page; the public constructor
		/// supplies a ComponentFactoryRegistry.
		/// </summary>
		private readonly IComponentFactory _componentFactory;
		private readonly IReportProvider _resourceManager;
		private readonly FileInfo _databaseFile;
		/// <summary>
		/// Access report currently being converted, set at the start of ConvertReport and read by
		/// every section, printer and module helper.
		/// </summary>
		private IReport _reportEngine;
		/// <summary>
		/// Page being built for the current report; ConvertReport replaces it for each report, so
		/// pages already returned are left alone.
		/// </summary>
		private SectionReport _page;

		/// <summary>
		/// Receives a 0 to 100 percentage while detail-section controls are converted, and returns
		/// false to abort. Only ConvertDetail forwards it; header, footer and group controls report
		/// nothing.
		/// </summary>
		public event Func<int, bool> Progress;

		public AccessReportConverter(IReportProvider accessApplication, FileInfo databaseFile) : this(new ComponentFactoryRegistry(), accessApplication, databaseFile)
		{
		}

		private AccessReportConverter(IComponentFactory componentFactory, IReportProvider accessApplication, FileInfo databaseFile)
		{
			_componentFactory = componentFactory;
			_resourceManager = accessApplication;
			_databaseFile = databaseFile;
		}

		/// <summary>
		/// Convert a specific report from Access format into Active Report format
		/// </summary>
		public IEnumerable<SectionReport> ConvertReports(string[] reportNames)
		{
			// A null or empty array means every report the provider lists is converted.
			if (reportNames == null || reportNames.Length == 0)
			{
				reportNames = _resourceManager.GetReportList();
			}
			// The method is an iterator, so each report is opened only when the caller asks for
			// the next page. The using block closes it when enumeration moves on or the enumerator
			// is disposed.
			foreach (var reportName in reportNames)
			{
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Strings.StartReportConversion, reportName,
					LogFormats.RPX));
				using (IReport thisReport = _resourceManager.OpenReport(reportName))
				{
					SectionReport page = ConvertReport(thisReport);
					// Both the page and its document take the Access report name, not the
					// sanitised identifier used for controls.
					page.Name = reportName;
					page.Document.Name = reportName;
					yield return page;
				}
			}
		}

		private SectionReport ConvertReport(IReport report)
		{
			// A new page per report; the cross-platform compatibility mode is fixed for every
			// converted report.
			_page = new SectionReport { CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform };
			_reportEngine = report;

			// The data source is set outside the try block, so a failure while reading or
			// converting the record source reaches the caller.
			var source = RecordSourceConverter.ConvertRecordSource(_reportEngine.RecordSource);
			SetDataSource(source, _databaseFile);
			// SetPrinter must run after ConvertSection because it looks up the Detail section to
			// set the column count. If a step throws anything other than AccessImportException,
			// the later steps are skipped and the partly built page is still returned.
			try
			{
				SetPage();
				ConvertSection();
				SetPrinter();
			}
			catch (AccessImportException)
			{
				// Rethrown so that a Progress callback returning false stops the whole
				// ConvertReports enumeration instead of being ignored.
				throw;
			}
			catch (Exception)
			{
				//スクリプト取得に失敗してもページ生成は継続
			}

			return _page;
		}

		private void SetDataSource(string sql, FileSystemInfo databaseFile)
		{
			// An empty or whitespace-only record source leaves the page with no data source at
			// all.
			if (string.IsNullOrWhiteSpace(sql)) return;

			var dataSource = new OleDBDataSource();


			// Example: "Orders.accdb" yields the ACE provider string and "Orders.mdb" the Jet one,
			// each followed by the full path.
			var connectionString = IsAccess2007File(databaseFile)
				? CONNECTION_STRING_07
				: CONNECTION_STRING;

			dataSource.ConnectionString = connectionString + databaseFile.FullName;
			dataSource.SQL = sql;
			_page.DataSource = dataSource;
		}

		/// <summary>
		/// Check
		/// </summary>
		private static bool IsAccess2007File(FileSystemInfo fileInfo)
		{
			// Compared in lower case, so "Sales.ACCDB" also counts; any other extension, including
			// none, returns false.
			return fileInfo.Extension.ToLower(CultureInfo.InvariantCulture) == ".accdb";
		}

		/// <summary>
		/// Copies the Access printer settings onto the page; margins arrive in twips, so 1440
		/// becomes 1.0 inch.
		/// </summary>
		private void SetPrinter()
		{
			IPrinterSettings printer = null;
			try
			{
				printer = _reportEngine.OpenPrinter();
				_page.PageSettings.Margins.Top = Convert.ToSingle(printer.TopMargin) / 1440.0f;
				_page.PageSettings.Margins.Bottom = Convert.ToSingle(printer.BottomMargin) / 1440.0f;
				_page.PageSettings.Margins.Left = Convert.ToSingle(printer.LeftMargin) / 1440.0f;
				_page.PageSettings.Margins.Right = Convert.ToSingle(printer.RightMargin) / 1440.0f;
				// Only the first Detail section gets the column count; a page without one keeps
				// its default.
				Detail detail = null;
				foreach (var section in _page.Sections)
				{
					if (section is Detail)
					{
						detail = section as Detail;
						break;
					}
				}

				if (detail != null)
					detail.ColumnCount = Convert.ToInt32(printer.ColumnCount);

				// SetPaperSize also sets PrintWidth to the paper width, which the lines below may
				// replace.
				SetPaperSize(printer.PaperSize);
				var pageWidth = _page.PrintWidth;
				var paperWidth = Convert.ToSingle(printer.ColumnWidth) / 1440f;
				// The Access column width wins when the printer is not at its default size, or
				// when that width is wider than the paper. Example: on 8.5-inch paper, a
				// ColumnWidth of 7200 twips (5 in) is used only when the size is not default;
				// 14400 twips (10 in) is always used.
				if (!printer.IsDefaultSize ||
					paperWidth > pageWidth)
				{
					pageWidth = paperWidth;
				}

				_page.PrintWidth = pageWidth;
			}
			catch
			{
				// Any failure, including one from Dispose-free reads above, falls back to a
				// 6.5-inch print width; margins and paper values set before the failure stay.
				_page.PrintWidth = 6.5f;
			}
			finally
			{
				// The printer object is released whether or not the settings could be read.
				printer?.Dispose();
			}
		}

		/// <summary>
		/// Values of zero or less use the Letter fallback; others are cast to the provider's
		/// paper-size enum and looked up.
		/// </summary>
		private void SetPaperSize(int paperSizeValue)
		{
			var currentPaperDsc = paperSizeValue <= 0 ?
				_defaultPaperDescriptor :
				PaperSizesProvider.GetActualPaperSize((PaperSizesProvider.PaperSizes)paperSizeValue);
			// PaperKind is set only when an enum member has exactly the same name; otherwise it
			// keeps its previous value, while height, width and print width below are still set.
			if (Enum.IsDefined(typeof(PaperKind), currentPaperDsc.PaperSize.ToString()))
			{
				_page.PageSettings.PaperKind =
					(PaperKind)Enum.Parse(typeof(PaperKind), currentPaperDsc.PaperSize.ToString(), true);
			}

			_page.PageSettings.PaperHeight = currentPaperDsc.Height.ToInches();
			_page.PageSettings.PaperWidth = currentPaperDsc.Width.ToInches();
			_page.PrintWidth = currentPaperDsc.Width.ToInches();
		}

		/// <summary>
		/// コードセクションを変換する
		/// </summary>
		private void SetPage()
		{
			// Reports without a code module get no script.
			if (!_reportEngine.HasModule())
				return;

			//コードがなければ処理しない
			var scriptModule = _reportEngine.Module();
			// Reads the module's line count by reflection; zero lines means there is nothing to
			// copy.
			int lineCount = (int)AccessReflection.GetProperty(scriptModule, "CountOfLines");
			if (lineCount < 1)
				return;

			long length = lineCount;
			var scripts = AccessReflection.GetProperty(scriptModule, "Lines", new object[] { 1L, length }).ToString();

			scripts = scripts.Insert(0, "/*");
			scripts = scripts.Insert(scripts.Length, "*/");
			// The script is set through its property descriptor, and skipped quietly if the page
			// exposes no Script property.
			var scriptProp = TypeDescriptor.GetProperties(_page)["Script"];
			if (scriptProp != null)
			{
				scriptProp.SetValue(_page, scripts);
			}
		}

		/// <summary>
		/// セクション図を変換する
		/// </summary>
		private void ConvertSection()
		{
			// Report and page headers are added first, then the detail, then group pairs, then
			// page and report footers, so the sections sit in layout order. Each header helper
			// runs when either member of its pair exists, and zeroes an existing header when only
			// the footer is present.
			if (HasSection(Section3.ReportHeader) || HasSection(Section3.ReportFooter))
			{
				ConvertReportHF();
			}
			if (HasSection(Section3.PageHeader) || HasSection(Section3.PageFooter))
			{
				ConvertPageHF();
			}
			// The detail is opened directly and checked for null, rather than probed with
			// HasSection.
			using (ISection detail = _reportEngine.OpenSection(Section3.Detail))
			{
				if (detail != null)
				{
					ConvertDetail(detail);
				}
				else
				{
					// With no Access detail, an existing Detail section is kept but shrunk to zero
					// height.
					var detailSection =
						_page.Sections.OfType<Detail>().FirstOrDefault();
					if (detailSection != null)
					{
						var detailProp = TypeDescriptor.GetProperties(detailSection)["Height"];
						if (detailProp != null)
						{
							detailProp.SetValue(detailSection, (float)0);
						}
					}
				}
			}
			// Counts group pairs inserted so far; ConvertGroupSection uses it to find the pair it
			// just added by name.
			var group = 0;
			ConvertGroupHF(Section3.GroupHeader1, ref group);

			if (HasSection(Section3.PageHeader) || HasSection(Section3.PageFooter))
			{
				ConvertPHF();
			}
			if (HasSection(Section3.ReportHeader) || HasSection(Section3.ReportFooter))
			{
				ConvertRHF();
			}
		}

		/// <summary>
		/// グループ化された連続するヘッダーフッターを出力する
		/// </summary>
		private void ConvertGroupHF(Section3 index, ref int group)
		{
			// Walks the group header/footer chain recursively, one pair per group level. For two
			// defined levels, the first call converts its pair and recurses once; the second finds
			// no level after it and stops.
			int level = index.GroupLevel;
			if (!HasGroupLevel(level))
			{
				// Even when no group level is defined here, an existing header section is still
				// converted before the walk ends.
				if (HasSection(index))
				{
					var nextSection = index.NextSection;
					// The following section is passed as the footer only when it exists; otherwise
					// the group gets no footer data.
					ConvertGroupSection(index, HasSection(nextSection) ? (Section3?)nextSection : null, ref group);
				}
				return;
			}
			if (HasSection(index))
			{
				var nextSection = index.NextSection;
				ConvertGroupSection(index, HasSection(nextSection) ? (Section3?)nextSection : null, ref group);
			}
			if (HasGroupLevel(level + 1))
			{
				ConvertGroupHF(index.NextGroupHeaderFooter, ref group);
			}
		}

		private void ConvertGroupSection(Section3 header, Section3? footer, ref int group)
		{
			// Adds a new header/footer pair; the counter is incremented right after so it matches
			// the numbers in the new sections' names.
			_page.Sections.InsertGroupHF();
			group++;

			GroupHeader activeReportHeader = null;
			GroupFooter activeReportFooter = null;
			// Names are compared in lower case, so the second pair is found as "groupheader2" and
			// "groupfooter2".
			foreach (GrapeCity.ActiveReports.SectionReportModel.Section section in _page.Sections)
			{
				if ((section.Name.ToLower() == ("groupheader" + group.ToString())) && section is GroupHeader)
				{
					activeReportHeader = section as GroupHeader;
				}
				if ((section.Name.ToLower() == ("groupfooter" + group.ToString())) && section is GroupFooter)
				{
					activeReportFooter = section as GroupFooter;
				}
			}

			// If either section of the pair cannot be found by name, the pair stays on the page
			// but nothing is copied into it.
			if (activeReportHeader == null || activeReportFooter == null) return;

			if (HasSection(header))
			{
				using (var section = _reportEngine.OpenSection(header))
				{
					// Height in twips to inches, for example 720 twips becomes 0.5 inch.
					activeReportHeader.Height = section.Height / 1440f;
					activeReportHeader.BackColor = ColorTranslator.FromOle(section.BackColor);
					// The Access keep-together flag maps to keeping the header with the first
					// detail record; false means no grouping constraint.
					activeReportHeader.GroupKeepTogether =
						section.KeepTogether ? GroupKeepTogether.FirstDetail :
						GroupKeepTogether.None;
					activeReportHeader.CanShrink = section.CanShrink;
					activeReportHeader.CanGrow = section.CanShrink;
					activeReportHeader.NewPage = GetNewPage(section.ForceNewPage);
					ConvertControls(section, activeReportHeader);
				}
			}

			// The footer is filled only when a footer index was passed and that section still
			// opens.
			if (footer != null && HasSection(footer.Value))
			{
				using (var section = _reportEngine.OpenSection(footer.Value))
				{
					activeReportFooter.Height = section.Height / 1440f;
					activeReportFooter.Visible = section.Visible;
					activeReportFooter.BackColor = ColorTranslator.FromOle(section.BackColor);
					// Unlike the header, the footer's keep-together flag is copied as a plain
					// boolean.
					activeReportFooter.KeepTogether = section.KeepTogether;
					activeReportFooter.CanGrow = section.CanShrink;
					activeReportFooter.CanShrink = section.CanShrink;
					activeReportFooter.NewPage = GetNewPage(section.ForceNewPage);
					ConvertControls(section, activeReportFooter);
				}
			}
		}

		/// <summary>
		/// ページヘッダー・フッターを変換する
		/// </summary>
		private void ConvertPageHF()
		{
			// Reuses the page's existing PageHeader or creates one named after the Access section.
			// When Access has no page header but the page already has one, it is set to zero
			// height and cannot grow, so it prints nothing.
			var activeReportHeader =
				_page.Sections.OfType<PageHeader>().FirstOrDefault();
			if (HasSection(Section3.PageHeader))
			{
				using (var section = _reportEngine.OpenSection(Section3.PageHeader))
				{
					if (activeReportHeader == null)
					{
						activeReportHeader = _componentFactory.CreateComponent<PageHeader>(section.Name);
						_page.Sections.Add(activeReportHeader);
					}
					else
						activeReportHeader.Name = section.Name;
					activeReportHeader.BackColor = ColorTranslator.FromOle(section.BackColor);
					activeReportHeader.Height = section.Height / 1440f;
					activeReportHeader.Visible = section.Visible;
					ConvertControls(section, activeReportHeader);
				}
			}
			else if (activeReportHeader != null)
			{
				activeReportHeader.Height = 0;
				activeReportHeader.CanGrow = false;
			}
		}

		private void ConvertPHF()
		{
			// Page-footer counterpart of ConvertPageHF; it runs after the detail and groups, so a
			// newly created footer is appended after them.
			var activeReportFooter = _page.Sections.OfType<PageFooter>().FirstOrDefault();

			if (HasSection(Section3.PageFooter))
			{
				using (var section = _reportEngine.OpenSection(Section3.PageFooter))
				{
					if (activeReportFooter == null)
					{
						activeReportFooter = _componentFactory.CreateComponent<PageFooter>(section.Name);
						_page.Sections.Add(activeReportFooter);
					}
					else
					{
						activeReportFooter.Name = section.Name;
					}
					activeReportFooter.BackColor = ColorTranslator.FromOle(section.BackColor);
					activeReportFooter.Height = section.Height / 1440f;
					activeReportFooter.Visible = section.Visible;
					ConvertControls(section, activeReportFooter);
				}
			}
			else if (activeReportFooter != null)
			{
				activeReportFooter.Height = 0;
				activeReportFooter.CanGrow = false;
			}
		}

		/// <summary>
		/// レポートヘッダーを変換する
		/// </summary>
		private void ConvertReportHF()
		{
			// Reuses or creates the ReportHeader; when Access has none, an existing one is
			// collapsed to zero height with growth disabled.
			var activeReportHeader =
				_page.Sections.OfType<ReportHeader>().FirstOrDefault();
			if (HasSection(Section3.ReportHeader))
			{
				using (var section = _reportEngine.OpenSection(Section3.ReportHeader))
				{
					if (activeReportHeader == null)
					{
						activeReportHeader = _componentFactory.CreateComponent<ReportHeader>(section.Name);
						_page.Sections.Add(activeReportHeader);
					}

					activeReportHeader.BackColor = ColorTranslator.FromOle(section.BackColor);
					activeReportHeader.CanShrink = section.CanShrink;
					activeReportHeader.CanGrow = section.CanShrink;
					activeReportHeader.NewPage = GetNewPage(section.ForceNewPage);
					activeReportHeader.Height = section.Height / 1440f;
					// The name is overwritten from the Access section even when an existing header
					// was reused.
					activeReportHeader.Name = section.Name;
					activeReportHeader.Visible = section.Visible;
					ConvertControls(section, activeReportHeader);
				}
			}
			else if (activeReportHeader != null)
			{
				activeReportHeader.Height = 0;
				activeReportHeader.CanGrow = false;
			}
		}

		/// <summary>
		/// レポートフッターを変換する
		/// </summary>
		private void ConvertRHF()
		{
			// Report-footer counterpart of ConvertReportHF; called last, so a created footer
			// becomes the final section.
			var activeReportFooter =
				_page.Sections.OfType<ReportFooter>().FirstOrDefault();

			if (HasSection(Section3.ReportFooter))
			{
				using (var section = _reportEngine.OpenSection(Section3.ReportFooter))
				{
					if (activeReportFooter == null)
					{
						activeReportFooter = _componentFactory.CreateComponent<ReportFooter>(section.Name);
						_page.Sections.Add(activeReportFooter);
					}

					activeReportFooter.BackColor = ColorTranslator.FromOle(section.BackColor);
					activeReportFooter.CanShrink = section.CanShrink;
					activeReportFooter.CanGrow = section.CanShrink;
					activeReportFooter.NewPage = GetNewPage(section.ForceNewPage);
					activeReportFooter.Height = section.Height / 1440f;
					activeReportFooter.Name = section.Name;
					activeReportFooter.Visible = section.Visible;
					ConvertControls(section, activeReportFooter);
				}
			}
			else if (activeReportFooter != null)
			{
				activeReportFooter.Height = 0;
				activeReportFooter.CanGrow = false;
			}
		}

		/// <summary>
		/// 詳細セクションを変換する
		/// </summary>
		private void ConvertDetail(ISection section)
		{
			// Reuses the first Detail section or creates one named after the Access section.
			var activeReportDetail = _page.Sections.OfType<Detail>().FirstOrDefault();
			if (activeReportDetail == null)
			{
				activeReportDetail = _componentFactory.CreateComponent<Detail>(section.Name);
				_page.Sections.Add(activeReportDetail);
			}

			// Every detail property below is set through its descriptor and skipped when the
			// section does not expose it.
			var heightProp = TypeDescriptor.GetProperties(activeReportDetail)["Height"];
			if (heightProp != null)
			{
				// Twips to inches, for example 2880 twips becomes 2.0 inches.
				heightProp.SetValue(activeReportDetail, Convert.ToSingle(section.Height) / 1440f);
			}

			var backColorProp = TypeDescriptor.GetProperties(activeReportDetail)["BackColor"];
			if (backColorProp != null)
			{
				backColorProp.SetValue(activeReportDetail, ColorTranslator.FromOle(section.BackColor));
			}

			var keepTogetherProp = TypeDescriptor.GetProperties(activeReportDetail)["KeepTogether"];
			if (keepTogetherProp != null)
			{
				keepTogetherProp.SetValue(activeReportDetail, section.KeepTogether);
			}

			var canShrinkProp = TypeDescriptor.GetProperties(activeReportDetail)["CanShrink"];
			if (canShrinkProp != null)
			{
				canShrinkProp.SetValue(activeReportDetail, section.CanShrink);
			}

			var canGrowProp = TypeDescriptor.GetProperties(activeReportDetail)["CanGrow"];
			if (canGrowProp != null)
			{
				canGrowProp.SetValue(activeReportDetail, section.CanShrink);
			}

			var newPageProp = TypeDescriptor.GetProperties(activeReportDetail)["NewPage"];
			if (newPageProp != null)
			{
				newPageProp.SetValue(activeReportDetail, GetNewPage(section.ForceNewPage));
			}

			var visibleProp = TypeDescriptor.GetProperties(activeReportDetail)["Visible"];
			if (visibleProp != null)
			{
				visibleProp.SetValue(activeReportDetail, section.Visible);
			}

			// This is the only call that forwards Progress, so percentages reflect detail controls
			// alone.
			ConvertControls(section, activeReportDetail, Progress);
		}

		/// <summary>
		/// 指定したセクションの配下にあるコントロールをActive Reportのフォーマットで追加する
		/// </summary>
		/// <param name="activeReportsSection">対象となるセクション</param>
		private void ConvertControls(ISection thisSection, GrapeCity.ActiveReports.SectionReportModel.Section activeReportsSection)
		{
			// Convenience overload for sections that report no progress.
			ConvertControls(thisSection, activeReportsSection, null);
		}

		/// <summary>
		/// 指定したセクションの配下にあるコントロールをActive Reportのフォーマットで追加する
		/// </summary>
		/// <param name="activeReportsSection">対象となるセクション</param>
		private void ConvertControls(ISection thisSection, GrapeCity.ActiveReports.SectionReportModel.Section activeReportsSection, Func<int, bool> progress)
		{
			IControlCollection controls = thisSection.OpenControlCollection();
			if (progress != null)
				progress(0);
			int count = 1;
			foreach (IControl control in controls)
			{
				// The type is read before the try block so the catch can still log it.
				Type type = control.GetType();
				try
				{
					var ctrl = GetActiveReportsControl(control);
					if (ctrl != null)
					{
						activeReportsSection.Controls.Add(ctrl);
					}
					else
					{
						// Unsupported controls are not added; a button-like control is logged by
						// its Access item name and anything else by its type name.
						var unknown = control as IButtonControl;
						if (unknown != null)
							Trace.TraceError(string.Format(Strings.AccessItemConvertionMessage, unknown.AccessItemName));
						else
							Trace.TraceError(string.Format(Strings.AccessItemConvertionMessage, type.Name));
					}
				}
				catch (Exception e)
				{
					// A control that fails to convert is logged and skipped, and the loop goes on
					// with the next one.
					Trace.TraceError(string.Format(Strings.AccessItemConvertionErrorMessage, type.Name, e.Message));
				}
				// The progress check sits outside the try block, so its AccessImportException is
				// not caught and logged by the catch above.
				if (progress != null)
				{
					// Progress is a percentage of the controls processed so far; for example, the
					// 3rd of 12 reports 25. When the callback returns false the import stops with
					// AccessImportException, which ConvertReport passes on to its caller.
					if (!progress(count++ * 100 / controls.Count))
						throw new AccessImportException(Strings.ImportAbortedException);
				}
			}
		}

		#region Convert Method

		/// <summary>
		/// Builds an identifier of the same length by replacing each disallowed character with an
		/// underscore. The first character must be a letter, a letter number or '_'; later ones may
		/// also be digits, connector punctuation, marks or format characters. Example: "2nd Total"
		/// becomes "_nd_Total", and an empty string stays empty.
		/// </summary>
		internal static string ToIdentifier(string srcString)
		{
			string returnString = string.Empty;

			for (int i = 0; i < srcString.Length; i++)
			{
				char aLetter = srcString[i];
				UnicodeCategory letterCategory = char.GetUnicodeCategory(aLetter);

				if (i == 0)
				{
					if (char.IsLetter(aLetter) ||
						letterCategory == UnicodeCategory.LetterNumber || aLetter == '_')
					{
						returnString += aLetter;
					}
					else
					{
						returnString += "_";
					}
				}
				else
				{
					if (char.IsLetterOrDigit(aLetter) ||
						aLetter == '_' ||
						letterCategory == UnicodeCategory.ConnectorPunctuation ||
						letterCategory == UnicodeCategory.LetterNumber ||
						letterCategory == UnicodeCategory.SpacingCombiningMark ||
						letterCategory == UnicodeCategory.NonSpacingMark ||
						letterCategory == UnicodeCategory.Format)
					{
						returnString += aLetter;
					}
					else
					{
						returnString += "_";
					}
				}
			}

			return returnString;
		}

		/// <summary>
		/// Types are tested in this order and the first match wins, so a control implementing
		/// several of these interfaces gets the earlier converter. Returns null when none match.
		/// </summary>
		private ARControl GetActiveReportsControl(IControl control)
		{
			if (control is IImageControl) return ConvertImage((IImageControl)control);
			if (control is ILabelControl) return ConvertLabel((ILabelControl)control);
			if (control is ILineControl) return ConvertLine((ILineControl)control);
			if (control is AccessPageBreakControl) return ConvertPageBreak((AccessPageBreakControl)control);
			if (control is AccessShapeControl) return ConvertRectangle((AccessShapeControl)control);
			if (control is ISubformControl) return ConvertSubForm((ISubformControl)control);
			if (control is ITextBoxControl) return ConvertTextBox((ITextBoxControl)control);
			if (control is ICheckBoxControl) return ConvertCheckBox((ICheckBoxControl)control);

			return null;
		}

		private CheckBox ConvertCheckBox(ICheckBoxControl ColumnControl)
		{

			// Access names may hold spaces or other characters, so they pass through ToIdentifier
			// before naming the control.
			string NAME = ToIdentifier(ColumnControl.Name);
			var CHECKBOX = _componentFactory.CreateComponent<SectionReportModel.CheckBox>(NAME);
			CHECKBOX.Visible = ColumnControl.Visible;
			CHECKBOX.Tag = ColumnControl.Tag;
			CHECKBOX.Location = new PointF(ColumnControl.Left / 1440f, ColumnControl.Top / 1440f);
			CHECKBOX.Size = new SizeF(ColumnControl.Width / 1440f, ColumnControl.Height / 1440f);
			SetBorder(ColumnControl.BorderStyle, ColumnControl.BorderWidth, ColumnControl.SpecialEffect, ColumnControl.BorderColor, CHECKBOX);
			CHECKBOX.Visible = ColumnControl.Visible;
			CHECKBOX.Tag = ColumnControl.Tag;

			// The control source is bound as a data field only when it is non-empty.
			var dataField = ColumnControl.ControlSource;
			if (!string.IsNullOrEmpty(dataField))
				CHECKBOX.DataField = dataField;

			return CHECKBOX;
		}

		private TextBox ConvertTextBox(ITextBoxControl ColumnControl)
		{
			string NAME = ToIdentifier(ColumnControl.Name);
			var TEXTBOX = _componentFactory.CreateComponent<TextBox>(NAME);
			TEXTBOX.Visible = ColumnControl.Visible;
			TEXTBOX.Tag = ColumnControl.Tag;
			TEXTBOX.Location = new PointF(ColumnControl.Left / 1440f, ColumnControl.Top / 1440f);
			TEXTBOX.Size = new SizeF(ColumnControl.Width / 1440f, ColumnControl.Height / 1440f);
			// The summary function is parsed from the control source, so a source such as
			// "=Avg([Price])" becomes Avg.
			TEXTBOX.SummaryRunning = GetRunningSum(ColumnControl.RunningSum);
			TEXTBOX.SummaryFunc = GetDocFumc(ColumnControl.ControlSource);
			TEXTBOX.Alignment = GetAlignment(ColumnControl.TextAlign);
			SetBorder(ColumnControl.BorderStyle, ColumnControl.BorderWidth, ColumnControl.SpecialEffect, ColumnControl.BorderColor, TEXTBOX);
			//'font
			TEXTBOX.Font = SetFont(ColumnControl.FontName, ColumnControl.FontSize, ColumnControl.FontWeight, ColumnControl.FontItalic, ColumnControl.FontUnderline);
			TEXTBOX.Visible = ColumnControl.Visible;
			TEXTBOX.Tag = ColumnControl.Tag;
			var dataField = ColumnControl.ControlSource;
			// A control source starting with "=" is an expression and is not bound as a data
			// field. Example: "Amount" binds to Amount, while "=Sum([Amount])" leaves DataField
			// unset; Text receives the raw source in both cases.
			if (dataField != "" && dataField.Substring(0, 1) != "=")
				TEXTBOX.DataField = dataField;
			TEXTBOX.Text = dataField;
			// A BackStyle of 0 means a transparent background; any other value uses the OLE back
			// colour.
			TEXTBOX.BackColor = ColumnControl.BackStyle == 0 ? Color.Transparent : ColorTranslator.FromOle(ColumnControl.BackColor);
			TEXTBOX.ForeColor = ColorTranslator.FromOle(ColumnControl.ForeColor);
			return TEXTBOX;
		}

		private SubReport ConvertSubForm(ISubformControl ColumnControl)
		{
			string NAME = ToIdentifier(ColumnControl.Name);
			var SUBREPORT = _componentFactory.CreateComponent< SubReport>(NAME);

			SetBorder(ColumnControl.BorderStyle, ColumnControl.BorderWidth, ColumnControl.SpecialEffect, ColumnControl.BorderColor, SUBREPORT);
			SUBREPORT.Height = ColumnControl.Height / 1440f;
			SUBREPORT.Width = ColumnControl.Width / 1440f;
			SUBREPORT.Location = new PointF(ColumnControl.Left / 1440f, ColumnControl.Top / 1440f);
			SUBREPORT.Size = new SizeF(ColumnControl.Width / 1440f, ColumnControl.Height / 1440f);
			// When a '.' appears after the first character, the text from the first '.' onward is
			// kept and all dots and spaces are removed. Example: "Report.Sales Detail" gives
			// "SalesDetail". A name with no dot, or one starting with it like ".Sales", also ends
			// as "SalesDetail" or "Sales".
			if (ColumnControl.SourceObjectName.IndexOf(".")>0)
			{
				SUBREPORT.ReportName = ColumnControl.SourceObjectName.Substring(
					ColumnControl.SourceObjectName.IndexOf("."),
					ColumnControl.SourceObjectName.Length - ColumnControl.SourceObjectName.IndexOf(".")).Replace(".","").Replace(" ","");
			}
			else
			{
				SUBREPORT.ReportName = ColumnControl.SourceObjectName.Replace(".", "").Replace(" ", "");
			}
			return SUBREPORT;
		}

		private Label ConvertLabel(ILabelControl ColumnControl)
		{
			// Label text comes from the Access caption; alignment, border and font use the same
			// helpers as text boxes.
			string NAME = ToIdentifier(ColumnControl.Name);
			var LABEL = _componentFactory.CreateComponent<Label>(NAME);
			LABEL.Alignment = GetAlignment(ColumnControl.TextAlign);
			SetBorder(ColumnControl.BorderStyle, ColumnControl.BorderWidth, ColumnControl.SpecialEffect, ColumnControl.BorderColor, LABEL);
			//'font
			LABEL.Font = SetFont(ColumnControl.FontName, ColumnControl.FontSize, ColumnControl.FontWeight, ColumnControl.FontItalic, ColumnControl.FontUnderline);
			//'show
			LABEL.Visible = ColumnControl.Visible;
			LABEL.Tag = ColumnControl.Tag;
			//'テキスト
			LABEL.Text = ColumnControl.Caption;
			//'位置
			LABEL.Location = new PointF(ColumnControl.Left / 1440f, ColumnControl.Top / 1440f);
			LABEL.Size = new SizeF(ColumnControl.Width / 1440f, ColumnControl.Height / 1440f);
			//'背景の塗りつぶし
			if (ColumnControl.BackStyle == 0)
			{
				LABEL.BackColor = Color.Transparent;
			}
			else
			{
				LABEL.BackColor = ColorTranslator.FromOle(ColumnControl.BackColor);
			}
			//'文字色
			LABEL.ForeColor = ColorTranslator.FromOle(ColumnControl.ForeColor);

			return LABEL;
		}

		/// <summary>
		/// Both endpoints come from the Access bounding box: Left 1440 and Width 2880 twips give X1
		/// = 1 and X2 = 3 inches. The raw Access border width becomes the line weight.
		/// </summary>
		private Line ConvertLine(ILineControl ColumnControl)
		{
			string NAME = ToIdentifier(ColumnControl.Name);
			var LINE = _componentFactory.CreateComponent<Line>(NAME);
			SetBorder(ColumnControl.BorderStyle, ColumnControl.BorderWidth, ColumnControl.SpecialEffect, ColumnControl.BorderColor, LINE);
			LINE.LineColor = ColorTranslator.FromOle(ColumnControl.BorderColor);
			LINE.LineStyle = GetLineStyle(ColumnControl.BorderStyle);
			LINE.LineWeight = ColumnControl.BorderWidth;
			LINE.Visible = ColumnControl.Visible;
			LINE.Tag = ColumnControl.Tag;
			LINE.X1 = ColumnControl.Left / 1440f;
			LINE.X2 = (ColumnControl.Width / 1440f) + LINE.X1;
			LINE.Y1 = ColumnControl.Top / 1440f;
			LINE.Y2 = (ColumnControl.Height / 1440f) + LINE.Y1;
			return LINE;
		}

		/// <summary>
		/// A page break keeps the position and size of the Access control.
		/// </summary>
		private PageBreak ConvertPageBreak(AccessPageBreakControl ColumnControl)
		{
			string NAME = ToIdentifier(ColumnControl.Name);
			var PageBreak = _componentFactory.CreateComponent<PageBreak>(NAME);
			SetBorder(ColumnControl.BorderStyle, ColumnControl.BorderWidth, ColumnControl.SpecialEffect, ColumnControl.BorderColor, PageBreak);

			PageBreak.Tag = ColumnControl.Tag;

			PageBreak.Visible = ColumnControl.Visible;

			PageBreak.Location = new PointF(ColumnControl.Left / 1440f, ColumnControl.Top / 1440f);
			PageBreak.Size = new SizeF(ColumnControl.Width / 1440f, ColumnControl.Height / 1440f);

			return PageBreak;
		}

		private Shape ConvertRectangle(AccessShapeControl ColumnControl)
		{
			// Unlike the other converters, the shape takes the Access control name unchanged
			// rather than through ToIdentifier.
			var RECTANGLE = _componentFactory.CreateComponent< Shape >(ColumnControl.Name);
			SetBorder(ColumnControl.BorderStyle, ColumnControl.BorderWidth, ColumnControl.SpecialEffect, ColumnControl.BorderColor, RECTANGLE);
			RECTANGLE.Location = new PointF(ColumnControl.Left / 1440f, ColumnControl.Top / 1440f);
			RECTANGLE.Size = new SizeF(ColumnControl.Width / 1440f, ColumnControl.Height / 1440f);
			if (ColumnControl.BackStyle == 0)
			{
				RECTANGLE.BackColor = Color.Transparent;
			}
			else
			{
				RECTANGLE.BackColor = ColorTranslator.FromOle(ColumnControl.BackColor);
			}
			RECTANGLE.Tag = ColumnControl.Tag;
			return RECTANGLE;
		}

		private Picture ConvertImage(IImageControl ColumnControl)
		{
			// The picture name is also passed unchanged; the image itself is read by GetImage.
			var IaccessControl = _componentFactory.CreateComponent<Picture>(ColumnControl.Name);
			IaccessControl.PictureAlignment = GetPictureAlignment(ColumnControl.PictureAlignment);
			SetBorder(ColumnControl.BorderStyle, ColumnControl.BorderWidth, ColumnControl.SpecialEffect, ColumnControl.BorderColor, IaccessControl);
			IaccessControl.Visible = ColumnControl.Visible;
			IaccessControl.Tag = ColumnControl.Tag;
			IaccessControl.Location = new PointF(ColumnControl.Left / 1440f, ColumnControl.Top / 1440f);
			IaccessControl.Size = new SizeF(ColumnControl.Width / 1440f, ColumnControl.Height / 1440f);
			IaccessControl.Image = GetImage(ColumnControl);
			return IaccessControl;
		}

		#endregion Convert Method

		#region Translate Method

		/// <summary>
		/// Access values 1, 2 and 3 map to a page break before, after, or both; any other value
		/// means none.
		/// </summary>
		private NewPage GetNewPage(byte section)
		{
			switch (section)
			{
				case 1: return NewPage.Before;
				case 2: return NewPage.After;
				case 3: return NewPage.BeforeAfter;
				default: return NewPage.None;
			}
		}

		/// <summary>
		/// 1 maps to a running sum over the group, 2 over all records, and anything else to no
		/// running sum.
		/// </summary>
		private SummaryRunning GetRunningSum(byte section)
		{
			switch (section)
			{
				case 1: return SummaryRunning.Group;
				case 2: return SummaryRunning.All;
				default: return SummaryRunning.None;
			}
		}

		private SummaryFunc GetDocFumc(string section)
		{
			// Captures the function name after a leading "=" and before "(" and lower-cases it.
			// Example: "= Sum ([Amount])" yields "sum". A source without such a call, such as a
			// plain field name, yields an empty group and falls through to Sum.
			Regex r = new Regex("\\s*=\\s*(\\w+)\\s*\\(");
			var match = r.Match(section).Groups[1].Value.ToLowerInvariant();
			switch (match)
			{
				case "sum":
					return SummaryFunc.Sum;
				case "avg":
					return SummaryFunc.Avg;
				case "count":
					return SummaryFunc.Count;
				case "min":
					return SummaryFunc.Min;
				case "max":
					return SummaryFunc.Max;
				case "stdev":
					return SummaryFunc.StdDev;
				case "stdevp":
					return SummaryFunc.StdDevP;
				case "dsum":
					return SummaryFunc.DSum;
				case "davg":
					return SummaryFunc.DAvg;
				case "dcount":
					return SummaryFunc.DCount;
				case "dvar":
					return SummaryFunc.DVar;
				case "dvarp":
					return SummaryFunc.DVarP;
				// The domain forms dstdev and dstdevp return the same StdDev and StdDevP values as
				// stdev and stdevp.
				case "dstdev":
					return SummaryFunc.StdDev;
				case "dstdevp":
					return SummaryFunc.StdDevP;
				default:
					return SummaryFunc.Sum;
			}
		}

		/// <summary>
		/// 1, 2 and 3 map to left, centre and right; 0 and every other value fall back to left.
		/// </summary>
		private TextAlignment GetAlignment(byte dt)
		{
			switch (dt)
			{
				case 1:
					return TextAlignment.Left;
				case 2:
					return TextAlignment.Center;
				case 3:
					return TextAlignment.Right;
				default: return TextAlignment.Left;
			}
		}

		/// <summary>
		/// Applies one colour and one line style to all four sides. A special effect of 4 turns on
		/// the shadow and forces the width to 1, so it always gets a thin style. When the resulting
		/// style is None, the control's existing side styles are left as they are.
		/// </summary>
		private void SetBorder(byte borderStyle, byte borderWith, byte specialEffect, int borderColor, ARControl ctrl)
		{
			//'BorderColor
			ctrl.Border.BottomColor = ColorTranslator.FromOle(borderColor);
			ctrl.Border.TopColor = ColorTranslator.FromOle(borderColor);
			ctrl.Border.LeftColor = ColorTranslator.FromOle(borderColor);
			ctrl.Border.RightColor = ColorTranslator.FromOle(borderColor);
			//'Shadow
			if (specialEffect == 4)
			{
				borderWith = 1;
				ctrl.Border.Shadow = true;
			}
			//'LineStyle
			BorderLineStyle style = GetBorderStyle(borderStyle, borderWith);
			if (style != BorderLineStyle.None)
			{
				ctrl.Border.BottomStyle = style;
				ctrl.Border.TopStyle = style;
				ctrl.Border.LeftStyle = style;
				ctrl.Border.RightStyle = style;
			}
		}

		/// <summary>
		/// A width above 1 selects the thick variant, and for solid borders a width above 2 selects
		/// extra-thick. Example: style 1 with width 3 gives ExtraThickSolid, width 2 gives
		/// ThickSolid. Thin styles 4 and 5 give DashDotDot, and unknown styles give None.
		/// </summary>
		private BorderLineStyle GetBorderStyle(byte borderStyle, byte borderWith)
		{
			switch (borderStyle)
			{
				case 0:
					return BorderLineStyle.None;
				case 1:
					if (borderWith > 2)
						return BorderLineStyle.ExtraThickSolid;
					return borderWith > 1 ? BorderLineStyle.ThickSolid : BorderLineStyle.Solid;
				case 2:
				case 3:
					return borderWith > 1 ? BorderLineStyle.ThickDash : BorderLineStyle.Dash;
				case 4:
				case 5:
					return borderWith > 1 ? BorderLineStyle.ThickDot : BorderLineStyle.DashDotDot;
				case 6:
					return borderWith > 1 ? BorderLineStyle.ThickDashDot : BorderLineStyle.DashDot;
				case 7:
					return borderWith > 1 ? BorderLineStyle.ThickDashDotDot : BorderLineStyle.DashDotDot;
			}
			return BorderLineStyle.None;
		}

		/// <summary>
		/// Same style numbering as GetBorderStyle, without width; unknown values fall back to Solid
		/// rather than None.
		/// </summary>
		private LineStyle GetLineStyle(byte borderStyle)
		{
			switch (borderStyle)
			{
				case 0:
					return LineStyle.Transparent;
				case 1:
					return LineStyle.Solid;
				case 2:
				case 3:
					return LineStyle.Dash;
				case 4:
				case 5:
					return LineStyle.Dot;
				case 6:
					return LineStyle.DashDot;
				case 7:
					return LineStyle.DashDotDot;
			}
			return LineStyle.Solid;
		}

		/// <summary>
		/// 0, 1, 3 and 4 map to the four corners; 2 and every other value centre the picture.
		/// </summary>
		private PictureAlignment GetPictureAlignment(byte pictureAlignment)
		{
			switch (pictureAlignment)
			{
				case 0:
					return PictureAlignment.TopLeft;
				case 1:
					return PictureAlignment.TopRight;
				case 3:
					return PictureAlignment.BottomLeft;
				case 4:
					return PictureAlignment.BottomRight;
				default:
					return PictureAlignment.Center;
			}
		}

		private Document.Drawing.Image GetImage(IImageControl ColumnControl)
		{
			// A picture type of 1 means Picture holds a file path, and the image is loaded from
			// that file.
			if (ColumnControl.PictureType == 1)
			{
				return Document.Drawing.Image.FromFile((string)ColumnControl.Picture);
			}

			// Embedded images are copied out through Access: the parent's selection is cleared,
			// only this control is selected, and an application command runs through reflection. A
			// bitmap is then expected on the clipboard.
			AccessReflection.ClearSelection(ColumnControl.Parent);
			ColumnControl.InSelection = true;
			AccessReflection.CallMethod(ColumnControl.Application, "RunCommand", new object[] { 190 });

			System.Windows.Forms.IDataObject IiClipboard = System.Windows.Forms.Clipboard.GetDataObject();

			if (IiClipboard != null && IiClipboard.GetDataPresent(System.Windows.Forms.DataFormats.Bitmap))
			{
				return (Document.Drawing.Image)IiClipboard.GetData(System.Windows.Forms.DataFormats.Bitmap);
			}
			// With no bitmap on the clipboard the control keeps no image, and only a trace line
			// records it.
			Trace.WriteLine(Strings.EmbeddedImageNotConvertedMessage);

			return null;
		}

		private Document.Drawing.Font SetFont(string fontName, short fontSize, short fontWeight, bool fontItalic, bool fontUnderline)
		{
			// A weight below 700 (bold) gives a regular font and any heavier weight gives bold;
			// size is in points.
			if (fontWeight < 700)
			{
				if (fontItalic)
				{
					if (fontUnderline)
						return new Document.Drawing.Font(fontName, fontSize, FontStyle.Regular | FontStyle.Italic | FontStyle.Underline, Document.Drawing.GraphicsUnit.Point);
					return new Document.Drawing.Font(fontName, fontSize, FontStyle.Regular | FontStyle.Italic, Document.Drawing.GraphicsUnit.Point);
				}
				if (fontUnderline)
					return new Document.Drawing.Font(fontName, fontSize, FontStyle.Regular | FontStyle.Underline, Document.Drawing.GraphicsUnit.Point);
				return new Document.Drawing.Font(fontName, fontSize, FontStyle.Regular, Document.Drawing.GraphicsUnit.Point);
			}
			// Weights of 700 and above reach here; for example, 700 with italic and no underline
			// gives Bold | Italic.
			if (fontItalic)
			{
				if (fontUnderline)
					return new Document.Drawing.Font(fontName, fontSize, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline, Document.Drawing.GraphicsUnit.Point);
				return new Document.Drawing.Font(fontName, fontSize, FontStyle.Bold | FontStyle.Italic, Document.Drawing.GraphicsUnit.Point);
			}
			if (fontUnderline)
				return new Document.Drawing.Font(fontName, fontSize, FontStyle.Bold | FontStyle.Underline, Document.Drawing.GraphicsUnit.Point);
			return new Document.Drawing.Font(fontName, fontSize, FontStyle.Bold, Document.Drawing.GraphicsUnit.Point);
		}

		/// <summary>
		/// Probes for a section by opening it: an AccessWrapperException means absent, other
		/// exceptions reach the caller, and the opened section is always disposed. Each call opens
		/// the section again, so callers reopen it when they need its data.
		/// </summary>
		private bool HasSection(Section3 index)
		{
			ISection sect = null;
			try
			{
				sect = _reportEngine.OpenSection(index);
				return true;
			}
			catch (AccessWrapperException)
			{
				return false;
			}
			finally
			{
				sect?.Dispose();
			}
		}

		/// <summary>
		/// Same open-and-dispose probe as HasSection, used by ConvertGroupHF to decide whether a
		/// group level exists.
		/// </summary>
		private bool HasGroupLevel(int level)
		{
			IGroupLevel group = null;
			try
			{
				group = _reportEngine.OpenGroupLevel(level);
				return true;
			}
			catch (AccessWrapperException)
			{
				return false;
			}
			finally
			{
				group?.Dispose();
			}
		}

		#endregion Translate Method
	}
}
