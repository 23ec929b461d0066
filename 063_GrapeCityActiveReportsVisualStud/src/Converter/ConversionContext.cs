/*
 * Holds per-run conversion state and a configuration-file project item. ConversionContext carries
 * the output encoding, forwards errors and messages to the UI service, raises completion and
 * target-framework events, and keeps one CodeProcessor per registered project name.
 * ActiveReportsConfigurationFile represents an ActiveReports.config file. Its Modify reads the
 * file, passes the text through ConfigProcessor.ModifyConfig, and writes the result back to the
 * same path.
 */
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public class ConversionContext : IConversionContext
    {
        private readonly IConverterUIService _uiService;

        public Encoding EncodingToWrite { get; private set; }

        public event EventHandler ConversionCompleting;

        public event EventHandler<TargetFrameworkUpdatedEventArgs> OnTargetFrameworkUpdated;

        /// <summary>
        /// Maps each project name to the CodeProcessor created when that project was registered.
        /// Names are compared with the default case-sensitive string comparer.
        /// </summary>
        private readonly Dictionary<string, CodeProcessor> _processedProjects = new Dictionary<string, CodeProcessor>();

        public ConversionContext(Encoding encodingToWrite, IConverterUIService uiService)
        {
            EncodingToWrite = encodingToWrite;
            _uiService = uiService;
        }

        /// <summary>
        /// Creates a fresh CodeProcessor for the name; registering the same name twice throws
        /// ArgumentException from Dictionary.Add.
        /// </summary>
        public void RegisterProcessedProject(string projectName, HashSet<Assembly> assemblies)
        {
            _processedProjects.Add(projectName, new CodeProcessor());
        }

        public bool IsReportProcessed(string projectName)
        {
            return _processedProjects.ContainsKey(projectName);
        }

        /// <summary>
        /// Returns null for a project that was never registered.
        /// </summary>
        public CodeProcessor FindCodeProcessor(string projectName)
        {
            _processedProjects.TryGetValue(projectName, out var result);
            return result;
        }

        public void ShowError(string message)
        {
            _uiService.ShowError(message);
        }

        public void ShowMessage(string message, string caption)
        {
            _uiService.ShowMessage(message, caption);
        }

        public void Complete()
        {
            // Handlers receive null event arguments; when there are no subscribers, nothing
            // happens.
            ConversionCompleting?.Invoke(this, null);
        }

        public void UpdateFramework(TargetFrameworkUpdatedEventArgs e)
        {
            OnTargetFrameworkUpdated?.Invoke(this, e);
        }
    }
    public class ActiveReportsConfigurationFile : IConvertableProjectItem, IDisposable
    {
        private readonly string _filePath;
        private readonly string _projectName;
        private readonly string _projectFilePath;
        private readonly string _projectKind;
        private readonly IList<string> _childFiles;
        private readonly Encoding _encodingToWrite;

        /// <summary>
        /// Creates an item only for a file named ActiveReports.config, compared ordinally and
        /// ignoring case. Any other file name returns null, so callers must check the result.
        /// </summary>
        public static ActiveReportsConfigurationFile TryCreate(string filePath, string projectName,
            string projectFilePath, string projectKind, IList<string> childFiles, Encoding encodingToWrite)
        {
            var fileName = System.IO.Path.GetFileName(filePath);

            if (!fileName.Equals("ActiveReports.config", StringComparison.OrdinalIgnoreCase))
                return null;

            return new ActiveReportsConfigurationFile(filePath, projectName, projectFilePath, projectKind, childFiles, encodingToWrite);
        }

        public ActiveReportsConfigurationFile(string filePath, string projectName,
            string projectFilePath, string projectKind, IList<string> childFiles, Encoding encodingToWrite)
        {
            _filePath = filePath;
            _projectName = projectName;
            _projectFilePath = projectFilePath;
            _projectKind = projectKind;
            _childFiles = childFiles;
            _encodingToWrite = encodingToWrite;
        }

        public void Dispose()
        {
        }

        public string GetDisplayName()
        {
            return _filePath;
        }

        /// <summary>
        /// Never skippable, whatever mode the caller is in.
        /// </summary>
        public bool CanBeSkipped => false;

        public string ProjectName => _projectName;

        public string ProjectFilePath => _projectFilePath;

        public string ProjectKind => _projectKind;

        public string MainFile => _filePath;

        public IList<string> ChildFiles => _childFiles;

        /// <summary>
        /// The text is read in full and its stream closed before writing, because the write reopens
        /// the same path with FileMode.Create. Returns true whenever no exception is thrown.
        /// </summary>
        public bool Modify(IConversionContext context, CancellationToken ct = default)
        {
            var configText = ReadContent();

            var newConfigContent = ConfigProcessor.ModifyConfig(configText);

            WriteContent(newConfigContent);

            return true;
        }

        protected virtual string ReadContent()
        {
            using (var fileStream = new System.IO.FileStream(_filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            using (var streamReader = CreateStreamReader(fileStream, _encodingToWrite))
            {
                return streamReader.ReadToEnd();
            }
        }

        protected virtual void WriteContent(string content)
        {
            // FileMode.Create truncates the existing file. StreamWriter writes the encoding's
            // preamble, so an encoding that has a BOM puts one back at the start.
            using (var fileStream = new System.IO.FileStream(_filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
            using (var streamWriter = new System.IO.StreamWriter(fileStream, _encodingToWrite))
            {
                streamWriter.Write(content);
            }
        }

        public override string ToString()
        {
            return _filePath;
        }

        private static System.IO.StreamReader CreateStreamReader(System.IO.Stream file, Encoding encoding)
        {
            if (encoding != null)
            {
                // With an explicit encoding, BOM detection is on only when that encoding has a
                // preamble. For example, new UTF8Encoding(false) has none, so BOM bytes in the
                // file do not switch the decoder.
                var isNeedBom = encoding.GetPreamble().Length > 0;
                return new System.IO.StreamReader(file, detectEncodingFromByteOrderMarks: isNeedBom, encoding: encoding);
            }

            // With no encoding given, a file with a BOM is read with detection enabled, so a
            // UTF-16 or UTF-32 BOM still selects its own decoder.
            if (Tools.EncodingHelper.IsFileBOMExist(file))
                return new System.IO.StreamReader(file, Encoding.UTF8, detectEncodingFromByteOrderMarks: true);

            Tools.EncodingHelper.IsUTF8Encoding(file);

            // Otherwise the file is decoded as UTF-8 with BOM detection turned off.
            return new System.IO.StreamReader(file, new UTF8Encoding(false), false);
        }
    }
}
