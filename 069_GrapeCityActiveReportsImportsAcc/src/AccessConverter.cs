using GrapeCity.ActiveReports.Imports.Access.Internal;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.Imports.Access
{
    /// <summary>
    /// Converter.
    /// </summary>
    public class AccessConverter : IDisposable
    {
        /// <summary>
        /// File info for database.
        /// </summary>
        private readonly FileInfo _dataBaseFile;

        /// <summary>
        /// Access application.
        /// </summary>
        private AccessApplication _accessApplication;

        /// <summary>
        /// Temporary database file.
        /// </summary>
        private FileInfo _tmpDataBase;

        /// <summary>
        /// Page converter.
        /// </summary>
        private ReportConverter _pageConverter;

        /// <summary>
        /// Section converter.
        /// </summary>
        private AccessReportConverter _sectionConverter;

        /// <summary>
        /// Gets database file.
        /// </summary>
        public FileInfo DataBaseFile { get { return _dataBaseFile; } }

        /// <summary>
        /// Allow convert CPL to Page.
        /// </summary>
        public bool AllowCpl = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessConverter"/> class.
        /// </summary>
        /// <param name="dataBaseFile">Database which contain reports for convert.</param>
        public AccessConverter(FileInfo dataBaseFile)
        {
            _dataBaseFile = dataBaseFile;
            // GetTempFileName creates an empty file under the temp name, and the copy goes to that
            // name plus ".mdb". The empty temp file is left behind, and Dispose deletes only the
            // copy.
            var tmpName = Path.GetTempFileName() + ".mdb";
            // The converter works on a copy so that opening reports through Access never touches
            // the caller's file. CopyTo throws if the target exists, so each instance needs a
            // fresh name.
            _tmpDataBase = dataBaseFile.CopyTo(tmpName);
            // A copy of a read-only source stays read-only, and Access needs write access to the
            // file it opens, so the flag is cleared here.
            if (_tmpDataBase.IsReadOnly)
                _tmpDataBase.IsReadOnly = false;
            // CopyTo either returns a FileInfo or throws, so the copy is always the file that gets
            // opened here.
            _accessApplication = AccessApplication.OpenDatabase(_tmpDataBase ?? _dataBaseFile);
        }

        /// <summary>
        /// Releases all resources referenced by a <see cref="T:GrapeCity.ActiveReports.Imports.Access.AccessConverter" /> object.
        /// </summary>
        public void Dispose()
        {
            // Access is released before the copy is deleted, because the open database keeps the
            // file locked and Delete would fail.
            _accessApplication?.Dispose();
            _accessApplication = null;
            if (_tmpDataBase != null && _tmpDataBase.Exists)
                _tmpDataBase.Delete();
            _tmpDataBase = null;
        }

        /// <summary>
        /// Gets list of reports that is contained in database.
        /// </summary>
        public string[] AllReports
        {
            get { return GetReportList(_accessApplication); }
        }

        /// <summary>Converts reports to Page.</summary>
        /// <param name="reportNames">Names of reports to convert.</param>
        /// <returns>Converted reports.</returns>
        public PageReport[] ConvertToPage(string[] reportNames)
        {
            // These stay null only if the action is never run. DoWithProgressPage always runs it,
            // so callers get an array.
            PageReport[] reports = null;

            DoWithProgressPage(() =>
            {
                // Each report gets its own FPL check against the whole requested list, so adding
                // or removing a parent or child from the list can change how another report
                // converts. With AllowCpl false every report is forced to FPL.
                reports = reportNames.Select(reportName => PageConverter.ConvertReport(reportName, !AllowCpl || IsFpl(reportName, reportNames))).ToArray();
            });

            return reports;
        }

        /// <summary>Converts report to Page.</summary>
        /// <param name="reportName">Name of report to convert.</param>
        /// <param name="reportNames">Full list of reports to determine availability of subreports.</param>
        /// <returns>Converted report.</returns>
        public PageReport ConvertToPage(string reportName, string[] reportNames)
        {
            PageReport report = null;

            DoWithProgressPage(() =>
            {
                report = PageConverter.ConvertReport(reportName, !AllowCpl || IsFpl(reportName, reportNames));
            });

            return report;
        }

        /// <summary>Converts reports to Section.</summary>
        /// <param name="reportNames">Names of reports to convert.</param>
        /// <returns>Converted reports.</returns>
        public SectionReport[] ConvertToSection(string[] reportNames)
        {
            SectionReport[] reports = null;

            DoWithProgressSection(() =>
            {
                reports = SectionConverter.ConvertReports(reportNames).ToArray();
            });

            return reports;
        }

        /// <summary>Converts report to Section.</summary>
        /// <param name="reportName">Name of report to convert.</param>
        /// <returns>Converted report.</returns>
        public SectionReport ConvertToSection(string reportName)
        {
            // An empty result gives back a blank cross-platform report rather than an error.
            // Callers cannot tell that apart from a real report with no content.
            SectionReport[] reports = null;

            DoWithProgressSection(() => { reports = SectionConverter.ConvertReports(new[] { reportName }).ToArray(); });

            if (reports.Length == 0)
                return new SectionReport() { CompatibilityMode = Document.CompatibilityModes.CrossPlatform };

            return reports[0];
        }

        /// <summary>
        /// Gets appropriate report type (FPL, CPL, normal).
        /// </summary>
        /// <param name="reportName">Report to determine.</param>
        /// <param name="reportNames">Full list of reports to determine availability of subreports.</param>
        /// <returns>Type of report.</returns>
        public ReportTypes GetAppropriateReportType(string reportName, string[] reportNames)
        {
            // A subreport whose parent is also requested takes the parent's type, so both end up
            // in the same format. The recursion climbs the tree, and a cycle in the parent links
            // would never end.
            if (ReportsTree.ContainsKey(reportName) && reportNames.Contains(ReportsTree[reportName]))
                return GetAppropriateReportType(ReportsTree[reportName], reportNames);

            using (var report = _accessApplication.OpenReport(reportName))
            {
                // Only a report with no group header 1, page header or footer, or report header or
                // footer counts as single-detail and is a Page candidate.
                var reportType = HasSingleDetailSection(report) ? ReportTypes.Page : ReportTypes.Section;
                // When CPL is not allowed, a Page report must also qualify as FPL, which means
                // having no requested subreports or parent. Otherwise it falls back to Section.
                if (!AllowCpl && reportType == ReportTypes.Page && !IsFpl(reportName, reportNames))
                    reportType = ReportTypes.Section;
                return reportType;
            }
        }

        #region Supportive
        #region Helpers
        /// <summary>Runs an action while progress is forwarded from the page converter.</summary>
        /// <param name="action">Action.</param>
        private void DoWithProgressPage(Action action)
        {
            // The handler is read twice, once to attach and once to detach. A subscriber change
            // between the two leaves a stale handler attached or a new one never attached.
            if (_progress != null)
            {
                PageConverter.Progress += _progress;
            }
            // The handler is not detached in a finally block, so an exception from the action
            // leaves it attached to the cached converter.
            action();
            if (_progress != null)
            {
                PageConverter.Progress -= _progress;
            }
        }

        /// <summary>Runs an action while progress is forwarded from the section converter.</summary>
        /// <param name="action">Action.</param>
        private void DoWithProgressSection(Action action)
        {
            if (_progress != null)
            {
                SectionConverter.Progress += _progress;
            }
            action();
            if (_progress != null)
            {
                SectionConverter.Progress -= _progress;
            }
        }
        #endregion Helpers

        #region Services
        /// <summary>
        /// Page converter.
        /// </summary>
        private ReportConverter PageConverter
        {
            // Created on first use and then reused, so the same converter and its Progress event
            // serve every later call.
            get { return _pageConverter ?? (_pageConverter = new ReportConverter(_accessApplication, _dataBaseFile)); }
        }

        /// <summary>
        /// Section converter.
        /// </summary>
        private AccessReportConverter SectionConverter
        {
            // The cast assumes AccessApplication implements IReportProvider. If it does not, this
            // throws InvalidCastException at first use.
            get { return _sectionConverter ?? (_sectionConverter = new AccessReportConverter((IReportProvider)_accessApplication, _dataBaseFile)); }
        }

        /// <summary>
        /// Cached reports/subreports rerlationships.
        /// </summary>
        private Dictionary<string, string> _cachedReportsTree;

        /// <summary>
        /// Gets cached reports/subreports relationships.
        /// </summary>
        private Dictionary<string, string> ReportsTree
        {
            // Built once per instance by opening every report in the database. Later calls see the
            // tree as it was when first read.
            get { return _cachedReportsTree ?? (_cachedReportsTree = GetReportsTree(_accessApplication)); }
        }

        /// <summary>
        /// Gets reports/subreports relationships.
        /// </summary>
        /// <param name="accessApplication">Access application.</param>
        /// <returns>Dictionary which contains name of subreport as key and name of parent report as value.</returns>
        private static Dictionary<string, string> GetReportsTree(AccessApplication accessApplication)
        {
            var reportsTree = new Dictionary<string, string>();
            var reports = GetReportList(accessApplication);
            foreach (var report in reports)
            {
                using (var reportObject = accessApplication.OpenReport(report))
                using (var controlsCollection = reportObject.OpenControlCollection())
                {
                    foreach (SubformControl control in controlsCollection.OfType<SubformControl>())
                    {
                        var subreportName = control.SourceObjectName;
                        // SourceObjectName may carry a type prefix such as "Report.Name". Only the
                        // text after the last dot is kept, and a name without a dot stays whole
                        // because IndexOf returns -1.
                        subreportName = subreportName.Substring(subreportName.LastIndexOf(".") + 1);
                        // A subreport used by several reports maps only to the first parent found,
                        // in report-list order.
                        if (!reportsTree.ContainsKey(subreportName))
                            reportsTree.Add(subreportName, report);

                    }
                }
            }
            
            return reportsTree;
        }

        /// <summary>
        /// Gets list of reports.
        /// </summary>
        /// <param name="accessApplication">Access application.</param>
        /// <returns>Names of reports.</returns>
        private static string[] GetReportList(AccessApplication accessApplication)
        {
            return accessApplication.GetReportList();
        }

        /// <summary>
        /// Checks section.
        /// </summary>
        /// <param name="report">Report to check.</param>
        /// <param name="sectionIndex">Index of section.</param>
        /// <returns>True if the section exists in the report, otherwise - false.</returns>
        private static bool IsThereSection(IReport report, Section3 sectionIndex)
        {
            ISection section = null;
            try
            {
                // OpenSection throws when the section is absent, so the exception is the "missing"
                // signal. Only the wrapper exception means false, and any other error propagates.
                section = report.OpenSection(sectionIndex);
                return true;
            }
            catch (AccessWrapper.AccessWrapperException)
            {
                return false;
            }
            finally
            {
                section?.Dispose();
            }
        }
        #endregion
        #endregion Supportive

        /// <summary>
        /// Indicates whether report is FPL.
        /// </summary>
        /// <param name="reportName">Name of report to check.</param>
        /// <param name="reportNames">Full list of reports to determine availability of subreports.</param>
        /// <returns>Indicates whether report is FPL.</returns>
        internal bool IsFpl(string reportName, string[] reportNames)
        {
            var hasSubreports = HasSubreports(reportName, reportNames);
            bool hasSingleDetailSection;
            using (var report = _accessApplication.OpenReport(reportName))
            {
                hasSingleDetailSection = HasSingleDetailSection(report);
            }
            // The subreport check runs first and may build the whole reports tree before this
            // report is opened.
            return hasSingleDetailSection && !hasSubreports;
        }

        /// <summary>
        /// Checks whether report has single detail section.
        /// </summary>
        /// <param name="report">Report to check.</param>
        /// <returns>Has report single detail section?</returns>
        private static bool HasSingleDetailSection(IReport report)
        {
            return !IsThereSection(report, Section3.GroupHeader1) &&
                   !IsThereSection(report, Section3.PageFooter) &&
                   !IsThereSection(report, Section3.PageHeader) &&
                   !IsThereSection(report, Section3.ReportFooter) &&
                   !IsThereSection(report, Section3.ReportHeader);
        }

        /// <summary>
        /// Indicates whenever report has subreports which also should be converted.
        /// </summary>
        /// <param name="reportName">Name of report.</param>
        /// <param name="reportNames">Full list of reports to determine availability of subreports.</param>
        /// <returns>Has report subreports or not.</returns>
        private bool HasSubreports(string reportName, string[] reportNames)
        {
            // A report that is itself a subreport counts as having subreports when its parent
            // is in the list. In that case its own children are never checked.
            if (ReportsTree.ContainsKey(reportName) && reportNames.Contains(ReportsTree[reportName]))
                return true;
            var result = false;
            // Otherwise the check looks for any child of this report among the requested names.
            // One match is enough.
            foreach (var key in ReportsTree.Keys)
            {
                if (ReportsTree[key] != reportName)
                    continue;
                if (reportNames.Contains(key))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks whether Access is instslled on this machine.
        /// </summary>
        /// <returns>True if Access is instslled on this machine, otherwise - false.</returns>
        public static bool IsAccessInstalled
        {
            get { return AccessApplication.IsAccessInstalled(); }
        }
    
        /// <summary>
        /// Type of report.
        /// </summary>
        public enum ReportTypes
        {
            /// <summary>
            /// Page.
            /// </summary>
            Page,

            /// <summary>
            /// Section.
            /// </summary>
            Section
        }

        private Func<int, bool> _progress;

        /// <summary>
        /// Progress event.
        /// </summary>
        public event Func<int, bool> Progress
        {
            add
            {
                Func<int, bool> previous;
                Func<int, bool> comparand;
                previous = _progress;
                do
                {
                    comparand = previous;
                    // Lock-free add: build the combined delegate and publish it only if _progress
                    // has not changed since it was read. Otherwise retry with the newer value, so
                    // concurrent subscribers are not lost.
                    Func<int, bool> value2 = (Func<int, bool>)Delegate.Combine(comparand, value);
                    previous = System.Threading.Interlocked.CompareExchange(ref _progress, value2, comparand);
                }
                while ((object)previous != comparand);
            }
            remove
            {
                Func<int, bool> previous;
                Func<int, bool> comparand;
                previous = _progress;
                do
                {
                    comparand = previous;
                    // Same compare-and-swap loop as add. Delegate.Remove drops the last matching
                    // entry and returns null when nothing remains.
                    Func<int, bool> value2 = (Func<int, bool>)Delegate.Remove(comparand, value);
                    previous = System.Threading.Interlocked.CompareExchange(ref _progress, value2, comparand);
                }
                while ((object)previous != comparand);
            }
        }
    }
}
