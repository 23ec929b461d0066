/*
 * Handles a web service project item that conversion either deletes or leaves in place; the item's
 * own content is never read or rewritten. Modify starts from a default service file name and
 * replaces it with the last segment of an accessPoint found in the project's web.config. It then
 * deletes the main file when the file's path contains that name. Dispose does nothing, and
 * ChildFiles is a new empty list on each read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public class AsmxFile : IConvertableProjectItem, IDisposable
    {
        private readonly string _mainFilePath;
        private readonly string _projectName;
        private readonly string _projectFilePath;
        private readonly string _projectKind;
        private readonly ProcessingMode _processingMode;

        public AsmxFile(ProcessingMode processingMode, string mainFilePath, string projectName, string projectFilePath, string projectKind)
        {
            _processingMode = processingMode;
            _mainFilePath = mainFilePath;
            _projectName = projectName;
            _projectFilePath = projectFilePath;
            _projectKind = projectKind;
        }

        public void Dispose()
        {
        }

        public string ProjectName => _projectName;

        public string ProjectFilePath => _projectFilePath;

        public string ProjectKind => _projectKind;

        public string MainFile => _mainFilePath;

        public IList<string> ChildFiles => new List<string>();

        /// <summary>
        /// The item can be skipped in every mode except full update.
        /// </summary>
        public bool CanBeSkipped => _processingMode != ProcessingMode.FullUpdate;

        public string GetDisplayName()
        {
            return _mainFilePath;
        }

        public override string ToString()
        {
            return _mainFilePath;
        }

        public bool Modify(IConversionContext context, CancellationToken ct = default)
        {
            var projectWebService = "ActiveReports.ReportService.asmx";
            var projDir = _projectFilePath != null ? Path.GetDirectoryName(_projectFilePath) : null;
            if (projDir != null)
            {
                var configFile = Path.Combine(projDir, "web.config");
                if (File.Exists(configFile))
                {
                    // A malformed web.config makes XDocument.Load throw, so Modify fails instead
                    // of returning.
                    var doc = XDocument.Load(configFile);
                    // Only the first WebService element whose parent's local name contains
                    // ActiveReports counts. If that element has no accessPoint, FirstOrDefault
                    // yields null and the default name stays.
                    var endpoint = doc.Descendants("WebService")
                        .Where(x => x.Parent?.Name.LocalName.Contains("ActiveReports") ?? false)
                        .Select(x => x.Attribute("accessPoint")).FirstOrDefault();

                    if (endpoint != null)
                        projectWebService = endpoint.Value.Split('/').Last();
                }
            }

            // The length check keeps an empty name, which every path contains, from deleting the
            // file.
            if (_mainFilePath != null && projectWebService.Length > 0 && _mainFilePath.Contains(projectWebService))
            {
                File.Delete(_mainFilePath);
            }
            
            return true;
        }
    }
}
