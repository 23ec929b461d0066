/*
 * Merges several queued PageReport objects into one report, in one of two ways. In the subreport
 * layout, each child is stacked vertically as a Subreport item in one body, and its parameters are
 * forwarded from the parent. In the section layout, each child is copied and its report sections
 * are appended to one result report. Its data sources, datasets, parameters, images, layers, code
 * classes, item names and grouping names are merged along the way, and renamed wherever they
 * collide. Each rename is then applied to the child's expressions by saving it to RDL, rewriting
 * every text node that begins with "=", and loading it back. Callers queue reports, optionally set
 * Mode, margins and DefaultStep, and then call BuildReport.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
    using Chart = GrapeCity.ActiveReports.PageReportModel.Chart;
    /// <summary>
    /// Holds an ordered queue of child reports with their layout options. The counter and layout
    /// cursor are shared by the private build helpers.
    /// </summary>
    public class ReportCombiner
    {
        /// <summary>
        /// One inch. It is the width and body height of the classic combined report, the fixed
        /// height of each subreport, and the initial DefaultStep.
        /// </summary>
        private readonly Length UnitStep = "1in";
        /// <summary>
        /// The extra vertical distance placed before every subreport except the first in the
        /// classic layout. It is added on top of that report's Gap.
        /// </summary>
        public Length DefaultStep { get; set; }
        /// <summary>
        /// The section layout is the default. The subreport layout is used only when Mode is set to
        /// SubReports and no queued report is a dashboard.
        /// </summary>
        public CombineMode Mode { get; set; } = CombineMode.ReportSections;
        /// <summary>
        /// A shared counter. BuildClassicReport resets it and increments it for every page break
        /// and subreport. Both name generators also use its current value as their first numeric
        /// suffix, and the section build never resets it.
        /// </summary>
        private int _count;
        /// <summary>
        /// The margin fields are read only by the classic build. The section build does not apply
        /// them to its result.
        /// </summary>
        private Length _topMargin = "0in";
        private Length _bottomMargin = "0in";
        private Length _rightMargin = "0in";
        private Length _leftMargin = "0in";
        /// <summary>
        /// The running vertical cursor of the classic layout: the bottom edge of the last placed
        /// subreport plus any step and gap added for the next one.
        /// </summary>
        private Length _lastBottom;
        /// <summary>
        /// Queue order decides both the top-to-bottom order of subreports and the order in which
        /// report sections are appended.
        /// </summary>
        private readonly List<Tuple<PageReport, LocationOptions>> _reports;

        public ReportCombiner()
        {
            _reports = new List<Tuple<PageReport, LocationOptions>>();
            _lastBottom = Length.Zero;
            DefaultStep = UnitStep;
        }

        /// <summary>
        /// Overrides the margins of the combined report.
        /// </summary>
        public void SetMargin(Length top, Length right, Length bottom, Length left)
        {
            _topMargin = top;
            _bottomMargin = bottom;
            _rightMargin = right;
            _leftMargin = left;
        }

        /// <summary>
        /// The first value sets top and bottom, and the second sets right and left.
        /// </summary>
        public void SetMargin(Length topAndBottom, Length rightAndLeft)
        {
            _topMargin = topAndBottom;
            _bottomMargin = topAndBottom;
            _rightMargin = rightAndLeft;
            _leftMargin = rightAndLeft;
        }

        public void SetMargin(Length all)
        {
            _topMargin = all;
            _bottomMargin = all;
            _rightMargin = all;
            _leftMargin = all;
        }

        /// <summary>
        /// Empties only the queue. Mode, DefaultStep and the margins keep their values for the next
        /// build.
        /// </summary>
        public void Clear()
        {
            _reports.Clear();
        }

        /// <summary>
        /// The index follows List.Insert rules: it must lie between 0 and the current count.
        /// </summary>
        public void Insert(int index, PageReport report, LocationOptions options = default)
        {
            _reports.Insert(index, new Tuple<PageReport, LocationOptions>(report, options));
        }

        public void AddReport(PageReport report, LocationOptions options = default)
        {
            _reports.Add(new Tuple<PageReport, LocationOptions>(report, options));
        }

        public void AddRange(IEnumerable<PageReport> reports, LocationOptions options = default)
        {
            // Every report in the sequence gets the same options value.
            _reports.AddRange(reports.Select(report => new Tuple<PageReport, LocationOptions>(report, options)));
        }

        public void RemoveAt(int index)
        {
            _reports.RemoveAt(index);
        }

        /// <summary>
        /// Matches by reference, so a report queued several times loses every entry. Returns the
        /// number of entries removed.
        /// </summary>
        public int RemoveAll(PageReport report)
        {
            return _reports.RemoveAll(tuple => ReferenceEquals(tuple.Item1, report));
        }

        public PageReport BuildReport()
        {
            // In SubReports mode, a single dashboard anywhere in the queue switches the whole
            // build to sections. Any other Mode value throws.
            switch (Mode)
            {
                case (CombineMode.SubReports):
                    return HasDashBoards ? BuildMultiSectionReport() : BuildClassicReport();
                case (CombineMode.ReportSections):
                    return BuildMultiSectionReport();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Lays out children top to bottom. With zero gaps and a 1in DefaultStep, subreports land
        /// at tops 0in, 2in and 4in: each is 1in tall, and the cursor advances by the step before
        /// the next one.
        /// </summary>
        private PageReport BuildClassicReport()
        {
            // Resets the shared counter and cursor, so repeated builds produce the same item names
            // and positions.
            _count = 0;
            _lastBottom = Length.Zero;

            // Each child is registered here under the name that its Subreport.ReportName refers
            // to.
            var embeddedResourceLocator = new ReportResourceLocator();
            var combinedReport = new PageReport {ResourceLocator = embeddedResourceLocator};
            combinedReport.Report.Width = UnitStep;
            combinedReport.Report.Body.Height = UnitStep;
            combinedReport.Report.TopMargin = _topMargin;
            combinedReport.Report.BottomMargin = _bottomMargin;
            combinedReport.Report.RightMargin = _rightMargin;
            combinedReport.Report.LeftMargin = _leftMargin;

            var uniqueNames = new HashSet<string>();
            for (var i = 0; i < _reports.Count; i++)
            {
                // The first report gets no step, so it starts at its own Gap below the top of the
                // body.
                var step = i == 0 ? Length.Zero : DefaultStep;
                _lastBottom = _lastBottom + _reports[i].Item2.Gap + step;
                // A page break goes before this report if its options ask for one, or if it and
                // the previous report are both fixed-page reports.
                if (_reports[i].Item2.PageBreakBefore ||
                    (i > 0) && (_reports[i].Item1.Report.IsFixedPageReport && _reports[i - 1].Item1.Report.IsFixedPageReport))
                {
                    // The break container shares its top with the subreport placed next, so the
                    // page ends just before that child.
                    combinedReport.Report.Body.ReportItems.Add(CreatePageBreak(_lastBottom));
                }
                var childReport = _reports[i].Item1;
                var name = GenerateNameForSubReport(childReport, uniqueNames);
                embeddedResourceLocator.AddReport(name, childReport);

                // This runs only for the first report, whether or not a page break was placed
                // before it.
                if (i == 0)
                    ConfigureParentPage(combinedReport.Report, childReport.Report);

                // ConfigureParentPage runs before the first subreport is added, so the width
                // computed inside AddSubReport already uses the first child's page width and any
                // margins copied from it.
                AddSubReport(combinedReport.Report, childReport.Report, name);
            }
            return combinedReport;
        }

        /// <summary>
        /// Copies the first child's page size and orientation to the parent. The child's margins
        /// replace the parent's only when all four parent margins sum to zero, which is the case
        /// with the default 0in values. Margins set through SetMargin win otherwise.
        /// </summary>
        private void ConfigureParentPage(Report parentReport, Report childReport)
        {
            parentReport.PageHeight = childReport.PageHeight;
            parentReport.PageWidth = childReport.PageWidth;
            parentReport.PaperOrientation = childReport.PaperOrientation;

            if (EqualMargins(parentReport, childReport)) return;

            if (EmptyMargins(parentReport))
            {
                parentReport.TopMargin = childReport.TopMargin;
                parentReport.BottomMargin = childReport.BottomMargin;
                parentReport.LeftMargin = childReport.LeftMargin;
                parentReport.RightMargin = childReport.RightMargin;
            }
        }
        /// <summary>
        /// A zero-sized container that forces a page break after itself. Its name draws on the same
        /// counter as subreports, so a run yields Subreport1, Pagebreak2, Subreport3 and so on.
        /// </summary>
        private Container CreatePageBreak(Length top)
        {
            var container = new Container
            {
                Top = top,
                Width = Length.Zero,
                Height = Length.Zero,
                PageBreakAtEnd = true,
                Name = $"Pagebreak{++_count}"
            };
            return container;
        }
        /// <summary>
        /// Gives each subreport the full printable width. For example, an 8.5in page with 1in left
        /// and right margins gives 6.5in. The height is always UnitStep.
        /// </summary>
        private void AddSubReport(Report parentReport, Report childReport, string childReportName)
        {
            var width = parentReport.PageWidth - parentReport.LeftMargin - parentReport.RightMargin;
            var subreport = new Subreport
            {
                Top = _lastBottom, 
                Width = width, 
                Height = UnitStep,
                Name = $"Subreport{++_count}",
                ReportName = childReportName
            };

            // Moves the cursor to the bottom of this subreport. The next iteration in
            // BuildClassicReport adds the gap and step to this value.
            _lastBottom = subreport.Top + subreport.Height;

            // Parameters are linked before the item is added, so the subreport already carries its
            // parameter bindings.
            LinkParameters(parentReport, childReport, subreport);
            parentReport.Body.ReportItems.Add(subreport);
        }

        /// <summary>
        /// True only when all four margins match pairwise.
        /// </summary>
        private bool EqualMargins(Report parentReport, Report childReport)
        {
            if (parentReport.TopMargin == childReport.TopMargin)
                if (parentReport.BottomMargin == childReport.BottomMargin)
                    if (parentReport.LeftMargin == childReport.LeftMargin)
                        if (parentReport.RightMargin == childReport.RightMargin)
                            return true;
            return false;
        }
        /// <summary>
        /// Sums the four margins and tests the total for zero.
        /// </summary>
        private bool EmptyMargins(Report report)
        {
            return (report.TopMargin + report.BottomMargin + report.LeftMargin + report.RightMargin).IsZero;
        }

        /// <summary>
        /// For each child parameter, creates a parent parameter with a name unused in the parent.
        /// If the parent already has Year, a child Year becomes Year1, then Year2 for the next
        /// clash. The subreport then passes the parent's value back under the child's original
        /// name.
        /// </summary>
        private void LinkParameters(Report parentReport, Report childReport, Subreport newSubreport)
        {
            foreach (var param in childReport.ReportParameters)
            {
                // The suffix counter is fresh for each parameter, and GenerateName bumps it on
                // every collision.
                int count = 1;
                var newParam = new ReportParameter
                {
                    Name = GenerateName(param.Name, name => parentReport.ReportParameters.Any(p => p.Name == name),
                        () => param.Name + count++),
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

                // Valid values and default values that come from a dataset are dropped, because
                // the classic combined report is never given datasets of its own.
                if (!String.IsNullOrEmpty(newParam.ValidValues.DataSetReference.DataSetName))
                    newParam.ValidValues = new ValidValues();

                if (!String.IsNullOrEmpty(newParam.DefaultValue.DataSetReference.DataSetName))
                    newParam.DefaultValue = new DefaultValue();

                parentReport.ReportParameters.Add(newParam);
                // The binding uses the child's own parameter name on the left and the renamed
                // parent parameter in the expression, for example =Parameters!Year1.Value.
                newSubreport.Parameters.Add(new Parameter {Name = param.Name, Value = $"=Parameters!{newParam.Name}.Value"});
            }
        }

        /// <summary>
        /// Calls iteration repeatedly until condition rejects the candidate. The callers'
        /// conditions may have side effects: HashSet.Add registers the name that is finally
        /// accepted.
        /// </summary>
        private string GenerateName(string name, Predicate<string> condition, Func<string> iteration)
        {
            while (condition(name))
            {
                name = iteration();
            }
            return name;
        }

        /// <summary>
        /// Produces a section-name prefix unique among the names in uniqueNames. Because !Add is
        /// used as the condition, the accepted name is registered by the test itself. Two children
        /// named Sales with _count at 0 give Sales and then Sales0.
        /// </summary>
        private string GenerateNameForReportSection(PageReport childReport, HashSet<string> uniqueNames)
        {
            // An unnamed child falls back to the base name Report.
            var childReportNameBase = string.IsNullOrEmpty(childReport.ReportName)
                ? "Report"
                : CreateValidClrIdentifier(childReport.ReportName);

            // Numbering starts at the current value of the shared counter, not at 1.
            int sectionNameSuffix = _count;
            return GenerateName(childReportNameBase, name => !uniqueNames.Add(name),
                () => $"{childReportNameBase}{sectionNameSuffix++}");
        }

        /// <summary>
        /// A child loaded from a file is identified by its full path, which is returned without
        /// being added to uniqueNames. Other children get a sanitized name, numbered from the
        /// counter like section names.
        /// </summary>
        private string GenerateNameForSubReport(PageReport childReport, HashSet<string> uniqueNames)
        {
            if (childReport.ReportFile != null)
                return childReport.ReportFile.FullName;
            
            var childReportNameBase = string.IsNullOrEmpty(childReport.ReportName)
                ? "Report"
                : CreateValidClrIdentifier(childReport.ReportName);

            int reportNameSuffix = _count;
            return GenerateName(childReportNameBase, name => !uniqueNames.Add(name),
                () => $"{childReportNameBase}{reportNameSuffix++}");
        }

        /// <summary>
        /// Keeps letters and digits, turns every other character into an underscore, and drops a
        /// leading digit or underscore. For example, "1st Report" becomes "st_Report". Only the
        /// first character is tested, so "12ab" becomes "2ab".
        /// </summary>
        static string CreateValidClrIdentifier(string identifier)
        {
            if (String.IsNullOrEmpty(identifier))
                return null;

            StringBuilder validIdentifier = new StringBuilder();
            for (int i = 0; i < identifier.Length; i++)
            {
                char directiveChar = identifier[i];
                if (i == 0 && (Char.IsDigit(directiveChar) || directiveChar == '_'))
                {
                    continue; // a leading digit or underscore is omitted
                }
                char createChar = Char.IsLetterOrDigit(directiveChar) ? directiveChar : '_';
                validIdentifier.Append(createChar);
            }

            return validIdentifier.ToString();
        }

        /// <summary>
        /// Maps each aggregate function to the zero-based position of its optional scope argument.
        /// That number is also how many arguments come before the scope. Sum has 1, so
        /// Sum(Fields!A.Value) has no scope yet and Sum(Fields!A.Value, "DS") names one.
        /// </summary>
        static readonly Dictionary<string, int> ScopedFunctions = new Dictionary<string, int> { { "AggregateIf", 3 }, { "Avg", 1 }, { "Count", 1 }, { "CountDistinct", 1 }, { "CountRows", 1 }, { "DistinctSum", 2 }, { "First", 1 }, { "Last", 1 }, { "Max", 1 }, { "Median", 1 }, { "Min", 1 }, { "Mode", 1 }, { "RunningValue", 2 }, { "StDev", 1 }, { "StDevP", 1 }, { "Sum", 1 }, { "Var", 1 }, { "VarP", 1 } };
        /// <summary>
        /// RDL element names that count as data regions. An expression with any of these as an
        /// ancestor element is treated as already scoped.
        /// </summary>
        static readonly HashSet<string> DataRegions = new HashSet<string> { "FixedPage", "Table", "Tablix", "Matrix", "List", "Chart" };

        /// <summary>
        /// A report counts as a dashboard if any of its custom properties has the value Dashboard,
        /// whatever the property's name.
        /// </summary>
        private bool HasDashBoards =>
            _reports.Any(reports => reports.Item1.Report.CustomProperties.Any(x => x.Value == "Dashboard"));
        /// <summary>
        /// LINQ All returns true on an empty queue. The section build returns early in that case
        /// before reading it.
        /// </summary>
        private bool AllDashBoards =>
            _reports.All(reports => reports.Item1.Report.CustomProperties.Any(x => x.Value == "Dashboard"));

        /// <summary>
        /// Merges every child into one multi-section report. For each child it works on a copy:
        /// shared collections are merged with renames, and the rename maps become expression
        /// rewriters. The rewritten copy is then reloaded, dataset, overflow and image references
        /// are fixed up, and its sections are appended under a prefixed name.
        /// </summary>
        private PageReport BuildMultiSectionReport()
        {
            Report resultReport = new Report();
            // An empty queue yields an empty report with no resource locator attached.
            if (_reports.Count == 0)
                return new PageReport(resultReport);

            if (_reports.Any(reports => !string.IsNullOrEmpty(reports.Item1.Report.MasterReport)))
                throw new NotSupportedException(Resources.ExceptionNotSupportedReportsWithMaster);

            // Dashboards can only be combined with other dashboards. A mix throws, and an
            // all-dashboard set marks the result with a ViewerType property.
            if (HasDashBoards && !AllDashBoards)
                throw new NotSupportedException(Resources.ExceptionNotSupportedDashboardsCombination);
            if (AllDashBoards)
                resultReport.CustomProperties.Add(new CustomPropertyDefinition("ViewerType", "Dashboard"));

            // Themes and style sheets come from the first child only. Code comes from the first
            // child whose Code is non-empty.
            foreach (var theme in _reports[0].Item1.Report.Themes)
                resultReport.Themes.Add(theme);
            resultReport.Code = _reports.Select(x => x.Item1.Report.Code).FirstOrDefault(x => !string.IsNullOrEmpty(x));
            foreach (var styleSheet in _reports[0].Item1.Report.EmbeddedStyleSheets)
                resultReport.EmbeddedStyleSheets.Add(new EmbeddedStyleSheet {Name = styleSheet.Name, Data = styleSheet.Data});
            resultReport.StyleSheetSource = _reports[0].Item1.Report.StyleSheetSource;
            resultReport.StyleSheetValue = _reports[0].Item1.Report.StyleSheetValue;

            // Report item names and section name prefixes share this set, so a prefix never equals
            // an item name from an earlier child. Grouping names are tracked separately, across
            // all children.
            var reportItemsNames = new HashSet<string>();
            var groupingNames = new HashSet<string>();
            var embeddedResourceLocator = new ReportResourceLocator();
            foreach (var childReport in _reports.Select(t => t.Item1))
            {
                // All renames below are applied to the report returned by Copy, not to
                // childReport.Report itself.
                var report = childReport.Report.Copy(childReport.ResourceLocator);

                var reportName = GenerateNameForReportSection(childReport, reportItemsNames);
                embeddedResourceLocator.AddReport(reportName, childReport);

                // Upgrade runs before any merging, so the merge steps see the upgraded report
                // structure.
                report.Upgrade();

                // Merge report elements and get name replacers for expressions

                // Code classes
                var instanceNames = MergeClasses(resultReport, report);

                // Report parameters
                var parameterName = MergeParameters(resultReport, report);

                // Data sources
                var dataSourcesDictionary = AddToCollection(
                    resultReport.DataSources, report.DataSources,
                    ds => ds.Name, (ds, name) => ds.Name = name,
                    Comparer<DataSource>.Create((x, y) => x.Name == y.Name &&
                                                          !x.DataSourceReference.Contains("Parameters") &&
                                                          x.DataSourceReference == y.DataSourceReference &&
                                                          x.Transaction == y.Transaction &&
                                                          x.ConnectionProperties.ConnectString == y.ConnectionProperties.ConnectString &&
                                                          x.ConnectionProperties.Prompt == y.ConnectionProperties.Prompt &&
                                                          x.ConnectionProperties.DataProvider == y.ConnectionProperties.DataProvider &&
                                                          x.ConnectionProperties.IntegratedSecurity == y.ConnectionProperties.IntegratedSecurity
                                                          ? 0 : -1))
                                                          ;

                // Datasets
                var dataSetsMap = AddToCollection(
                    resultReport.DataSets, report.DataSets,
                    ds => ds.Name,
                    (ds, name) => ds.Name = name);
                // Built after the datasets are added, because the map only exists once
                // AddToCollection has renamed clashing datasets.
                var datasetName = DataSetsReplacer(dataSetsMap);


                // Embedded images
                var embeddedImagesNames = AddToCollection(
                    resultReport.EmbeddedImages, report.EmbeddedImages,
                    image => image.Name, (image, s) => image.Name = s,
                    Comparer<EmbeddedImage>.Create((x, y) => x.Name == y.Name &&
                                                             x.MIMEType == y.MIMEType &&
                                                             x.ImageData == y.ImageData ? 0 : -1));

                // Layers
                var layerMap = AddToCollection(
                    resultReport.Layers, report.Layers,
                    layer => layer.Name, (layer, s) => layer.Name = s,
                    Comparer<Layer>.Create((x, y) => x.Name == y.Name && x.TargetDevice == y.TargetDevice ? 0 : -1));

                //It's enough to update DataSource.Names in DataSets
                foreach (var dataSet in report.DataSets)
                {
                    // A dataset whose data source was renamed, for example DS to DS_2, is pointed
                    // at the new name. If a source was skipped as identical to one already merged,
                    // its name is not in the map, so the dataset keeps pointing at the merged
                    // source of the same name.
                    if (dataSourcesDictionary.TryGetValue(dataSet.Query.DataSourceName, out var val))
                        dataSet.Query.DataSourceName = val;

                    // Query text can reference parameters, so parameter renames are applied to it
                    // here. The RDL rewrite later only reaches text nodes that begin with "=".
                    dataSet.Query.CommandText = dataSet.Query.CommandText.Replace(parameterName);
                }
                // Update parameter names in connection strings
                foreach (var dataSource in report.DataSources)
                {
                    // Connection strings can also reference parameters and get the same renaming.
                    dataSource.ConnectionProperties.ConnectString = dataSource.ConnectionProperties.ConnectString.Replace(parameterName);
                }

                // These maps are per child. They hold only names that actually changed and feed
                // the expression rewriters and the link updates below.
                var reportItemsMap = new Dictionary<string, string>();
                var groupingsMap = new Dictionary<string, string>();

                // Item names must be unique across the whole result. A second Textbox1 becomes
                // Textbox1_2, and the map records Textbox1 to Textbox1_2.
                foreach (var reportItem in report.GetAllReportItems())
                {
                    var itemName = reportItem.Name;
                    var reportItemName = MakeUniq(itemName, name => !reportItemsNames.Contains(name));
                    if (reportItemName != itemName)
                    {
                        reportItemsMap.Add(itemName, reportItemName);
                        reportItem.Name = reportItemName;
                    }
                    // The final name is registered even when it is unchanged, so later children
                    // must avoid it.
                    reportItemsNames.Add(reportItemName);

                    // Handling groupings
                    foreach (var g in EnumerateAllGroupings(reportItem))
                    {
                        // Null groupings, such as a map region without a group, and unnamed
                        // groupings are skipped.
                        if (g != null && !string.IsNullOrEmpty(g.Name))
                        {
                            var name = g.Name;
                            var newName = name;
                            // Within one child, the same grouping name always maps to the same new
                            // name. Scope strings in expressions can then be rewritten with one
                            // map.
                            if (groupingsMap.TryGetValue(name, out var mapName))
                                newName = mapName;
                            else
                            {
                                newName = MakeUniq(name, s => !groupingNames.Contains(s));
                                groupingsMap.Add(name, newName);
                            }

                            if (newName != name)
                                g.Name = newName;
                            groupingNames.Add(newName);
                        }
                    }

                    // Handling Layer name
                    if (layerMap.TryGetValue(reportItem.LayerName, out var layerName))
                        reportItem.LayerName = layerName;

                    // Handling localizations
                    foreach (var localization in report.LocalizationResources)
                    {
                        var currentCulture = localization.Key;
                        foreach (var itemNameValue in localization.Value.GetResourcesByItemName(itemName))
                        {
                            // Localization keys have the form itemName.property. The part from the
                            // first dot onward is kept and joined to the new item name, so
                            // Textbox1.Value becomes Textbox1_2.Value.
                            var id = reportItemName + itemNameValue.Key.Substring(itemNameValue.Key.IndexOf('.'));
                            resultReport.LocalizationResources[currentCulture].AddResourceValue(id, itemNameValue.Value);
                        }
                    }
                }

                var reportItemsMapping = ReportItemsReplacer(reportItemsMap);

                var groupingsMapping = GroupingsReplacer(groupingsMap);

                // Replace names in all expressions of the report
                report = ReplaceExpressions(report, childReport.ResourceLocator, args =>
                {
                    // Each rewriter returns any expression it does not match unchanged, so all
                    // five can be chained. Dataset names in scope arguments are rewritten before
                    // grouping names.
                    var replaced = args.Expression.Replace(parameterName)
                        .Replace(datasetName).Replace(reportItemsMapping).Replace(groupingsMapping).Replace(instanceNames);
                    // Aggregates inside a data region take their scope from that region. Only
                    // expressions outside one get an explicit dataset.
                    if (!args.IsInDataRegion)
                    {
                        if (report.DataSets.Count > 0)
                        {
                            // Expressions outside data regions default to the first dataset of the child report
                            var datasetname = dataSetsMap.TryGetValue(report.DataSets[0].Name, out var val) ? val : report.DataSets[0].Name;
                            // For example, Sum(Fields!Amount.Value) becomes
                            // Sum(Fields!Amount.Value, "Sales_2") when the child's first dataset
                            // Sales was renamed.
                            replaced = replaced.Replace(AddDefaultDataSets(datasetname));
                        }                        
                    }

                    return replaced;
                });

                // Updating reportitems' links
                foreach (var reportItem in report.GetAllReportItems())
                {
                    switch (reportItem)
                    {
                        case OverflowPlaceHolder overflowPlaceHolder:
                        {
                            if (overflowPlaceHolder.OverflowName != null && reportItemsMap.TryGetValue(overflowPlaceHolder.OverflowName, out var newOverflow))
                                overflowPlaceHolder.OverflowName = newOverflow;
                            break;
                        }
                        case CustomReportItem customReportItem:
                        {
                            if (customReportItem.CustomData != null)
                            {
                                UpdateDatasetName(report, customReportItem.CustomData.DataSetName,
                                    x => customReportItem.CustomData.DataSetName = x, dataSetsMap, customReportItem
                                );
                            }

                            // A custom item can name other items inside its raw XML. That XML is
                            // reparsed once for every renamed item of this child.
                            reportItemsMap.ToList().ForEach(names => { UpdateInnerXml(customReportItem, names.Key, names.Value); });

                            break;
                        }
                        case DataRegion dataRegion:
                        {
                            if (dataRegion.OverflowName != null && reportItemsMap.TryGetValue(dataRegion.OverflowName, out var newOverflow))
                                dataRegion.OverflowName = newOverflow;
                            // An explicit dataset name is remapped. A data region with no dataset
                            // name gets the child's first dataset only when it is nested inside
                            // another data region or a custom item with data.
                            UpdateDatasetName(report, dataRegion.DataSetName,
                                x => dataRegion.DataSetName = x, dataSetsMap, dataRegion);
                            break;
                        }
                        case Image image:
                        {
                            // Only embedded images carry an image name as their value. That name
                            // is remapped when an identical-name image from an earlier child
                            // forced a rename.
                            if (image.Source == ImageSource.Embedded && image.Value != null)
                            {
                                if (embeddedImagesNames.TryGetValue((string)image.Value, out var name))
                                    image.Value = name;
                            }

                            break;
                        }
                        case Map map:
                        {
                            foreach (var region in map.MapDataRegions)
                                UpdateDatasetName(report, region.DataSetName,
                                    x => region.DataSetName = x, dataSetsMap, map);
                            break;
                        }
                    }
                }

                // Adding report sections to master report
                foreach (var reportSection in report.ReportSections)
                {
                    // Sections are prefixed with the child's unique name, so a section Body from
                    // child Sales becomes Sales_Body.
                    reportSection.Name = $"{reportName}_{reportSection.Name}";
                    resultReport.ReportSections.Add(reportSection);
                }
            }

            // The locator holds the original child reports under their section name prefixes.
            return new PageReport(resultReport) {ResourceLocator = embeddedResourceLocator};
        }

        /// <summary>
        /// Given a non-empty dataset name, sets the renamed value if the map has one. Given an
        /// empty name, walks the Parent chain starting from the component's parent. If that chain
        /// contains a data region or a custom item with data, it assigns the child's first dataset.
        /// That dataset object was renamed in place before serialization, so its name is already
        /// the merged one.
        /// </summary>
        static void UpdateDatasetName(Report report, string dataSetName, Action<string> setDataSetName, Dictionary<string, string> dataSetsMap, IReportComponent component)
        {
            if (!string.IsNullOrEmpty(dataSetName))
            {
                if (dataSetsMap.TryGetValue(dataSetName, out var dsr))
                {
                    setDataSetName(dsr);
                }
            }
            else
            {
                if (report.DataSets.Count > 0 && component.Parent.Flatten(x => x.Parent).Any(x => x is DataRegion || x is CustomReportItem { CustomData: not null }))
                {
                    setDataSetName(report.DataSets[0].Name);
                }
            }
        }

        /// <summary>
        /// Parses the item's inner XML with DTD processing prohibited and no resolver. It renames
        /// matching Name attributes on ReportItemReference elements and matching text in
        /// OverflowName elements, then saves the document back to the string. An empty string is
        /// left as it is.
        /// </summary>
        static void UpdateInnerXml(CustomReportItem customReportItem, string oldName, string newName)
        {
            if (string.IsNullOrEmpty(customReportItem.InnerXml)) return;

            XmlDocument doc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            using (XmlReader reader = XmlReader.Create(new StringReader(customReportItem.InnerXml), settings))
            {
                doc.Load(reader);
            }

            foreach (XmlNode element in doc.GetElementsByTagName("ReportItemReference"))
            {
                if (element.Attributes != null && element.Attributes["Name"].Value == oldName)
                {
                    element.Attributes["Name"].Value = newName;
                }
            }

            foreach (XmlNode element in doc.GetElementsByTagName("OverflowName"))
            {
                if (element.InnerText == oldName)
                {
                    element.InnerText = newName;
                }
            }

            using (MemoryStream stream = new MemoryStream())
            {
                doc.Save(stream);
                stream.Position = 0;
                using (StreamReader reader = new StreamReader(stream))
                {
                    customReportItem.InnerXml = reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Yields every grouping an item owns, including nested Tablix members and nested custom
        /// data groupings. The result may contain nulls, for example from a map region without a
        /// member, which the caller filters out.
        /// </summary>
        static IEnumerable<Grouping> EnumerateAllGroupings(ReportItem reportItem)
        {
            switch (reportItem)
            {
                case List listRegion:
                    yield return listRegion.Grouping;
                    break;
                case FixedPage fixedPage:
                    yield return fixedPage.Grouping;
                    break;
                case Map map:
                    // A map data region without a MapMember yields a null entry rather than being
                    // skipped.
                    foreach (var mdr in map.MapDataRegions.Select(dr => dr.MapMember?.Group))
                        yield return mdr;
                    break;
                case Table table:
                {
                    if (table.Details != null)
                        yield return table.Details.Grouping;
                    if (table.TableGroups != null)
                        foreach (var grp in table.TableGroups.Select(tg => tg.Grouping))
                            yield return grp;
                    break;
                }
                case Tablix tablix:
                {
                    foreach (var grouping in EnumerateAllTablixGroupings(tablix.TablixRowHierarchy.TablixMembers))
                        yield return grouping;
                    foreach (var grouping in EnumerateAllTablixGroupings(tablix.TablixColumnHierarchy.TablixMembers))
                        yield return grouping;
                    break;
                }
                case Matrix matrix:
                {
                    foreach (var grp in matrix.RowGroupings.Select(cg => cg.DynamicRows.Grouping))
                        yield return grp;
                    foreach (var grp in matrix.ColumnGroupings.Select(cg => cg.DynamicColumns.Grouping))
                        yield return grp;
                    break;
                }
                case Chart chart:
                {
                    foreach (var grp in chart.CategoryGroupings.Select(cg => cg.DynamicCategories.Grouping))
                        yield return grp;
                    foreach (var grp in chart.SeriesGroupings.Select(sg => sg.DynamicSeries.Grouping))
                        yield return grp;
                    break;
                }
                case CustomReportItem cri:
                {
                    if (cri.CustomData == null) break;
                    var groupings = new List<Grouping>();
                    AddDataGrouping(groupings, cri.CustomData.DataColumnGroupings);
                    AddDataGrouping(groupings, cri.CustomData.DataRowGroupings);
                    foreach (var grouping in groupings)
                    {
                        yield return grouping;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Collects groupings depth-first. Each level's groupings are added before those of its
        /// nested DataGroupings, and a null collection ends the recursion.
        /// </summary>
        static void AddDataGrouping(List<Grouping> groupings, DataGroupingCollection dataGroupings)
        {
            if (dataGroupings == null) return;
            groupings.AddRange(dataGroupings.Select(dg => dg.Grouping));
            foreach (var dg in dataGroupings.Select(dg => dg.DataGroupings))
            {
                AddDataGrouping(groupings, dg);
            }
        }

        /// <summary>
        /// Walks the member tree with an explicit stack instead of recursion. Members are popped in
        /// reverse push order, so siblings come out last to first, each followed by its own
        /// subtree. This order decides which grouping keeps its name when two collide.
        /// </summary>
        static IEnumerable<Grouping> EnumerateAllTablixGroupings(IEnumerable<TablixMember> tablixMembers)
        {
            if (tablixMembers == null)
                yield break;

            var stack = new Stack<TablixMember>();

            foreach (var m in tablixMembers)
                stack.Push(m);

            while (stack.Count > 0)
            {
                var member = stack.Pop();
                yield return member.Grouping;
                if (member.TablixMembers != null)
                    foreach (var m in member.TablixMembers)
                        stack.Push(m);
            }
        }

        /// <summary>
        /// Adds the dataset as a scope only to unqualified aggregates that pass no scope yet,
        /// meaning the argument count equals the table value. RunningValue(x, "Sum") has 2
        /// arguments against a value of 2, so it becomes RunningValue(x, "Sum", "DS").
        /// </summary>
        Func<ExpressionInfo, ExpressionInfo> AddDefaultDataSets(string dataSetName)
        {
            return (e) => (e is FunctionExpressionInfo funcExpr) && (funcExpr.Qualifier == null) && (ScopedFunctions.TryGetValue(funcExpr.MethodName, out int sourceNumber)) && (funcExpr.Arguments.Length == sourceNumber)
                 ? funcExpr.AddArgument(new ConstantExpressionInfo("", dataSetName, default(ExpressionResultType), true))
                 : e;
        }

        /// <summary>
        /// No comparer is passed, so every child parameter is added. One that clashes by name is
        /// renamed, Year to Year_2, and the returned rewriter applies that rename to Parameters
        /// references.
        /// </summary>
        Func<ExpressionInfo, ExpressionInfo> MergeParameters(Report resultReport, Report childReport)
        {
            var parameterNames = AddToCollection(
                resultReport.ReportParameters, childReport.ReportParameters,
                p => p.Name, (p, name) => p.Name = name);
            return ParametersReplacer(parameterNames);
        }

        /// <summary>
        /// Code modules are added only if the same string is not present yet. Classes are always
        /// added, with a clashing InstanceName made unique. The returned rewriter renames
        /// Code.instance references.
        /// </summary>
        Func<ExpressionInfo, ExpressionInfo> MergeClasses(Report resultReport, Report childReport)
        {
            foreach (var code in childReport.CodeModules
                .OfType<string>().Where(x => !resultReport.CodeModules.Contains(x)))
            {
                resultReport.CodeModules.Add(code);
            }
            var instances = AddToCollection(
                resultReport.Classes, childReport.Classes,
                @class => @class.InstanceName, (@class, newName) => @class.InstanceName = newName);

            return InstancesReplacer(instances);
        }

        static Func<ExpressionInfo, ExpressionInfo> InstancesReplacer(Dictionary<string, string> map)
        {
            // Matches only an instance reached directly from an unqualified Code identifier, as in
            // Code.Helper. The rebuilt identifier keeps the Code qualifier and takes the new
            // instance name.
            return expr => expr is IdentifierExpressionInfo identifierExpressionInfo &&
                           identifierExpressionInfo.Qualifier is IdentifierExpressionInfo qualifier &&
                           qualifier.Identifier == "Code" &&
                           qualifier.Qualifier == null &&
                           map.TryGetValue(identifierExpressionInfo.Identifier, out var newInstanceName)
                ? new IdentifierExpressionInfo("", identifierExpressionInfo.ResultType, identifierExpressionInfo.Qualifier, newInstanceName)
                : expr;
        }

        // Converts ReportItems!item.Value to ReportItems!newItemName.Value
        static Func<ExpressionInfo, ExpressionInfo> DictionaryItemReplacer(string collectionName, Dictionary<string, string> namesMap)
        {
            // Matches the collection!item form, which is parsed as an unnamed call on the
            // collection identifier whose first argument is the item name. The replacement keeps
            // the qualifier and carries the new name as its only argument.
            return expr => expr is FunctionExpressionInfo funcExpr &&
                           funcExpr.Qualifier is IdentifierExpressionInfo qualifier &&
                           qualifier.Qualifier == null &&
                           qualifier.Identifier == collectionName &&
                           funcExpr.MethodName == string.Empty &&
                           funcExpr.Arguments[0] is ConstantExpressionInfo arg &&
                           arg.Value is string itemName &&
                           namesMap.TryGetValue(itemName, out var newItemName)
                ? new FunctionExpressionInfo("", funcExpr.ResultType, funcExpr.Qualifier, funcExpr.MethodName, new ConstantExpressionInfo("", newItemName, arg.ResultType, arg.IsExpression))
                : expr;
        }

        // Converts ReportItems!item and ReportItems("item") to the new item name
        static Func<ExpressionInfo, ExpressionInfo> ReportItemsReplacer(Dictionary<string, string> reportItemsMap)
        {
            // The bang form is handled first. The result is then checked for the call form
            // ReportItems("name"), which has exactly one constant argument.
            var replacer = DictionaryItemReplacer("ReportItems", reportItemsMap);

            return expr =>
            {
                var newExpr = replacer(expr);

                if (newExpr is FunctionExpressionInfo funcExpr &&
                    funcExpr.Qualifier == null &&
                    funcExpr.MethodName == "ReportItems" &&
                    funcExpr.Arguments.Length == 1 &&
                    funcExpr.Arguments[0] is ConstantExpressionInfo arg &&
                    arg.Value is string itemName &&
                    reportItemsMap.TryGetValue(itemName, out var newItemName))
                {
                    return new FunctionExpressionInfo(
                        "", newExpr.ResultType, null, funcExpr.MethodName,
                        new ConstantExpressionInfo("", newItemName, arg.ResultType, arg.IsExpression)
                    );
                }

                return newExpr;
            };
        }

        // Converts Parameters!param.Value to Parameters!newParamName.Value
        static Func<ExpressionInfo, ExpressionInfo> ParametersReplacer(Dictionary<string, string> parametersMap)
        {
            // Parameter references use the same bang form as report items, so the shared matcher
            // is reused with the collection name Parameters.
            return DictionaryItemReplacer("Parameters", parametersMap);
        }

        static Func<ExpressionInfo, ExpressionInfo> DataSetsReplacer(Dictionary<string, string> dataSetsMap)
        {
            // Replaces the scope argument of an unqualified aggregate when it names a renamed
            // dataset. For example, Sum(x, "Sales") becomes Sum(x, "Sales_2"), and all other
            // arguments are kept in place. A null constant is looked up as "0".
            return expr => expr is FunctionExpressionInfo funcExpr &&
                    funcExpr.Qualifier is null
                    && ScopedFunctions.TryGetValue(funcExpr.MethodName, out int datasetParamIndex)
                    && funcExpr.Arguments.Length > datasetParamIndex &&
                    funcExpr.Arguments[datasetParamIndex] is ConstantExpressionInfo constantInfo
                    && dataSetsMap.TryGetValue(constantInfo.Value?.ToString() ?? "0", out var newDataset)
                    ? new FunctionExpressionInfo("", expr.ResultType, funcExpr.Qualifier, funcExpr.MethodName,
                        funcExpr.Arguments.Select((a, i) => i == datasetParamIndex
                        ? new ConstantExpressionInfo("", newDataset, constantInfo.ResultType, constantInfo.IsExpression)
                        : a).ToArray())
                    : expr;
        }

        static Func<ExpressionInfo, ExpressionInfo> GroupingsReplacer(Dictionary<string, string> groupingsMap)
        {
            // Works like the dataset rewriter but uses the grouping map. A scope that names a
            // renamed group, Count(x, "Group1") for instance, is rewritten to the group's new
            // name.
            return expr => expr is FunctionExpressionInfo funcExpr &&
                    funcExpr.Qualifier is null
                    && ScopedFunctions.TryGetValue(funcExpr.MethodName, out int scopeParamIndex)
                    && funcExpr.Arguments.Length > scopeParamIndex &&
                    funcExpr.Arguments[scopeParamIndex] is ConstantExpressionInfo constantInfo
                    && groupingsMap.TryGetValue(constantInfo.Value?.ToString() ?? "0", out var newGrouping)
                    ? new FunctionExpressionInfo("", expr.ResultType, funcExpr.Qualifier, funcExpr.MethodName,
                        funcExpr.Arguments.Select((a, i) => i == scopeParamIndex
                        ? new ConstantExpressionInfo("", newGrouping, constantInfo.ResultType, constantInfo.IsExpression)
                        : a).ToArray())
                    : expr;
        }

        /// <summary>
        /// Adds items from the source collection to the destination collection.
        /// Replaces the names of items so that they are unique in the destination collection.
        /// </summary>
        /// <returns>Map for replaced names.</returns>
        Dictionary<string, string> AddToCollection<T>(
            ICollection<T> targetCollection,
            IEnumerable<T> src,
            Func<T, string> getName,
            Action<T, string> setName,
            IComparer<T> comparer = null)
        {
            // Each source item is skipped if the comparer reports a match in the target. Otherwise
            // it is renamed to a unique name if needed and added. Only changed names enter the
            // map, so an empty map means nothing was renamed.
            var namesMap = new Dictionary<string, string>();
            foreach (var item in src)
            {
                if (comparer != null)
                {
                    var duplicate = false;
                    foreach (var param in targetCollection)
                    {
                        if (comparer.Compare(item, param) == 0)
                        {
                            duplicate = true;
                            break;
                        }
                    }

                    if (duplicate)
                    {
                        continue;
                    }
                }

                var name = getName(item);
                // Uniqueness is checked against every item already in the target, including items
                // added earlier in this same loop.
                var newName = MakeUniq(name, s => targetCollection.All(p => s != getName(p)));
                if (newName != name)
                {
                    namesMap.Add(name, newName);
                    setName(item, newName);
                }

                targetCollection.Add(item);
            }
            return namesMap;
        }

        /// <summary>
        /// Returns the name unchanged when it is free. Otherwise it tries name_2, name_3 and so on,
        /// and falls back to a GUID suffix only if the whole positive int range is taken.
        /// </summary>
        static string MakeUniq(string paramName, Func<string, bool> isUniq)
        {
            if (isUniq(paramName))
                return paramName;

            for (int i = 2; i < int.MaxValue; i++)
            {
                var newName = paramName + "_" + i;
                if (isUniq(newName))
                    return newName;
            }

            return paramName + Guid.NewGuid().ToString().Replace("-", "_");
        }

        /// <summary>
        /// Carries one expression to the rewrite callback, together with whether any ancestor
        /// element in the RDL is a data region.
        /// </summary>
        private struct ReplaceArgs
        {
            public bool IsInDataRegion;
            public ExpressionInfo Expression;
        }

        /// <summary>
        /// Saves the report to RDL in memory and loads it into an XmlDocument with DTDs prohibited.
        /// Every text node starting with "=" is passed through the callback as an expression and
        /// written back as a string. The edited XML is then reloaded with PersistenceFilter, and
        /// the caller uses the returned report in place of the one passed in.
        /// </summary>
        private static Report ReplaceExpressions(Report report, ResourceLocator resourceLocator, Func<ReplaceArgs, ExpressionInfo> replace)
        {
            MemoryStream stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream))
            {
                report.SaveRdl(writer, resourceLocator, false);
            }
            // The stream is rewound so the reader parses the RDL that was just written.
            stream.Position = 0;
            var doc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            using (var reader = XmlReader.Create(stream, settings))
            {
                doc.Load(reader);
            }

            foreach (var node in doc.SelectNodes(".//text()").OfType<XmlText>())
            {
                if (node.Value.StartsWith("="))
                {
                    node.Value = (string)replace(new ReplaceArgs() { IsInDataRegion = ((XmlNode)node).Flatten(x => x.ParentNode).OfType<XmlElement>().Any(x => DataRegions.Contains(x.Name)), Expression = node.Value });
                }
            }

            var stream2 = new MemoryStream();
            doc.Save(stream2);
            // MemoryStream.ToArray still returns the contents after Dispose, so the bytes are
            // copied into a fresh stream for loading.
            stream2.Dispose();
            using (var reader = new StreamReader(new MemoryStream(stream2.ToArray())))
            {
                return PersistenceFilter.Load(reader, resourceLocator, true);
            }
        }
    }

    /// <summary>
    /// Selects how BuildReport combines reports: subreports in one body, or appended report
    /// sections.
    /// </summary>
    public enum CombineMode
    {
        SubReports, ReportSections
    }
}
