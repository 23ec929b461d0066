/*
 * Wraps one XAML project item for the report converter. CreateXamlFile admits only .xaml files
 * whose text ProcessContent would change, so unchanged files never enter a conversion list. Modify
 * then closes or saves the item and its child items in Visual Studio, reads the file from disk,
 * rewrites its clr-namespace references with ProcessContent and writes the result back in the
 * chosen encoding. Members that touch DTE objects check that they run on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public class XamlFile : IConvertableProjectItem, IDisposable
    {
        /// <summary>
        /// Child paths and items are captured once, in the constructor; items nested later are not
        /// seen by Modify.
        /// </summary>
        private readonly IList<string> _childFiles = new List<string>();
        private readonly IList<ProjectItem> _childItems = new List<ProjectItem>();
        private readonly Encoding _encodingToWrite;

        /// <summary>
        /// This text is swapped for NewNamespace inside each rewritten clr-namespace reference.
        /// References whose assembly has no mapping keep it.
        /// </summary>
        public const string OldNamespace = "CalroRenamics.ActiveReports";
        public const string NewNamespace = "GrapeCity.ActiveReports";

        /// <summary>
        /// Reads the whole file and runs ProcessContent on it; any difference means the file needs
        /// converting. Modify reads the file again later.
        /// </summary>
        private static bool NeedUpdate(string filePath)
        {
            string content;
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var streamReader = ARReportConverter.CreateStreamReader(stream))
            {
                content = streamReader.ReadToEnd();
            }

            var convertedContent = ProcessContent(content);
            return content != convertedContent;
        }

        private readonly string _projectItemFileName;
        private readonly ProjectItem _projectItem;

        /// <summary>
        /// Only the item's first file name is examined. A null result means the name lacks a
        /// case-insensitive .xaml suffix or the text would not change.
        /// </summary>
        public static XamlFile CreateXamlFile(ProcessingMode processingMode, ProjectItem codeItem, System.Windows.Forms.Design.IUIService uiService, Encoding encodingToWrite)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(CreateXamlFile));
            var file = codeItem.FileNames[0];
            if (!Path.GetFileName(file).EndsWith(".XAML", StringComparison.InvariantCultureIgnoreCase))
                return null;
            if (!NeedUpdate(file))
                return null;
            return new XamlFile(processingMode, codeItem, uiService, encodingToWrite);
        }

        public XamlFile(ProcessingMode processingMode, ProjectItem codeItem, System.Windows.Forms.Design.IUIService uiService, Encoding encodingToWrite)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(XamlFile));
            _projectItem = codeItem;
            _projectItemFileName = _projectItem.FileNames[0];
            _encodingToWrite = encodingToWrite;
            // Nested items are recorded so that Modify can close or save them too.
            if (_projectItem.ProjectItems != null)
            {
                foreach (ProjectItem ci in _projectItem.ProjectItems)
                {
                    _childItems.Add(ci);
                    _childFiles.Add(ci.FileNames[0]);
                }
            }
        }

        /// <summary>
        /// Holds nothing to release, so disposal does nothing.
        /// </summary>
        public void Dispose()
        {
        }

        public Project ContainingProject
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(ContainingProject));
                return _projectItem.ContainingProject;
            }
        }

        public string MainFile
        {
            get { return _projectItemFileName; }
        }

        public IList<string> ChildFiles
        {
            get { return _childFiles; }
        }

        /// <summary>
        /// An open editor is closed without saving, which discards its unsaved edits so they cannot
        /// later overwrite the rewritten file. An unopened but unsaved item is saved first, so the
        /// disk holds its latest text. Returns true whenever no exception escapes.
        /// </summary>
        bool IConvertableProjectItem.Modify(IConvertationContext context)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(IConvertableProjectItem.Modify));
            if (_projectItem.Document != null)
                _projectItem.Document.Close(vsSaveChanges.vsSaveChangesNo);
            else if (!_projectItem.Saved)
                _projectItem.Save(String.Empty);

            string content;
            using (var stream = new FileStream(_projectItemFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var streamReader = ARReportConverter.CreateStreamReader(stream))
            {
                content = streamReader.ReadToEnd();
            }

            content = ProcessContent(content);

            // FileMode.Create truncates the file, so shorter converted text leaves no trailing
            // remnants of the old content.
            using (var stream = new FileStream(_projectItemFileName, FileMode.Create, FileAccess.Write, FileShare.Read))
            using (var sw = new StreamWriter(stream, _encodingToWrite))
            {
                sw.Write(content);
            }

            // After the write, child items get the same close-or-save treatment.
            foreach (ProjectItem item in _childItems)
            {
                if (item.Document != null)
                    item.Document.Close(vsSaveChanges.vsSaveChangesNo);
                else if (!item.Saved)
                    item.Save(String.Empty);
            }
            return true;
        }

        public override string ToString()
        {
            return _projectItemFileName;
        }

        public string GetDisplayName()
        {
            return _projectItemFileName;
        }

        /// <summary>
        /// Never skippable: a XAML file that needs changes is always converted.
        /// </summary>
        public bool CanBeSkipped
        {
            get { return false; }
        }

        /// <summary>
        /// Each match is a clr-namespace reference with an assembly part, both made of letters,
        /// digits, underscores and dots, ending at the closing quote. A reference is rewritten only
        /// when MapAssembly returns a non-empty name; OldNamespace then becomes NewNamespace and
        /// the assembly name is replaced. For example, if MapAssembly maps A to B, a reference to
        /// namespace OldNamespace.X in assembly A becomes NewNamespace.X in assembly B.
        /// </summary>
        public static string ProcessContent(string content)
        {
            Regex regex = new Regex(@"clr-namespace:(?<namespace>[A-Za-z0-9\_\.]*?);assembly=(?<assembly>[A-Za-z0-9\_\.]*?)(?:\x22)");
            var matches = regex.Matches(content);
            foreach (Match match in matches)
            {
                if (match.Success)
                {
                    var @namespace = match.Result("${namespace}");
                    if (!string.IsNullOrEmpty(@namespace))
                    {
                        var assemblyName = match.Result("${assembly}");
                        if (!string.IsNullOrEmpty(assemblyName))
                        {
                            var newAssemblyName = ConvertProjectTask.MapAssembly(assemblyName);
                            if (!string.IsNullOrEmpty(newAssemblyName))
                            {
                                var oldreference = match.ToString();
                                var newReference = oldreference.Replace(OldNamespace, NewNamespace).Replace(@"ssembly=" + assemblyName, @"ssembly=" + newAssemblyName);
                                // Replace changes every identical reference in the text at once,
                                // so a repeated match later finds nothing left to replace.
                                content = content.Replace(oldreference, newReference);
                            }
                        }
                    }
                }
            }
            return content;

        }
    }
}
