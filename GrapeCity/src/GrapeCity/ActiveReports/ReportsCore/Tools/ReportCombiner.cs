/*
 * Combines an ordered list of page reports, each paired with LocationOptions, into a single
 * report. BuildReport picks one of two paths by Mode and by whether any input is marked as a
 * dashboard. The classic path builds a host report whose body stacks one Subreport per input, with
 * optional zero-size page-break containers, and links the child parameters to host parameters. The
 * multi-section path merges each input's data sources, data sets, parameters, images, layers and
 * code classes into one report, renames anything that clashes, rewrites expressions and name
 * properties that point at renamed things, and appends each input's sections. The _count and
 * _lastBottom fields carry numbering and vertical position between these helpers, so reports, Mode
 * and margins should be set before BuildReport is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{

	/// <summary>
	/// Provides capabilities for combining multiple reports.
	/// </summary>
	public class ReportCombiner
	{

		#region Fields

		/// <summary>
		/// Incremented by CreatePageBreak and AddSubReport to number generated items, and read as
		/// the starting suffix by both name generators. Only BuildClassicReport resets it to zero;
		/// the multi-section path reads it without changing it.
		/// </summary>
		private int _count;

		/// <summary>
		/// Running vertical offset in the host body during the classic build: the top at which the
		/// next page break or subreport is placed.
		/// </summary>
		private Length _lastBottom;

		/// <summary>
		/// Inputs in output order, each with the options it was added with.
		/// </summary>
		private readonly List<Tuple<PageReport, LocationOptions>> _reports;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportCombiner"/> class.
		/// </summary>
		public ReportCombiner()
		{
			_reports = new List<Tuple<PageReport, LocationOptions>>();
			_lastBottom = Length.Zero;
			// Extra vertical space placed between consecutive subreports in the classic build, 1in
			// unless changed.
			DefaultStep = UnitStep;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the mode of combination.
		/// </summary>
		public CombineMode Mode { get; set; } = CombineMode.ReportSections;

		/// <summary>
		/// Gets or sets the step place.
		/// </summary>
		public Length DefaultStep { get; set; }

		#endregion

		#region Private properties

		/// <summary>
		/// Used as host report width, host body height and the height of every generated subreport.
		/// </summary>
		private readonly Length UnitStep = "1in";

		/// <summary>
		/// The four margins are used only by BuildClassicReport. While all four sum to zero,
		/// ConfigureParentPage may replace them with the first child's margins.
		/// </summary>
		private Length _topMargin = "0in";

		private Length _bottomMargin = "0in";

		private Length _rightMargin = "0in";

		private Length _leftMargin = "0in";

		#endregion

		#region Methods

		/// <summary>
		/// Sets the page margins of the combined report.
		/// </summary>
		public void SetMargin(Length top, Length right, Length bottom, Length left)
		{
			// Stored values take effect at the next classic build; the multi-section build ignores
			// them.
			_topMargin = top;
			_bottomMargin = bottom;
			_rightMargin = right;
			_leftMargin = left;
		}

		/// <summary>
		/// Sets the page margins of the combined report.
		/// </summary>
		public void SetMargin(Length topAndBottom, Length rightAndLeft)
		{
			_topMargin = topAndBottom;
			_bottomMargin = topAndBottom;
			_rightMargin = rightAndLeft;
			_leftMargin = rightAndLeft;
		}

		/// <summary>
		/// Sets the page margins of the combined report.
		/// </summary>
		public void SetMargin(Length all)
		{
			_topMargin = all;
			_bottomMargin = all;
			_rightMargin = all;
			_leftMargin = all;
		}

		/// <summary>
		/// Removes all reports from the list of reports.
		/// </summary>
		public void Clear()
		{
			_reports.Clear();
		}

		/// <summary>
		/// Inserts a report at the specified index.
		/// </summary>
		/// <param name="index">Index of the report.</param>
		/// <param name="report">A report to insert.</param>
		/// <param name="options">Report add options.</param>
		public void Insert(int index, PageReport report, LocationOptions options = new LocationOptions())
		{
			// List.Insert throws ArgumentOutOfRangeException when index is outside 0..Count.
			_reports.Insert(index, new Tuple<PageReport, LocationOptions>(report, options));
		}

		/// <summary>
		/// Adds a report to the end of the list of reports.
		/// </summary>
		/// <param name="report">A report to add.</param>
		/// <param name="options">Report add options.</param>
		public void AddReport(PageReport report, LocationOptions options = new LocationOptions())
		{
			_reports.Add(new Tuple<PageReport, LocationOptions>(report, options));
		}

		/// <summary>
		/// Adds a collection of reports to the end of the list of reports.
		/// </summary>
		/// <param name="reports">Collection of reports to add.</param>
		/// <param name="options">Report add options.</param>
		public void AddRange(IEnumerable<PageReport> reports, LocationOptions options = new LocationOptions())
		{
			// Every report in the sequence gets the same options value.
			_reports.AddRange(reports.Select(report => new Tuple<PageReport, LocationOptions>(report, options)));
		}

		/// <summary>
		/// Removes the report in the specified position of the list of reports.
		/// </summary>
		/// <param name="index">Index of the report to remove.</param>
		public void RemoveAt(int index)
		{
			_reports.RemoveAt(index);
		}

		/// <summary>
		/// Removes all reports from the list of reports that matches the specified report.
		/// </summary>
		/// <param name="report">The report to find while removing.</param>
		/// <returns>The number of reports removed from the list of reports.</returns>
		public int RemoveAll(PageReport report)
		{
			// Matches by reference, so a distinct report object with identical content is kept.
			return _reports.RemoveAll(item => ReferenceEquals(item.Item1, report));
		}

		/// <summary>
		/// Creates a report by combining the list of reports.
		/// </summary>
		/// <returns>The combined report.</returns>
		public PageReport BuildReport()
		{
			// In SubReports mode, the presence of any dashboard switches to the multi-section
			// build, which then throws unless every input is a dashboard. A Mode value outside the
			// two cases throws.
			switch (Mode)
			{
				case CombineMode.SubReports:
					return HasDashBoards ? BuildMultiSectionReport() : BuildClassicReport();
				case CombineMode.ReportSections:
					return BuildMultiSectionReport();
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Builds one host report whose body holds a page-break container where needed and one
		/// Subreport per input, top to bottom in list order. Each child is registered in an
		/// in-memory resource locator under the name the Subreport refers to.
		/// </summary>
		private PageReport BuildClassicReport()
		{
			// Resetting here restarts numbering at Pagebreak1/Subreport1 and placement at the top
			// on every call.
			_count = 0;
			_lastBottom = Length.Zero;

			var loader = new InMemoryResourceLocator();
			var doc = new PageReport { ResourceLocator = loader };
			doc.Report.Width = UnitStep;
			doc.Report.Body.Height = UnitStep;
			doc.Report.TopMargin = _topMargin;
			doc.Report.BottomMargin = _bottomMargin;
			doc.Report.RightMargin = _rightMargin;
			doc.Report.LeftMargin = _leftMargin;

			var uniqueNames = new HashSet<string>();

			for (var i = 0; i < _reports.Count; i++)
			{
				// Trace with DefaultStep 1in and zero Gap: first report top 0, subreport ends at
				// 1in; second top = 1in + 0 + 1in = 2in, ends at 3in.
				var gap = i == 0 ? Length.Zero : DefaultStep;
				_lastBottom = _lastBottom + _reports[i].Item2.Gap + gap;

				// A break is inserted when the options ask for it, or when this report and the
				// previous one are both fixed-page reports. The container sits at the same top as
				// the subreport that follows it.
				if (_reports[i].Item2.PageBreakBefore || (i > 0 && _reports[i].Item1.Report.IsFixedPageReport && _reports[i - 1].Item1.Report.IsFixedPageReport))
				{
					doc.Report.Body.ReportItems.Add(CreatePageBreak(_lastBottom));
				}

				var childReport = _reports[i].Item1;
				var childReportName = GenerateNameForSubReport(childReport, uniqueNames);
				loader.AddReport(childReportName, childReport);

				// Only true while nothing has been numbered yet; a page break created before the
				// first subreport has already incremented _count.
				if (_count == 0)
				{
					ConfigureParentPage(doc.Report, childReport.Report);
				}

				AddSubReport(doc.Report, childReport.Report, childReportName);
			}

			return doc;
		}

		/// <summary>
		/// Page size and orientation are always taken from the child. Margins are copied only when
		/// the two reports differ and the host's four margins sum to zero, so margins set through
		/// SetMargin win.
		/// </summary>
		private void ConfigureParentPage(Report parentReport, Report childReport)
		{
			parentReport.PageHeight = childReport.PageHeight;
			parentReport.PageWidth = childReport.PageWidth;
			parentReport.PaperOrientation = childReport.PaperOrientation;
			if (EqualMargins(parentReport, childReport))
			{
				return;
			}

			if (EmptyMargins(parentReport))
			{
				parentReport.TopMargin = childReport.TopMargin;
				parentReport.BottomMargin = childReport.BottomMargin;
				parentReport.LeftMargin = childReport.LeftMargin;
				parentReport.RightMargin = childReport.RightMargin;
			}
		}

		/// <summary>
		/// A zero-size container whose PageBreakAtEnd forces a new page at that vertical position.
		/// </summary>
		private Container CreatePageBreak(Length top)
		{
			Container container = new Container
			{
				Top = top,
				Width = Length.Zero,
				Height = Length.Zero,
				PageBreakAtEnd = true,
				Name = $"Pagebreak{++_count}"
			};

			return container;
		}

		private void AddSubReport(Report parentReport, Report childReport, string reportName)
		{
			// Full printable width of the host, e.g. an 8.5in page with 1in side margins gives
			// 6.5in.
			var width = parentReport.PageWidth - parentReport.LeftMargin - parentReport.RightMargin;
			var subreport = new Subreport { Name = $"Subreport{++_count}", ReportName = reportName, Top = _lastBottom, Width = width, Height = UnitStep };
			// Advances by the fixed 1in height, so the next item starts just below this one.
			_lastBottom = subreport.Top + subreport.Height;
			LinkParameters(parentReport, childReport, subreport);
			parentReport.Body.ReportItems.Add(subreport);
		}

		/// <summary>
		/// True only when all four margins are equal.
		/// </summary>
		private bool EqualMargins(Report first, Report second)
		{
			if (first.TopMargin == second.TopMargin)
			{
				if (first.BottomMargin == second.BottomMargin)
				{
					if (first.LeftMargin == second.LeftMargin)
					{
						if (first.RightMargin == second.RightMargin)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		private bool EmptyMargins(Report report)
		{
			var sum = report.TopMargin + report.BottomMargin + report.LeftMargin + report.RightMargin;
			return sum.IsZero;
		}

		/// <summary>
		/// Adds a host parameter for every child parameter and passes its value down through the
		/// subreport.
		/// </summary>
		private void LinkParameters(Report parentReport, Report childReport, Subreport subreport)
		{
			foreach (var param in childReport.ReportParameters)
			{
				// Per-parameter suffix counter captured by the rename lambda: if Year is taken,
				// the names tried are Year1, Year2 and so on.
				var count = 1;
				var parameter = new ReportParameter
				{
					Name = GenerateName(param.Name, name => parentReport.ReportParameters.Any(existing => existing.Name == name), () => param.Name + count++),
					Prompt = param.Prompt,
					Nullable = param.Nullable,
					Multiline = param.Multiline,
					DataType = param.DataType,
					Hidden = param.Hidden,
					DateOnly = param.DateOnly,
					AllowBlank = param.AllowBlank,
					MultiValue = param.MultiValue,
					ValidValues = param.ValidValues,
					DefaultValue = param.DefaultValue,
					SelectAllValue = param.SelectAllValue,
				};
				// The host report has no data sets in this path, so valid values or defaults drawn
				// from a data set are replaced with empty ones.
				if (!string.IsNullOrEmpty(parameter.ValidValues.DataSetReference.DataSetName))
				{
					parameter.ValidValues = new ValidValues();
				}

				if (!string.IsNullOrEmpty(parameter.DefaultValue.DataSetReference.DataSetName))
				{
					parameter.DefaultValue = new DefaultValue();
				}

				parentReport.ReportParameters.Add(parameter);
				// The name is the child's own parameter name; the value reads the host parameter,
				// which may have been renamed.
				subreport.Parameters.Add(new Parameter { Name = param.Name, Value = $"=Parameters!{parameter.Name}.Value" });
			}
		}

		/// <summary>
		/// Keeps calling generate while condition says the current name is taken; the condition may
		/// have side effects, as in the callers that add to a set.
		/// </summary>
		private string GenerateName(string name, Predicate<string> condition, Func<string> generate)
		{
			while (condition(name))
			{
				name = generate();
			}

			return name;
		}

		/// <summary>
		/// Base is the sanitized report name or Report. The suffix starts at _count, so with _count
		/// 0 two unnamed reports give Report and Report0.
		/// </summary>
		private string GenerateNameForReportSection(PageReport childReport, HashSet<string> uniqueNames)
		{
			var sectionNameSuffix = _count;

			var childReportNameBase = string.IsNullOrEmpty(childReport.ReportName) ? "Report" : CreateValidClrIdentifier(childReport.ReportName);

			// HashSet.Add both tests and records, so the accepted name is reserved by the same
			// check. Here the set is the shared report-item name set, so a section name also
			// blocks report items with that name.
			return GenerateName(childReportNameBase, name => !uniqueNames.Add(name), () => childReportNameBase + sectionNameSuffix++);
		}

		/// <summary>
		/// Reports loaded from a file are named by the file's full path, which is returned
		/// unchanged and not recorded in uniqueNames. Other reports follow the same scheme as
		/// section names.
		/// </summary>
		private string GenerateNameForSubReport(PageReport childReport, HashSet<string> uniqueNames)
		{
			if (childReport.ReportFile != null)
			{
				return childReport.ReportFile.FullName;
			}

			var reportNameSuffix = _count;

			var childReportNameBase = string.IsNullOrEmpty(childReport.ReportName) ? "Report" : CreateValidClrIdentifier(childReport.ReportName);

			return GenerateName(childReportNameBase, name => !uniqueNames.Add(name), () => childReportNameBase + reportNameSuffix++);
		}

		/// <summary>
		/// Keeps letters and digits and turns any other character into an underscore. Only the
		/// character at index 0 is dropped when it is a digit or underscore, so 3D Report becomes
		/// D_Report and 12ab becomes 2ab.
		/// </summary>
		private static string CreateValidClrIdentifier(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}

			var sb = new StringBuilder();
			for (var index = 0; index < name.Length; ++index)
			{
				var c = name[index];
				if (index != 0)
				{
					var replacementChar = char.IsLetterOrDigit(c) ? c : '_';
					sb.Append(replacementChar);
				}
				else if (char.IsDigit(c) || c == '_')
				{
					// this character can not be at the begining of resource name
					continue;
				}
				else
				{
					var replacementChar = char.IsLetterOrDigit(c) ? c : '_';
					sb.Append(replacementChar);
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// A report counts as a dashboard when any custom property, whatever its name, has the
		/// value Dashboard.
		/// </summary>
		private bool HasDashBoards => _reports.Any(item => item.Item1.Report.CustomProperties.Any(property => property.Value == "Dashboard"));

		/// <summary>
		/// True for an empty list, since All over no items is true.
		/// </summary>
		private bool AllDashBoards => _reports.All(item => item.Item1.Report.CustomProperties.Any(property => property.Value == "Dashboard"));

		/// <summary>
		/// Copies each input, makes its names unique across the combined report, rewrites
		/// references to renamed names, and appends its sections to one report. Report-wide
		/// settings such as themes and style sheets come from the first input.
		/// </summary>
		private PageReport BuildMultiSectionReport()
		{
			var finalReport = new Report();

			// With no inputs the result is an empty report with no resource locator assigned.
			if (_reports.Count == 0)
			{
				return new PageReport(finalReport);
			}

			if (_reports.Any(item => !string.IsNullOrEmpty(item.Item1.Report.MasterReport)))
			{
				throw new NotSupportedException(Resources.ExceptionNotSupportedReportsWithMaster);
			}

			// Dashboards cannot be mixed with other reports; an all-dashboard result is tagged
			// with ViewerType.
			if (HasDashBoards && !AllDashBoards)
			{
				throw new NotSupportedException(Resources.ExceptionNotSupportedDashboardsCombination);
			}

			if (AllDashBoards)
			{
				finalReport.CustomProperties.Add(new CustomPropertyDefinition("ViewerType", "Dashboard"));
			}

			foreach (var t in _reports[0].Item1.Report.Themes)
			{
				finalReport.Themes.Add(t);
			}
			// Code is taken from the first input that has any.
			finalReport.Code = _reports.Select(item => item.Item1.Report.Code).FirstOrDefault(code => !string.IsNullOrEmpty(code));
			foreach (var embeddedStyleSheet in _reports[0].Item1.Report.EmbeddedStyleSheets)
			{
				finalReport.EmbeddedStyleSheets.Add(new EmbeddedStyleSheet
				{
					Name = embeddedStyleSheet.Name,
					Data = embeddedStyleSheet.Data
				});
			}

			finalReport.StyleSheetSource = _reports[0].Item1.Report.StyleSheetSource;
			finalReport.StyleSheetValue = _reports[0].Item1.Report.StyleSheetValue;

			// Import all reports
			// Patch report items
			// Merge
			var reportItemsNames = new HashSet<string>();
			// Both sets span all inputs, so item and grouping names are unique across the whole
			// result; reportItemsNames also holds the generated section names.
			var groupingNames = new HashSet<string>();
			var finalResourceLocator = new InMemoryResourceLocator();
			foreach (var report in _reports.Select(item => item.Item1))
			{
				// Later steps rename and rewrite childReport, while the locator registers the
				// input report object itself under the generated section name.
				var childReport = report.Report.Copy(report.ResourceLocator);
				var childReportName = GenerateNameForReportSection(report, reportItemsNames);
				finalResourceLocator.AddReport(childReportName, report);
				childReport.Upgrade();

				var instances = MergeClasses(finalReport, childReport);
				var parameters = MergeParameters(finalReport, childReport);
				// A data source equal to one already merged is skipped and gets no rename entry,
				// so references to it still resolve by its unchanged name. Sources whose reference
				// contains Parameters never count as equal.
				var dataSourceReferencesMap = AddToCollection(finalReport.DataSources, childReport.DataSources, source => source.Name, (source, name) => source.Name = name,
					Comparer<DataSource>.Create((x, y) =>
						x.Name == y.Name &&
						!x.DataSourceReference.Contains("Parameters") &&
						x.DataSourceReference == y.DataSourceReference &&
						x.Transaction == y.Transaction &&
						x.ConnectionProperties.ConnectString == y.ConnectionProperties.ConnectString &&
						x.ConnectionProperties.Prompt == y.ConnectionProperties.Prompt &&
						x.ConnectionProperties.DataProvider == y.ConnectionProperties.DataProvider &&
						x.ConnectionProperties.IntegratedSecurity == y.ConnectionProperties.IntegratedSecurity
							? 0
							: -1));
				// Data sets have no comparer, so each is always added, renamed on clash, e.g.
				// Sales becomes Sales_2.
				var dataSetReferencesMap = AddToCollection(finalReport.DataSets,
					childReport.DataSets,
					dataSet => dataSet.Name,
					(dataSet, name) => dataSet.Name = name);
				var datasets = DataSetsReplacer(dataSetReferencesMap);
				var images = AddToCollection(finalReport.EmbeddedImages, childReport.EmbeddedImages, image => image.Name, (image, name) => image.Name = name,
					Comparer<EmbeddedImage>.Create((x, y) =>
						x.Name == y.Name &&
						x.MIMEType == y.MIMEType &&
						x.ImageData == y.ImageData
							? 0
							: -1));
				var layers = AddToCollection(finalReport.Layers, childReport.Layers, layer => layer.Name, (layer, name) => layer.Name = name,
					Comparer<Layer>.Create((x, y) =>
						x.Name == y.Name &&
						x.TargetDevice == y.TargetDevice
							? 0
							: -1));

				// Points each data set at its renamed data source and rewrites parameter
				// references inside query text and connection strings.
				foreach (var dataSet in childReport.DataSets)
				{
					if (dataSourceReferencesMap.TryGetValue(
						dataSet.Query.DataSourceName,
						out var value))
					{
						dataSet.Query.DataSourceName = value;
					}

					dataSet.Query.CommandText = dataSet.Query.CommandText.Replace(parameters);
				}

				foreach (var dataSource in childReport.DataSources)
				{
					dataSource.ConnectionProperties.ConnectString = dataSource.ConnectionProperties.ConnectString.Replace(parameters);
				}

				// Within one input, every grouping with the same original name maps to the same
				// new name through groupingRenameMap; the first occurrence picks a name unused by
				// earlier inputs. Null or unnamed groupings are skipped.
				void RemapGrouping(Grouping grouping, Dictionary<string, string> groupingRenameMap)
				{
					if (grouping == null)
					{
						return;
					}

					if (string.IsNullOrEmpty(grouping.Name))
					{
						return;
					}

					var originalName = grouping.Name;
					var newName = originalName;

					if (groupingRenameMap.TryGetValue(originalName, out var previouslySetTo))
					{
						newName = previouslySetTo;
					}
					else
					{
						newName = MakeUniq(originalName, name => !groupingNames.Contains(name));
						groupingRenameMap.Add(originalName, newName);
					}

					if (newName != originalName)
					{
						grouping.Name = newName;
					}

					groupingNames.Add(newName);
				}

				// Holds only items whose name changed; the grouping map is per input.
				var reportItemsMap = new Dictionary<string, string>();
				var groupingNamesMap = new Dictionary<string, string>();
				foreach (var reportItem in childReport.GetAllReportItems())
				{
					var reportItemName = reportItem.Name;
					// E.g. Textbox1 already used by an earlier input becomes Textbox1_2.
					var uniqueReportItemName = MakeUniq(reportItemName, name => !reportItemsNames.Contains(name));

					if (uniqueReportItemName != reportItemName)
					{
						reportItemsMap.Add(reportItemName, uniqueReportItemName);
						reportItem.Name = uniqueReportItemName;
					}

					reportItemsNames.Add(uniqueReportItemName);

					foreach (var grouping in GetAllGroupings(reportItem))
					{
						RemapGrouping(grouping, groupingNamesMap);
					}

					if (layers.TryGetValue(reportItem.LayerName, out var layer1))
					{
						reportItem.LayerName = layer1;
					}

					// Localized values keyed by item name are copied under the new prefix, e.g.
					// Textbox1.Value becomes Textbox1_2.Value.
					foreach (var resource in childReport.LocalizationResources)
					{
						var itemLocale = resource.Key;
						foreach (var item in resource.Value.GetResourcesByItemName(reportItemName))
						{
							var newKey = uniqueReportItemName + item.Key.Substring(item.Key.IndexOf('.'));
							finalReport.LocalizationResources[itemLocale].AddResourceValue(newKey, item.Value);
						}
					}
				}

				// Built only after every item and grouping in this input has been renamed, so the
				// maps are complete.
				var reportItems = ReportItemsReplacer(reportItemsMap);
				var groupings = GroupingsReplacer(groupingNamesMap);

				// Expression replacement

				childReport = ReplaceExpressions(childReport, report.ResourceLocator, context =>
				{
					// Each replacer changes only names present in its own map, so unrelated
					// expressions pass through unchanged.
					var expression = context.Expression
						.Replace(parameters)
						.Replace(datasets)
						.Replace(reportItems)
						.Replace(groupings)
						.Replace(instances);
					// Outside data regions, an aggregate without a scope argument is given this
					// input's first data set as scope, e.g. =Sum(Fields!A.Value) becomes
					// =Sum(Fields!A.Value, "Sales_2").
					if (context.IsInDataRegion == false && childReport.DataSets.Count > 0)
					{
						// add dataset default argument
						var dataSetName = dataSetReferencesMap.TryGetValue(childReport.DataSets[0].Name, out var s) ? s : childReport.DataSets[0].Name;
						expression = expression.Replace(AddDefaultDataSets(dataSetName));
					}

					return expression;
				});

				// The rewritten datasets and parameters take the place of the ones added above.
				foreach (var dataSet in childReport.DataSets)
				{
					// The reloaded data sets already carry the final names, since AddToCollection
					// renamed the same objects before serialization, so First finds each one by
					// name.
					finalReport.DataSets.Remove(finalReport.DataSets.First(existing => existing.Name == dataSet.Name));
					finalReport.DataSets.Add(dataSet);
				}

				foreach (var parameter in childReport.ReportParameters)
				{
					// Same replacement for parameters, which MergeParameters renamed before
					// serialization.
					finalReport.ReportParameters.Remove(finalReport.ReportParameters.First(existing => existing.Name == parameter.Name));
					finalReport.ReportParameters.Add(parameter);
				}

				// Fixes references stored as plain properties rather than expressions: overflow
				// targets, data set names, embedded image names, and names inside custom item XML.
				foreach (var reportItem in childReport.GetAllReportItems())
				{
					if (reportItem is OverflowPlaceHolder phr)
					{
						if (phr.OverflowName != null)
						{
							if (reportItemsMap.TryGetValue(phr.OverflowName, out var reportItemName))
							{
								phr.OverflowName = reportItemName;
							}
						}
					}
					else if (reportItem is CustomReportItem cri)
					{
						if (cri.CustomData != null)
						{
							if (!string.IsNullOrEmpty(cri.CustomData.DataSetName))
							{
								if (dataSetReferencesMap.TryGetValue(cri.CustomData.DataSetName, out var value))
								{
									cri.CustomData.DataSetName = value;
								}
							}
							else if (childReport.DataSets.Count > 0)
							{
								// A custom item gets the default data set only when no ancestor is
								// a data region or a custom item with data.
								if (!cri.Parent.Flatten(t => t.Parent).Any(t => ((t is DataRegion) || (t is CustomReportItem item && item.CustomData != null)) == true))
								{
									cri.CustomData.DataSetName = childReport.DataSets[0].Name;
								}
							}
						}

						// Applies every item rename to the custom item's XML, one pass per pair.
						reportItemsMap.ToList().ForEach(pair => UpdateInnerXml(cri, pair.Key, pair.Value));
					}
					else if (reportItem is DataRegion dr)
					{
						if (dr.OverflowName != null)
						{
							if (reportItemsMap.TryGetValue(dr.OverflowName, out var reportItemName))
							{
								dr.OverflowName = reportItemName;
							}
						}

						if (!string.IsNullOrEmpty(dr.DataSetName))
						{
							if (!dataSetReferencesMap.TryGetValue(dr.DataSetName, out var value))
							{
								continue;
							}

							dr.DataSetName = value;
						}
						else if (childReport.DataSets.Count > 0)
						{
							if (dr.Parent.Flatten(t => t.Parent).Any(t =>
									((t is DataRegion) || (t is CustomReportItem item && item.CustomData != null)) ==
									true))
							{
								continue;
							}

							dr.DataSetName = childReport.DataSets[0].Name;
						}
						// Data regions are never images, so the image check is skipped.
						continue;
					}

					if (reportItem is Image image)
					{
						if (image.Source == ImageSource.Embedded)
						{
							if (image.Value != null)
							{
								if (images.TryGetValue(image.Value, out var imageName))
								{
									image.Value = imageName;
								}
							}
						}
					}
				}

				foreach (var section in childReport.ReportSections)
				{
					// Prefixing with the unique report name keeps section names distinct, e.g.
					// Body becomes Sales_Body.
					section.Name = childReportName + "_" + section.Name;
					finalReport.ReportSections.Add(section);
				}
			}

			return new PageReport(finalReport)
			{
				ResourceLocator = finalResourceLocator,
			};
		}

		/// <summary>
		/// Rewrites Name attributes of ReportItemReference elements and the text of OverflowName
		/// elements that equal oldName, then stores the re-serialized XML back on the item.
		/// </summary>
		private static void UpdateInnerXml(CustomReportItem customItem, string oldName, string newName)
		{
			if (string.IsNullOrEmpty(customItem.InnerXml))
			{
				return;
			}

			var xd = new XmlDocument();
			xd.LoadXml(customItem.InnerXml);
			foreach (XmlNode node in xd.GetElementsByTagName("ReportItemReference"))
			{
				if (node.Attributes != null)
				{
					if (node.Attributes["Name"].Value == oldName)
					{
						node.Attributes["Name"].Value = newName;
					}
				}
			}

			foreach (XmlNode node in xd.GetElementsByTagName("OverflowName"))
			{
				if (node.InnerText == oldName)
				{
					node.InnerText = newName;
				}
			}

			using var ms = new MemoryStream();
			xd.Save(ms);
			ms.Position = 0;

			using var sr = new StreamReader(ms);
			customItem.InnerXml = sr.ReadToEnd();
		}

		/// <summary>
		/// Collects groupings from every data-region kind the merge renames; entries may be null,
		/// which RemapGrouping ignores.
		/// </summary>
		private static IList<Grouping> GetAllGroupings(ReportItem reportItem)
		{
			var result = new List<Grouping>();
			if (reportItem is List list)
			{
				result.Add(list.Grouping);
			}

			if (reportItem is FixedPage fp)
			{
				result.Add(fp.Grouping);
			}

			if (reportItem is Map m)
			{
				result.AddRange(m.MapDataRegions.Select(region => region.MapMember?.Group));
			}

			if (reportItem is Table table)
			{
				if (table.Details != null)
				{
					result.Add(table.Details.Grouping);
				}

				if (table.TableGroups != null)
				{
					result.AddRange(table.TableGroups.Select(group => group.Grouping));
				}
			}

			if (reportItem is Tablix tablix)
			{
				result.AddRange(GetAllTablixMembers(tablix.TablixRowHierarchy.TablixMembers).Select(member => member.Grouping));
				result.AddRange(GetAllTablixMembers(tablix.TablixColumnHierarchy.TablixMembers).Select(member => member.Grouping));
			}

			if (reportItem is Matrix mx)
			{
				result.AddRange(mx.RowGroupings.Select(rowGrouping => rowGrouping.DynamicRows.Grouping));
				result.AddRange(mx.ColumnGroupings.Select(columnGrouping => columnGrouping.DynamicColumns.Grouping));
			}

			if (reportItem is Chart chart)
			{
				result.AddRange(chart.CategoryGroupings.Select(categoryGrouping => categoryGrouping.DynamicCategories.Grouping));
				result.AddRange(chart.SeriesGroupings.Select(seriesGrouping => seriesGrouping.DynamicSeries.Grouping));
			}

			if (reportItem is CustomReportItem customItem)
			{
				if (customItem.CustomData != null)
				{
					AddDataGrouping(result, customItem.CustomData.DataColumnGroupings);
				}

				if (customItem.CustomData != null)
				{
					AddDataGrouping(result, customItem.CustomData.DataRowGroupings);
				}
			}

			return result;
		}

		/// <summary>
		/// Depth-first over nested data groupings, adding each level's groupings before recursing.
		/// </summary>
		private static void AddDataGrouping(List<Grouping> groupings, DataGroupingCollection dataGroupings)
		{
			if (dataGroupings == null)
			{
				return;
			}

			groupings.AddRange(dataGroupings.Select(dataGrouping => dataGrouping.Grouping));
			foreach (var collection in dataGroupings.Select(dataGrouping => dataGrouping.DataGroupings))
			{
				AddDataGrouping(groupings, collection);
			}
		}

		/// <summary>
		/// Lazily walks the whole member tree with an explicit stack, yielding every member at any
		/// depth.
		/// </summary>
		private static IEnumerable<TablixMember> GetAllTablixMembers(TablixItems<TablixMember> tablixMembers)
		{
			if (tablixMembers == null)
			{
				yield break;
			}

			var stack = new Stack<TablixMember>();
			foreach (var member in tablixMembers)
			{
				stack.Push(member);
			}

			while (stack.Count > 0)
			{
				var currentMember = stack.Pop();

				yield return currentMember;

				if (currentMember.TablixMembers != null)
				{
					foreach (var member in currentMember.TablixMembers)
					{
						stack.Push(member);
					}
				}
			}
		}

		/// <summary>
		/// Appends the scope only when an unqualified scoped function has exactly its base argument
		/// count, e.g. Count(x) with base count 1.
		/// </summary>
		private Func<ExpressionInfo, ExpressionInfo> AddDefaultDataSets(string dataSetName) => expression =>
		{
			if (expression is FunctionExpressionInfo info &&
				info.Qualifier == null &&
				ScopedFunctions.TryGetValue(info.MethodName, out var numberOfArguments) &&
				info.Arguments.Length == numberOfArguments)
			{
				return info.AddArgument(
					new ConstantExpressionInfo("", dataSetName, ExpressionResultType.String, true));
			}

			return expression;
		};

		private Func<ExpressionInfo, ExpressionInfo> MergeParameters(Report targetReport, Report sourceReport)
		{
			// Parameters are always added and renamed on clash, e.g. Year becomes Year_2; the
			// returned replacer updates Parameters references to match.
			var parameters = AddToCollection(targetReport.ReportParameters, sourceReport.ReportParameters, parameter => parameter.Name, (parameter, name) => parameter.Name = name);
			return ParametersReplacer(parameters);
		}

		private Func<ExpressionInfo, ExpressionInfo> MergeClasses(Report targetReport, Report sourceReport)
		{
			var resultReport = targetReport;
			// Code modules are added only when not already present.
			foreach (var str in sourceReport.CodeModules.OfType<string>().Where(module => !resultReport.CodeModules.Contains(module)))
			{
				resultReport.CodeModules.Add(str);
			}

			// Classes are merged by instance name and renamed on clash; the replacer redirects
			// Code references to the new instance names.
			var instances = AddToCollection(resultReport.Classes, sourceReport.Classes, codeClass => codeClass.InstanceName, (codeClass, name) => codeClass.InstanceName = name);
			return InstancesReplacer(instances);
		}
		private static Func<ExpressionInfo, ExpressionInfo> InstancesReplacer(Dictionary<string, string> instancesMap)
		{
			var map = instancesMap;
			return expression =>
			{
				// Matches only identifiers whose qualifier is a bare Code, e.g. Code.Helper
				// becomes Code.Helper_2.
				if (expression is IdentifierExpressionInfo next &&
					next.Qualifier is IdentifierExpressionInfo {Identifier: "Code", Qualifier: null} &&
					map.TryGetValue(next.Identifier, out var ident))
				{
					return new IdentifierExpressionInfo("", next.ResultType, next.Qualifier, ident);
				}

				return expression;
			};
		}

		private static Func<ExpressionInfo, ExpressionInfo> DictionaryItemReplacer(string collection, Dictionary<string, string> map)
		{
			var collectionName = collection;
			var namesMap = map;
			return expression =>
			{
				// Matches an empty-named call on an unqualified identifier equal to collectionName
				// whose first argument is a constant string found in the map, and rebuilds it with
				// the new name.
				if (expression is FunctionExpressionInfo {Qualifier: IdentifierExpressionInfo {Qualifier: null} identifierInfo} next &&
					identifierInfo.Identifier == collectionName &&
					next.MethodName == "" &&
					next.Arguments[0] is ConstantExpressionInfo cargument &&
					cargument.Value is string parameterName &&
					namesMap.TryGetValue(parameterName, out var newName))
				{
					return new FunctionExpressionInfo(
						"",
						next.ResultType,
						next.Qualifier,
						next.MethodName,
						new ConstantExpressionInfo(
							"",
							newName,
							cargument.ResultType,
							cargument.IsExpression));
				}

				return expression;
			};
		}

		private static Func<ExpressionInfo, ExpressionInfo> ReportItemsReplacer(Dictionary<string, string> map)
		{
			var reportItemsMap = map;
			// Handles both the collection form through DictionaryItemReplacer and the one-argument
			// ReportItems call form.
			var rep1 = DictionaryItemReplacer("ReportItems", reportItemsMap);
			return source =>
			{
				var processed = rep1.Invoke(source);
				if (processed is FunctionExpressionInfo
					{
						Qualifier: null, MethodName: "ReportItems", Arguments.Length: 1
					} expression &&
					expression.Arguments[0] is ConstantExpressionInfo constantExpressionInfo &&
					constantExpressionInfo.Value is string reportItemName &&
					reportItemsMap.TryGetValue(reportItemName, out var newName))
				{
					var newArguments = new ConstantExpressionInfo("", newName, constantExpressionInfo.ResultType, constantExpressionInfo.IsExpression);
					return new FunctionExpressionInfo("", processed.ResultType, null, expression.MethodName, newArguments);
				}

				return processed;
			};
		}

		private static Func<ExpressionInfo, ExpressionInfo> ParametersReplacer(Dictionary<string, string> map)
		{
			return DictionaryItemReplacer("Parameters", map);
		}

		private static Func<ExpressionInfo, ExpressionInfo> DataSetsReplacer(Dictionary<string, string> map)
		{
			var dataSetsMap = map;
			return expression =>
			{
				if (expression is FunctionExpressionInfo info &&
					info.Qualifier == null)
				{
					// The scope sits right after the base arguments: Sum has 1, so Arguments[1] is
					// the scope. Calls without a scope, or with a non-constant one, are left
					// unchanged.
					if (ScopedFunctions.TryGetValue(info.MethodName, out var numberOfArguments) && info.Arguments.Length > numberOfArguments)
					{
						if (info.Arguments[numberOfArguments] is ConstantExpressionInfo argument &&
							dataSetsMap.TryGetValue(argument.Value?.ToString() ?? "0", out var newValue))
						{
							var arguments = new ExpressionInfo[info.Arguments.Length];
							for (var i = 0; i < arguments.Length; i++)
							{
								arguments[i] = i != numberOfArguments ? info.Arguments[i] : new ConstantExpressionInfo("", newValue, argument.ResultType, argument.IsExpression);
							}

							return new FunctionExpressionInfo("", info.ResultType, info.Qualifier, info.MethodName, arguments);
						}
					}
				}

				return expression;
			};
		}

		private static Func<ExpressionInfo, ExpressionInfo> GroupingsReplacer(Dictionary<string, string> map)
		{
			var groupingsMap = map;
			return expression =>
			{
				if (expression is FunctionExpressionInfo info &&
					info.Qualifier == null)
				{
					// Shares the scope position with DataSetsReplacer; each changes only names
					// present in its own map.
					if (ScopedFunctions.TryGetValue(info.MethodName, out var numberOfArguments) && info.Arguments.Length > numberOfArguments)
					{
						if (info.Arguments[numberOfArguments] is ConstantExpressionInfo argument &&
							groupingsMap.TryGetValue(argument.Value?.ToString() ?? "0", out var newValue))
						{
							var arguments = new ExpressionInfo[info.Arguments.Length];
							for (var i = 0; i < arguments.Length; i++)
							{
								arguments[i] = i != numberOfArguments ? info.Arguments[i] : new ConstantExpressionInfo("", newValue, argument.ResultType, argument.IsExpression);
							}

							return new FunctionExpressionInfo("", info.ResultType, info.Qualifier, info.MethodName, arguments);
						}
					}
				}

				return expression;
			};
		}

		/// <summary>
		/// Adds each source item to target unless the comparer reports an equal item already there.
		/// A name clash against target, including items added earlier in this loop, renames the
		/// item in place. Returns old-to-new names for renamed items only.
		/// </summary>
		private Dictionary<string, string> AddToCollection<T>(ICollection<T> target, IEnumerable<T> source, Func<T, string> nameSelector, Action<T, string> rename, IComparer<T> comparer = null)
		{
			var targetCollection = target;
			var getName = nameSelector;
			var replaceMap = new Dictionary<string, string>();
			foreach (var layer in source)
			{
				if (comparer != null)
				{
					var shouldSkip = false;
					foreach (var targetLayer in targetCollection)
					{
						if (comparer.Compare(layer, targetLayer) == 0)
						{
							shouldSkip = true;
							break;
						}
					}

					if (shouldSkip)
					{
						continue;
					}
				}

				var layerName = getName(layer);
				// Uniqueness is checked against names already in target, e.g. a second Logo
				// becomes Logo_2.
				var newLayerName = MakeUniq(layerName, s => targetCollection.All(existing => s != getName(existing)));
				if (newLayerName != layerName)
				{
					replaceMap.Add(layerName, newLayerName);
					rename(layer, newLayerName);
				}

				targetCollection.Add(layer);
			}

			return replaceMap;
		}

		/// <summary>
		/// Tries the name, then name_2, name_3 and so on; a GUID suffix with hyphens replaced is
		/// used only if every numbered name is taken.
		/// </summary>
		private static string MakeUniq(string name, Func<string, bool> isUnique)
		{
			if (isUnique(name))
			{
				return name;
			}

			for (var i = 2; i < int.MaxValue; i++)
			{
				var newName = name + "_" + i;
				if (isUnique(newName))
				{
					return newName;
				}
			}

			return name + Guid.NewGuid().ToString().Replace("-", "_");
		}

		/// <summary>
		/// Serializes the report to RDL, rewrites every text node that starts with =, and reloads
		/// the XML as a new Report, so callers must use the returned object.
		/// </summary>
		private static Report ReplaceExpressions(Report report, ResourceLocator resourceLocator, Func<ExpressionContext, ExpressionInfo> replace)
		{
			var buffer = new MemoryStream();
			using (var writer = XmlWriter.Create(buffer))
			{
				report.SaveRdl(writer, resourceLocator, false);
			}

			var doc = new XmlDocument();
			doc.Load(new MemoryStream(buffer.ToArray()));

			foreach (var text in doc.SelectNodes(".//text()").OfType<XmlText>())
			{
				if (text.Value.StartsWith("="))
				{
					text.Value = replace(new ExpressionContext
					{
						IsInDataRegion = text.ParentNode.Flatten(node => node.ParentNode).OfType<XmlElement>().Any(element => DataRegions.Contains(element.Name)),
						Expression = (ExpressionInfo)text.Value
					});
				}
			}

			var ms = new MemoryStream();
			doc.Save(ms);
			ms.Dispose();

			// MemoryStream.ToArray still returns the contents after Dispose.
			using var sr = new StreamReader(new MemoryStream(ms.ToArray()));
			return PersistenceFilter.Load(sr, resourceLocator, true);
		}

		/// <summary>
		/// Number of arguments before the optional scope argument: RunningValue has 2, so its scope
		/// is the third argument; CountRows has 0, so its scope is the first.
		/// </summary>
		private static Dictionary<string, int> ScopedFunctions = new Dictionary<string, int>
		{
			{"AggregateIf", 3},
			{"Avg", 1},
			{"Count", 1},
			{"CountDistinct", 1},
			{"CountRows", 0},
			{"DistinctSum", 2},
			{"First", 1},
			{"Last", 1},
			{"Max", 1},
			{"Median", 1},
			{"Min", 1},
			{"Mode", 1},
			{"RunningValue", 2},
			{"StDev", 1},
			{"StDevP", 1},
			{"Sum", 1},
			{"Var", 1},
			{"VarP", 1}
		};

		/// <summary>
		/// RDL element names treated as data regions when deciding whether to add a default data
		/// set scope.
		/// </summary>
		private static HashSet<string> DataRegions = new HashSet<string> {"FixedPage", "Table", "Tablix", "Matrix", "List", "Chart"};

		#endregion

		/// <summary>
		/// Passes a parsed expression and whether it sits inside a data region element to the
		/// replace callback.
		/// </summary>
		private struct ExpressionContext
		{
			public bool IsInDataRegion;

			public ExpressionInfo Expression;
		}

	}

}
