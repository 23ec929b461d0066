/*
 * Keeps a most-recent-last list of opened reports in the designer session settings. Each entry is
 * stored as the file path, a comma and the report type name. AddToRecentFiles writes,
 * deduplicates, trims, saves and notifies, and GetRecentFilesNames parses the entries back into
 * RecentFile values in stored order.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Advanced;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    internal struct RecentFile
    {
        public string filePath;
        public DesignerReportType reportType;
        
        public RecentFile(string path, DesignerReportType type)
        {
            this.filePath = path;
            this.reportType = type;
        }
    }

    internal static class RecentFilesManager
    {
        /// <summary>
        /// Upper bound on stored entries; adding one past it drops the oldest.
        /// </summary>
        private const int maxSavedCount = 30;

        /// <summary>
        /// Invoked without arguments after every add; null when nothing is subscribed.
        /// </summary>
        public static System.Action RecentFilesChanged;

        public static List<RecentFile> GetRecentFilesNames()
        {
            DesignerReportType type;
            List<RecentFile> result = new List<RecentFile>();
            var items = DesignerForm.Instance.SessionManager.Settings.RecentFiles;
            if (items != null && items.Count > 0)
            {
                foreach (string item in items)
                {
                    // Paths may contain commas, so only the last piece is taken as the type and
                    // the rest are joined back: a,b.rdlx,Page gives path a,b.rdlx and type Page.
                    List<string> info = item.Split(',').ToList();
                    // An entry without any comma has no type and is skipped.
                    if (info.Count < 2)
                        continue;

                    switch (info[info.Count - 1])
                    {
                        case "Page":
                            type = DesignerReportType.Page;
                            break;
                        case "Section":
                            type = DesignerReportType.Section;
                            break;
                        default:
                            // The other report types are stored by their names too (AddToRecentFiles);
                            // a name this version does not know skips the entry.
                            if (!System.Enum.TryParse(info[info.Count - 1], out type))
                                continue;
                            break;
                    }
                    result.Add(new RecentFile(string.Join(",", info.Take(info.Count - 1)), type));
                }
            }
            return result;
        }

        public static void AddToRecentFiles(RecentFile currentFile)
        {
            var sessionManager = DesignerForm.Instance.SessionManager;
            if (sessionManager.Settings.RecentFiles == null)
                sessionManager.Settings.RecentFiles = new System.Collections.Specialized.StringCollection();
            var items = sessionManager.Settings.RecentFiles;
            // The enum name written here is what the parser matches against.
            string fileInfo = currentFile.filePath + "," + currentFile.reportType.ToString();
            // Removing an identical entry before adding moves a reopened file to the end instead
            // of listing it twice. The match includes the type, so the same path with another type
            // stays as a separate entry.
            if (items.Contains(fileInfo))
                items.RemoveAt(items.IndexOf(fileInfo));
            items.Add(fileInfo);
            // Each add grows the list by one, so dropping one item from the front keeps a list
            // that was within the cap at the cap.
            if (items.Count > maxSavedCount)
                items.RemoveAt(0);

            sessionManager.SaveSettings();

            if (RecentFilesChanged != null)
                RecentFilesChanged();
        }
    }
}
