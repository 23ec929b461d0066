using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    /// <summary>
    /// Provides storing recently accessed rpx/rdlx-json/rdlx/rpl/rdl/page rpx/section rpx files.
    /// </summary>
    internal static class RecentFilesManager
    {
        private const int maxSavedCount = 30; // Maximum count of saved recently opened files.

        /// <summary>
        /// Occurs after recent files was changed.
        /// </summary>
        public static Action RecentFilesChanged;

        /// <summary>
        /// Reads the recently opened files stored in the designer settings and creates an instance of <see cref="RecentFile"/> class for each of them.
        /// </summary>
        /// <returns>List of <see cref="RecentFile"/> objects with names of recent rpx/rdlx-json/rdlx/rpl/rdl/page rpx/section rpx files.</returns>
        public static List<RecentFile> GetRecentFilesNames()
        {
            // Each stored entry has the form "path,ReportType". The type is taken after the last
            // comma, so a path that itself contains commas is rebuilt by joining every part but
            // the last.
            var recentFiles = new List<RecentFile>();
            var list = DesignerForm.Instance.SessionManager.Settings.RecentFiles;
            if (list != null && list.Count > 0)
            {
                foreach (string name in list)
                {
                    List<string> splittedRecentFileName = name.Split(',').ToList();
                    // An entry without any comma is skipped and never shows up in the returned
                    // list.
                    if (splittedRecentFileName.Count >= 2)
                    {
                        string filePath = string.Join(",", splittedRecentFileName.Take(splittedRecentFileName.Count - 1));
                        DesignerReportType designerReportType;
                        switch (splittedRecentFileName[splittedRecentFileName.Count - 1])
                        {
                            case nameof(DesignerReportType.Page):
                                designerReportType = DesignerReportType.Page;
                                break;
                            case nameof(DesignerReportType.Section):
                                designerReportType = DesignerReportType.Section;
                                break;
                            // Any suffix other than Page or Section, an unknown or misspelled one
                            // included, is read back as Rdl.
                            default:
                                designerReportType = DesignerReportType.Rdl;
                                break;
                        }
                        recentFiles.Add(new RecentFile(filePath, designerReportType));
                    }
                }
            }
            return recentFiles;
        }

        /// <summary>
        /// Saves <paramref name="recentFile"/> passed in parameter to the list of recent opened files with its report type saved in a comma-separated way.
        /// </summary>
        /// <param name="recentFile">The rpx/rdlx-json/rdlx/rpl/rdl/page rpx/section rpx file and its report type.</param>
        public static void AddToRecentFiles(RecentFile recentFile)
        {
            var sessionManager = DesignerForm.Instance.SessionManager;

            if (sessionManager.Settings.RecentFiles == null)
            {
                sessionManager.Settings.RecentFiles = new StringCollection();
            }
            var recentFiles = sessionManager.Settings.RecentFiles;

            // The entry is written as "path,ReportType" so that GetRecentFilesNames can split it
            // again on the last comma.
            var item = recentFile.filePath + "," + recentFile.reportType.ToString();
            // Re-adding an existing entry moves it to the end, so the newest file is always last
            // and no entry appears twice.
            if (recentFiles.Contains(item))
            {
                recentFiles.RemoveAt(recentFiles.IndexOf(item));
            }
            recentFiles.Add(item);
            // Only one item is added per call, so dropping the first, oldest entry is enough to
            // keep at most 30.
            if (recentFiles.Count > maxSavedCount)
            {
                recentFiles.RemoveAt(0);
            }
            sessionManager.SaveSettings();
            RecentFilesChanged?.Invoke();
        }
    }
}
