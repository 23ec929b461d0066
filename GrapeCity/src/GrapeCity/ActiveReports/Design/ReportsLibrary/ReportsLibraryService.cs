/*
 * Collects report files from disk into an in-memory ReportLibrary that the designer uses as its
 * reports library. Both interface entry points end in LoadFromFile: LoadReport takes one absolute
 * path or file URI to an existing file, and LoadFromFolder walks a directory tree depth-first.
 * LoadFromFile wraps only .rdl and .rdlx files as PageReport and stores each under its file name.
 * Exceptions raised while a report is built go to the optional callback instead of propagating.
 * Clear empties the library.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ReportsLibrary
{
    /// <summary>
    /// Represents a mechanism to import reports and parts from ActiveReports Library to a report
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ReportsLibraryService : IReportsLibraryService
    {
        private readonly ReportLibrary _library;
        private readonly Action<Exception> _exceptionHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportsLibraryService"/> class
        /// </summary>
        /// <param name="exceptionHandler">Callback to handle exceptions</param>
        public ReportsLibraryService(Action<Exception> exceptionHandler = null)
        {
            // A no-op default means _exceptionHandler is never null, so LoadFromFile can call it
            // without a check.
            _exceptionHandler = exceptionHandler ?? (_ => { });
            _library = new ReportLibrary();
        }

        internal ReportLibrary Library => _library;

        /// <summary>
        /// Gets the default path for ActiveReports Library reports
        /// </summary>
        public static string DefaultReportsPath
        {
            // The Personal special folder is the user's documents folder, so the result is that
            // folder plus "ActiveReports Library".
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ActiveReports Library"); }
        }

        void IReportsLibraryService.LoadReport(string path)
        {
            Uri uri;
            // An absolute local path such as C:\r\a.rdlx also parses as a file URI, so plain paths
            // are accepted. Relative paths, other schemes and missing files return silently.
            if (!Uri.TryCreate(path, UriKind.Absolute, out uri)
                || uri.Scheme != Uri.UriSchemeFile
                || !File.Exists(uri.LocalPath))
                return;

            LoadFromFile(new FileInfo(uri.LocalPath));
        }

        internal void LoadFromFile(FileInfo file)
        {
            try
            {
                // FileInfo.Extension keeps the dot, for example ".RDLX", and IsRdlxReport matches
                // it case-insensitively.
                if (IsRdlxReport(file.Extension))
                    AddReport(new PageReport(file), file.Name);
            }
            catch (Exception ex)
            {
                // A file that fails to load is reported and then skipped. The method returns
                // normally, so a folder scan goes on to the next file.
                _exceptionHandler(ex);
            }
        }

        internal void AddReport(PageReport pageReport, string reportName)
        {
            _library.AddReport(pageReport, reportName);
        }

        void IReportsLibraryService.Clear()
        {
            _library.Clear();
        }

        void IReportsLibraryService.LoadFromFolder(string path)
        {
            if (!Directory.Exists(path))
                return;

            LoadFromFolder(new DirectoryInfo(path));
        }

        private void LoadFromFolder(DirectoryInfo directory)
        {
            if (!directory.Exists)
                return;
            FileInfo[] files;
            try
            {
                // A directory that cannot be listed is skipped rather than ending the whole scan.
                files = directory.GetFiles();
            }
            catch (UnauthorizedAccessException)
            {
                return;
            }
            foreach (var file in files.Where(
                fileInfo => IsRdlxReport(fileInfo.Extension)
                            	  || fileInfo.Extension.Equals(".rpx", StringComparison.InvariantCultureIgnoreCase)))
            {
                try
                {
                    LoadFromFile(file);
                }
                catch (UnauthorizedAccessException)
                {
                    return;
                }
            }
            // Subdirectories are visited after this directory's own files, recursing depth-first.
            foreach (var directoryInfo in directory.GetDirectories())
            {
                LoadFromFolder(directoryInfo);
            }
        }

        private SectionReport LoadSectionReportFromFile(FileInfo path)
        {
            var report = new SectionReport();
            using (var reader = new XmlTextReader(path.OpenRead()))
            {
                report.LoadLayout(reader);
            }
            return report;
        }

        internal static bool IsRdlxReport(string extension)
        {
            // Path.GetExtension lets callers pass either a bare extension or a file name. Both
            // ".rdl" and "a.RDL" yield an extension that matches, while ".rdlx.bak" does not.
            return new[] { ".rdl", ".rdlx" }.Contains(Path.GetExtension(extension), StringComparer.InvariantCultureIgnoreCase);
        }
    }
}
