/*
 * Converts XAML project items by rewriting clr-namespace mappings whose assembly has a
 * replacement, swapping the old namespace prefix for the new one in the same step. CreateXamlFile
 * filters project items so that only .xaml files whose text ProcessContent would change become
 * XamlFile instances. Modify runs on the UI thread through the IConvertableProjectItem interface.
 * It first flushes or closes the editor copy, then reads the file, rewrites it and writes it back
 * in the encoding given at construction. Nested project items are recorded as child files and are
 * only saved or closed, never rewritten.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms.Design;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public class XamlFile : IConvertableProjectItem
    {
        #region Fields (5) 

        private readonly string _projectItemFileName;
        private readonly ProjectItem _projectItem;
        private readonly IList<string> _childFiles;
        private readonly IList<ProjectItem> _childItems;
        private readonly Encoding _encodingToWrite;

        public const string OldNamespace = "CalroRenamics.ActiveReports";
        public const string NewNamespace = "GrapeCity.ActiveReports";

        #endregion Fields 

        #region Methods 

        // Public Methods (2)

        public static XamlFile CreateXamlFile(ProcessingMode processingMode, ProjectItem codeItem, IUIService uiService, Encoding encodingToWrite)
        {
            ThreadHelper.ThrowIfNotOnUIThread("CreateXamlFile");

            // Only the item's first file name is inspected, and the extension check ignores case,
            // so Page.XAML and page.xaml both pass.
            string fileName = codeItem.FileNames[0];
            if (!Path.GetFileName(fileName).EndsWith(".XAML", StringComparison.InvariantCultureIgnoreCase))
                return null;
            // Reads the whole file to decide. An item with nothing to remap yields null, just like
            // a non-XAML item, so callers get null in both cases.
            if (NeedUpdate(fileName))
                return new XamlFile(processingMode, codeItem, uiService, encodingToWrite);
            return null;
        }

        /// <summary>
        /// Rewrites each clr-namespace;assembly= mapping whose assembly has a replacement. For
        /// example "clr-namespace:CalroRenamics.ActiveReports.X;assembly=A"" becomes
        /// "clr-namespace:GrapeCity.ActiveReports.X;assembly=B"" when A maps to B.
        /// </summary>
        public static string ProcessContent(string content)
        {
            // In this verbatim pattern "" is a single double quote. A mapping therefore matches
            // only when the assembly name is followed directly by the closing quote; a mapping
            // with more text after the assembly, or in single quotes, is left alone.
            Regex clrNamespaceRegex = new Regex(@"clr-namespace:(?<namespace>[A-Za-z0-9_\.]*?);assembly=(?<assembly>[A-Za-z0-9_\.]*?)(?:"")");
            // Matches come from the original string, so reassigning content below does not change
            // the set being iterated.
            foreach(Match match in clrNamespaceRegex.Matches(content))
            {
                if(match.Success && !string.IsNullOrEmpty(match.Result("${namespace}")))
                {
                    string fromAssembly = match.Result("${assembly}");
                    if (!string.IsNullOrEmpty(fromAssembly))
                    {
                        // A null or empty result from MapAssembly means there is no replacement,
                        // and the mapping is kept as it is.
                        string toAssembly = ConvertProjectTask.MapAssembly(fromAssembly);
                        if (!string.IsNullOrEmpty(toAssembly))
                        {
                            string oldMatchValue = match.ToString();
                            // The namespace prefix is replaced only inside the matched text; a
                            // mapping whose namespace lacks OldNamespace only has its assembly
                            // changed.
                            string newMatchValue = oldMatchValue.Replace(OldNamespace, NewNamespace).Replace("ssembly=" + fromAssembly, "ssembly=" + toAssembly);
                            // Replaces every copy of the matched text in the file at once, so a
                            // later identical match finds nothing left to replace.
                            content = content.Replace(oldMatchValue, newMatchValue);
                        }
                    }
                }
            }
            return content;
        }

        public EnvDTE.Project ContainingProject
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread("ContainingProject");

                return _projectItem.ContainingProject;
            }
        }

        public void Dispose()
        {
        }

        public IList<string> ChildFiles
        {
            get { return _childFiles; }
        }

        public string MainFile
        {
            get { return _projectItemFileName; }
        }

        // Public Constructors (1)
        public XamlFile(ProcessingMode processingMode, ProjectItem codeItem, IUIService uiService, Encoding encodingToWrite)
        {
            ThreadHelper.ThrowIfNotOnUIThread(".ctor");

            _projectItem = codeItem;
            _projectItemFileName = _projectItem.FileNames[0];
            _encodingToWrite = encodingToWrite;

            // Items nested under this one are captured once here. ChildFiles keeps their first
            // file names, and _childItems keeps the items themselves so Modify can save or close
            // them.
            _childFiles = new List<string>();
            _childItems = new List<ProjectItem>();
            if (_projectItem.ProjectItems != null)
                foreach (ProjectItem childItem in _projectItem.ProjectItems)
                {
                    _childItems.Add(childItem);
                    _childFiles.Add(childItem.FileNames[0]);
                }
        }

        // Explicit Interface Methods (1)

        bool IConvertableProjectItem.Modify(IConvertationContext context)
        {
            ThreadHelper.ThrowIfNotOnUIThread("Modify");

            // Closing the open document with a save prompt lets pending editor changes reach disk
            // before the file is read; otherwise the rewrite would read the stale on-disk text.
            if (_projectItem.Document != null)
                _projectItem.Document.Close(vsSaveChanges.vsSaveChangesPrompt);
            else
            {
                if (!_projectItem.Saved)
                    _projectItem.Save(string.Empty);
            }

            string strData;
            using (FileStream fin = new FileStream(_projectItemFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (StreamReader reader = ARReportConverter.CreateStreamReader(fin, null))
                {
                    strData = reader.ReadToEnd();
                }
            }

            strData = ProcessContent(strData);

            // FileMode.Create truncates the file, so the rewritten text fully replaces the old
            // content.
            using (FileStream fout = new FileStream(_projectItemFileName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                using (StreamWriter writer = new StreamWriter(fout, _encodingToWrite))
                {
                    writer.Write(strData);
                }
            }

            // Children are only flushed or closed the same way, not rewritten. The method returns
            // true whenever no exception escapes.
            foreach (ProjectItem childItem in _childItems)
            {
                if (childItem.Document != null)
                    childItem.Document.Close(vsSaveChanges.vsSaveChangesPrompt);
                else
                {
                    if (!childItem.Saved)
                        childItem.Save(string.Empty);
                }
            }
            return true;
        }

        private static bool NeedUpdate(string filePath)
        {
            string strData;
            using (FileStream fin = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (StreamReader reader = ARReportConverter.CreateStreamReader(fin, null))
                {
                    strData = reader.ReadToEnd();
                }
            }
            // True when at least one mapping would be rewritten; this read is separate from the
            // one Modify performs.
            return strData != ProcessContent(strData);
        }

        public override string ToString()
        {
            return _projectItemFileName;
        }

        public string GetDisplayName()
        {
            return _projectItemFileName;
        }

        #endregion Methods 

        /// <summary>
        /// XAML items are never reported as skippable.
        /// </summary>
        public bool CanBeSkipped => false;
    }
}
