/*
 * Writes rendered output to files in one directory, named from a common prefix. A render asks for
 * one primary file and any number of secondary files; each request returns a FileStreamInfo that
 * opens its file lazily when OpenStream is called. OverwriteOutputFile decides how names are
 * chosen: GetFile builds a fixed name and opens it truncating, while GetUniqueFile probes the disk
 * for a name not yet taken. CleanUpOnError closes and deletes every file the provider has handed
 * out.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace GrapeCity.ActiveReports.Rendering.IO
{
    /// <summary>
    /// The provider used to create file streams
    /// </summary>
    public class FileStreamProvider : StreamProvider
    {
        private FileStreamInfo _primaryStream;
        private readonly List<FileStreamInfo> _secondaryStreams;
        private readonly DirectoryInfo _baseOutputDirectory;
        private readonly string _outputFileNamePrefix;

        /// <summary>
        /// Base constructor
        /// </summary>
        public FileStreamProvider(DirectoryInfo baseOutputDirectory, string outputFileNamePrefix)
        {
            if (baseOutputDirectory == null)
            {
                throw new ArgumentNullException(nameof(baseOutputDirectory));
            }

            // A null prefix becomes empty, so names are built from the extension, or from the
            // relative name for secondary files.
            if (outputFileNamePrefix == null)
            {
                outputFileNamePrefix = string.Empty;
            }

            _outputFileNamePrefix = outputFileNamePrefix;
            _baseOutputDirectory = baseOutputDirectory;
            _primaryStream = null;
            _secondaryStreams = new List<FileStreamInfo>();
        }

        /// <summary>
        /// Returns or sets the value indicating whether the output file must be overwritten or unique name generated
        /// </summary>
        public bool OverwriteOutputFile { get; set; }

        /// <summary>
        /// Creates a new file with the generated name
        /// </summary>
        public override StreamInfo CreatePrimaryStream(string mimeType, string fileExtension)
        {
            if (string.IsNullOrEmpty(fileExtension))
            {
                throw new InvalidOperationException("A file extension has not been specified.");
            }

            // Only one primary file is allowed per provider; a second request throws instead of
            // replacing the first.
            if (_primaryStream != null)
            {
                throw new InvalidOperationException("primary stream already created.");
            }

            // OverwriteOutputFile is read on each call, so changing it between calls changes how
            // later files are named and opened.
            var fsi = new FileStreamInfo(
                OverwriteOutputFile ? GetFile(fileExtension, OutputFileNamePrefix) : GetUniqueFile(mimeType, fileExtension, OutputFileNamePrefix),
                mimeType, OverwriteOutputFile);
            _primaryStream = fsi;
            return fsi;
        }

        /// <summary>
        /// Creates a new secondary file, in the same directory, with the given relative
        /// name.
        /// </summary>
        public override StreamInfo CreateSecondaryStream(string relativeName,
            string mimeType, string fileExtension)
        {
            if (relativeName == null)
            {
                relativeName = string.Empty;
            }

            if (string.IsNullOrEmpty(fileExtension))
            {
                throw new InvalidOperationException("A file extension has not been specified.");
            }

            // Secondary names are the prefix directly followed by the relative name. For example,
            // prefix "report" and relative name "img1" with extension "png" give "reportimg1.png",
            // or a numbered variant of it when not overwriting.
            var fsi = new FileStreamInfo(
                OverwriteOutputFile ? GetFile(fileExtension, OutputFileNamePrefix + relativeName) : GetUniqueFile(mimeType, fileExtension, OutputFileNamePrefix + relativeName),
                mimeType, OverwriteOutputFile);
            _secondaryStreams.Add(fsi);
            return fsi;
        }

        /// <summary>
        /// Returns the primary stream info
        /// </summary>
        public override StreamInfo GetPrimaryStream()
        {
            return _primaryStream;
        }

        /// <summary>
        /// Returns an array of all secondary streams currently present in this provider
        /// </summary>
        public override StreamInfo[] GetSecondaryStreams()
        {
            return _secondaryStreams.ToArray();
        }

        /// <summary>
        /// Called by subclasses to generate a file name from the mime type and file extension
        /// </summary>
        protected virtual FileInfo GetUniqueFile(string mimeType, string fileExtension, string prefix)
        {
            // The extension is given a leading dot so it can be compared with Path.GetExtension
            // results, which include the dot.
            if (!fileExtension.StartsWith("."))
            {
                fileExtension = "." + fileExtension;
            }

            // The comparison is case-sensitive. Prefix "Report.PDF" with extension "pdf" keeps its
            // own extension and becomes "Report.PDF.pdf". When the extensions match,
            // GetFileNameWithoutExtension also drops any directory part of the prefix.
            if (System.IO.Path.GetExtension(prefix) == fileExtension)
            {
                prefix = System.IO.Path.GetFileNameWithoutExtension(prefix);
            }

            string fileName = prefix + fileExtension;
            string prefixFileName = System.IO.Path.Combine(BaseOutputDirectory.FullName, fileName);
            if (!File.Exists(prefixFileName))
            {
                return new FileInfo(prefixFileName);
            }

            // With prefix "report" and extension ".pdf", the names tried are report.pdf, then
            // report_00.pdf up to report_99.pdf, and only then a timestamp name.
            const int MaxTries = 100;
            for (int i = 0; i < MaxTries; ++i)
            {
                fileName = $"{prefix}_{i:d2}{fileExtension}";
                fileName = System.IO.Path.Combine(BaseOutputDirectory.FullName, fileName);
                if (!File.Exists(fileName))
                {
                    return new FileInfo(fileName);
                }
            }

            bool unique;
            do
            {
                // The hex form of the current tick count is appended with no separator. Here
                // "unique" is true while the candidate exists, and spinning between tries lets the
                // tick count move on before the next name is built.
                string suffix = DateTime.Now.Ticks.ToString("x", CultureInfo.InvariantCulture);
                fileName = prefix + suffix + fileExtension;
                fileName = System.IO.Path.Combine(BaseOutputDirectory.FullName, fileName);
                unique = File.Exists(fileName);
                if (unique)
                {
                    Thread.SpinWait(1000000);
                }
            } while (unique);

            return new FileInfo(fileName);
        }

        /// <summary>
        /// Builds the fixed name without checking the disk. The extension is added only when the
        /// prefix does not already end with it, so "report.pdf" and "report" both give report.pdf.
        /// </summary>
        private FileInfo GetFile(string fileExtension, string prefix)
        {
            if (!fileExtension.StartsWith("."))
            {
                fileExtension = "." + fileExtension;
            }

            string fileName = prefix;
            if (System.IO.Path.GetExtension(prefix) != fileExtension)
            {
                fileName += fileExtension;
            }

            return new FileInfo(System.IO.Path.Combine(BaseOutputDirectory.FullName, fileName));
        }

        /// <summary>
        /// Clean up
        /// </summary>
        public override void CleanUpOnError()
        {
            // Every handed-out file is closed and deleted, including files that were never opened.
            if (_primaryStream != null)
            {
                _primaryStream.CleanUp();
            }
            foreach (FileStreamInfo fsi in _secondaryStreams)
            {
                if (fsi != null)
                {
                    fsi.CleanUp();
                }
            }
            base.CleanUpOnError();
        }

        /// <summary>
        /// The base output directory path
        /// </summary>
        protected DirectoryInfo BaseOutputDirectory
        {
            get { return _baseOutputDirectory; }
        }

        /// <summary>
        /// Returns the output file name prefix for report item images
        /// </summary>
        protected string OutputFileNamePrefix
        {
            get { return _outputFileNamePrefix; }
        }

        /// <summary>
        /// Represents an instance
        /// </summary>
        private sealed class FileStreamInfo : StreamInfo
        {
            /// <summary>
            /// The name is fixed at construction; the stream exists only after OpenStream.
            /// </summary>
            private readonly FileInfo _file;
            private readonly bool _overwrite;
            private FileStream _stream;
            public FileStreamInfo(FileInfo fileInfo, string mimeType, bool overwrite)
                : base(new Uri(fileInfo.FullName), mimeType)
            {
                if (fileInfo == null)
                {
                    throw new ArgumentNullException(nameof(fileInfo));
                }

                _file = fileInfo;
                _overwrite = overwrite;
            }

            public override Stream OpenStream()
            {
                // Overwrite mode truncates any existing file. Otherwise an existing file is opened
                // and its content kept, and the name was chosen so that it usually did not exist.
                // Each call opens a new FileStream, and only the latest one is kept for CleanUp.
                _stream = _file.Open(_overwrite ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.ReadWrite);
                return _stream;
            }

            internal void CleanUp()
            {
                if (_stream != null)
                {
                    _stream.Close();
                }
                _file.Delete();
            }
        }

    }
}
