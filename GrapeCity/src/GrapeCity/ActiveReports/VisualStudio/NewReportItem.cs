/*
 * Rewrites a newly added report file with the report's serialized layout, then stores its path in
 * one static field that all callers share. A later IsNewReport call for that same path returns
 * true once and clears the mark. Only the most recent path is kept.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal sealed class NewReportItem
    {
        private static string _reportFileName = string.Empty;

        public static void UpdateReportFileName(string fileName)
        {
            _reportFileName = fileName;
        }

        public static bool IsNewReport(string fileName)
        {
            // The comparison ignores case, and a blank or whitespace name never matches, even
            // while the stored value is empty.
            var result = !string.IsNullOrWhiteSpace(fileName) && string.Equals(fileName, _reportFileName, StringComparison.OrdinalIgnoreCase);
            if (result)
                _reportFileName = string.Empty;
            return result;
        }

        internal static void UpdateEmptyReport(EnvDTE.ProjectItem projectItem, object report) {
            var fileName = projectItem.FileNames[0];
            if (!File.Exists(fileName)) {
                return;
            }
            // File.Create truncates the existing file. CloseOutput is false, so the XmlWriter
            // leaves the stream for this outer using to close.
            using (var xmlFile = File.Create(fileName)) {
                var settings = new XmlWriterSettings { Encoding = Encoding.UTF8, CloseOutput = false };
                using (var xmlWriter = XmlWriter.Create(xmlFile, settings)) {
                    if (report is PageReport pageReport) {
                        if (pageReport.Report.IsFixedPageReport) {
                            pageReport.Report.Downgrade();
                        }
                        pageReport.Save(xmlWriter);
                    }
                    else if (report is SectionReport sectionReport) {
                        sectionReport.SaveLayout(xmlWriter);
                    }
                }
            }
            UpdateReportFileName(fileName);
        }
    }
}
