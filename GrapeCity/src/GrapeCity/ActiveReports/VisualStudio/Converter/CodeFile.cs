/*
 * Represents a C# or VB code item, with its nested child items, that may need conversion.
 * CreateCodeFile reads the file and, if needed, each child. It returns an instance only when old
 * namespace text is found, when new namespace text is found in a web site project, or when
 * ScriptUpdater's textual or implicit-assignment rewrites would change the code. Modify looks up
 * the project's code processor and, for the item and then each child, closes or saves its document
 * before passing it to ModifyCode. The processing mode and the textual-replacement flag decide
 * CanBeSkipped and whether open documents are closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal class CodeFile : IConvertableProjectItem, IDisposable
    {
        private readonly string _projectItemFileName;
        private readonly EnvDTE.ProjectItem _projectItem;
        private readonly ProcessingMode _processingMode;
        private readonly bool _requiredTextualReplacements;
        private readonly IList<string> _childFiles = new List<string>();
        private readonly IList<EnvDTE.ProjectItem> _allItems = new List<EnvDTE.ProjectItem>();

        /// <summary>
        /// Check whether the passed codeItem possibly references to ActiveReports 7/assembly name changes
        /// </summary>
        /// <param name="codeItem">Project item which should be analyzed</param>
        /// <param name="processingMode">Processing mode: Full or Basic</param>
        /// <returns>Code item if it is referenced to ActiveReports 7 or if assembly change was specified; otherwise null</returns>
        public static CodeFile CreateCodeFile(ProcessingMode processingMode, EnvDTE.ProjectItem codeItem, IUIService uiService, Encoding encodingToWrite)
        {
            // Only the first file name of the item is checked.
            string filePath = codeItem.FileNames[0];

            string fileName = Path.GetFileName(filePath);

            // Make sure code file passed is VB or CS code file.
            if (!fileName.EndsWith(".CS", StringComparison.InvariantCultureIgnoreCase) && !fileName.EndsWith(".VB", StringComparison.InvariantCultureIgnoreCase)) return null;

            var isWebSite = WebProjectHelper.IsWebSiteProject(codeItem.ContainingProject);

            // Each check opens and reads the whole file again. FileShare.Read makes the open fail
            // if another process holds the file for writing.
            CheckNamespaces(filePath, out bool hasOldNamespaces, out bool hasArNamespaces, out bool requiredTextualReplacements);
            CheckImplicitAssignments(filePath, out bool requiredRegexReplacements);

            // CalroRenamics.Reports namespaces count only in web site projects; Windows Forms
            // projects still use the ActiveReports7 assembly.
            hasArNamespaces &= isWebSite; // Winform still uses ActiveReports7 assembly

            // The flag stored is textual-or-old-namespace only, so a file needing just
            // implicit-assignment or new-namespace changes is skippable outside full update.
            if (hasOldNamespaces || hasArNamespaces || requiredTextualReplacements || requiredRegexReplacements)
                return new CodeFile(processingMode, requiredTextualReplacements || hasOldNamespaces, codeItem, uiService, encodingToWrite);

            // Even if this code item does not reference to CalroRenamics nor requires any replacing, check child items too.
            if (codeItem.ProjectItems != null)
                foreach (EnvDTE.ProjectItem item in codeItem.ProjectItems)
                {
                    // The first child that qualifies returns a CodeFile for the parent item, and
                    // the constructor then collects all its children.
                    filePath = item.FileNames[0];
                    CheckNamespaces(filePath, out hasOldNamespaces, out hasArNamespaces, out requiredTextualReplacements);
                    CheckImplicitAssignments(filePath, out requiredRegexReplacements);
                    hasArNamespaces &= isWebSite; // Winform still uses ActiveReports7 assembly
                    if (hasOldNamespaces || hasArNamespaces || requiredTextualReplacements || requiredRegexReplacements)
                        return new CodeFile(processingMode, requiredTextualReplacements || hasOldNamespaces, codeItem, uiService, encodingToWrite);
                }

            // Null means neither the file nor any child needs conversion, so the item is left out.
            return null;
        }

        public CodeFile(ProcessingMode processingMode, bool requiredTextualReplacements, EnvDTE.ProjectItem codeItem, IUIService uiService, Encoding encodingToWrite)
        {
            _projectItem = codeItem;
            _projectItemFileName = _projectItem.FileNames[0];
            _processingMode = processingMode;
            _requiredTextualReplacements = requiredTextualReplacements;
            // The parent is added first and its children in enumeration order; Modify processes
            // them in that order.
            _allItems.Add(_projectItem);
            if (_projectItem.ProjectItems != null)
            {
                foreach (EnvDTE.ProjectItem item in _projectItem.ProjectItems)
                {
                    _allItems.Add(item);
                    _childFiles.Add(item.FileNames[0]);
                }
            }
        }

        public void Dispose()
        {
        }

        public EnvDTE.Project ContainingProject => _projectItem.ContainingProject;

        public string MainFile => _projectItemFileName;

        public IList<string> ChildFiles => _childFiles;

        public bool Modify(IConvertationContext context)
        {
            // No code processor for the project means no item is touched and the result is false.
            var codeProcessor = context.FindCodeProcessor(ContainingProject);
            if (codeProcessor == null)
            {
                return false;
            }

            foreach (var codeItem in _allItems)
            {
                if (codeItem.Document != null && (_processingMode == ProcessingMode.FullUpdate || _requiredTextualReplacements))
                {
                    // The prompt lets the user decide whether pending edits in an open document
                    // are saved before it is closed. Unopened or skippable items are saved instead
                    // when they are dirty.
                    codeItem.Document.Close(EnvDTE.vsSaveChanges.vsSaveChangesPrompt);
                }
                else if (!codeItem.Saved)
                {
                    codeItem.Save();
                }

                // Every item, parent and children alike, is handed to the processor whether or not
                // its own text needed changes.
                codeProcessor.ModifyCode(codeItem, _processingMode);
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
        /// True only outside full update and when no textual replacement was needed. For example,
        /// basic mode with only an implicit-assignment change gives true.
        /// </summary>
        public bool CanBeSkipped => !(_processingMode == ProcessingMode.FullUpdate) && !_requiredTextualReplacements;

        private static void CheckNamespaces(string filePath, out bool hasOldNamespaces, out bool hasStrykerNamespaces, out bool requiredTextualReplacements)
        {
            string code;

            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var streamReader = ARReportConverter.CreateStreamReader(fileStream))
            {
                code = streamReader.ReadToEnd();
            }

            // These are plain substring checks, so the text also counts inside comments or string
            // literals.
            hasOldNamespaces = code.Contains("CalroRenamics.ActiveReports");
            hasStrykerNamespaces = code.Contains("CalroRenamics.Reports");
            // Replacement is needed whenever MinTextualUpdate returns text that differs from the
            // input.
            requiredTextualReplacements = code != ScriptUpdater.MinTextualUpdate(code);
        }

        private static void CheckImplicitAssignments(string filePath, out bool requiredRegexReplacements)
        {
            string code;

            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var streamReader = ARReportConverter.CreateStreamReader(fileStream))
            {
                code = streamReader.ReadToEnd();
            }

            // Same test as in CheckNamespaces, applied to the implicit-assignment rewrite; the
            // file is read again here.
            requiredRegexReplacements = code != ScriptUpdater.UpdateImplicitAssignments(code);
        }
    }
}
