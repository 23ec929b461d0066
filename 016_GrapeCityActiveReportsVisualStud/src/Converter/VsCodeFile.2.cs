/*
 * Converts a code file and its dependent child files while keeping Visual Studio's editor state
 * consistent with the disk. CreateCodeFile reads the main and child file paths from the project
 * item adapter and asks CodeFile for a converter. It keeps the adapters for later use and returns
 * null when CodeFile declines. Modify must run on the UI thread: it closes or saves each item
 * first, then hands the conversion to the inner CodeFile. All other members forward to the inner
 * object.
 */
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Converter.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal sealed class VsCodeFile : IConvertableProjectItem
    {
        private readonly CodeFile _inner;
        private readonly ProcessingMode _processingMode;
        private readonly IList<IProjectItemAdapter> _allItems;

        /// <summary>
        /// Callers must check for null. It is returned whenever CodeFile.CreateCodeFile returns
        /// null, and then no wrapper is built.
        /// </summary>
        public static VsCodeFile CreateCodeFile(ProcessingMode processingMode, IProjectItemAdapter codeItem, IUIService uiService, Encoding encodingToWrite)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var mainFile = codeItem.GetFilePath();
            // The project kind decides the web site flag, which CodeFile receives together with
            // the project name, file name and kind.
            var isWeb = Core.Converter.Tools.WebUtils.IsWebSiteProject(codeItem.ContainingProject.Kind);
            var childFiles = codeItem.GetChildren().Select(x => x.GetFilePath()).ToList();
            var inner = CodeFile.CreateCodeFile(
                processingMode,
                isWeb,
                mainFile,
                childFiles,
                codeItem.ContainingProject.Name,
                codeItem.ContainingProject.FileName,
                codeItem.ContainingProject.Kind,
                encodingToWrite);
            if (inner is null)
                return null;

            // The main item comes first, then its children: the same set whose paths went to
            // CodeFile, so Modify handles every file the inner converter touches.
            var allItems = new List<IProjectItemAdapter>() { codeItem };
            allItems.AddRange(codeItem.GetChildren());
            return new VsCodeFile(inner, processingMode, allItems);
        }

        private VsCodeFile(CodeFile inner, ProcessingMode processingMode, IList<IProjectItemAdapter> allItems)
        {
            _inner = inner;
            _processingMode = processingMode;
            _allItems = allItems;
        }

        /// <summary>
        /// Nothing is released here; neither the wrapped CodeFile nor the adapters are disposed by
        /// this class.
        /// </summary>
        public void Dispose()
        {
        }

        public string ProjectName => _inner.ProjectName;

        public string ProjectFilePath => _inner.ProjectFilePath;

        public string ProjectKind => _inner.ProjectKind;

        public string MainFile => _inner.MainFile;

        public IList<string> ChildFiles => _inner.ChildFiles;

        public bool CanBeSkipped => _inner.CanBeSkipped;

        /// <summary>
        /// Editors are closed or saved before _inner.Modify runs, so pending IDE edits reach the
        /// disk before the inner converter reads the files.
        /// </summary>
        public bool Modify(IConversionContext context, CancellationToken ct = default)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            foreach (var item in _allItems)
            {
                // Adapters whose current item is not an EnvDTE ProjectItem are skipped without
                // being closed or saved.
                if ((item as DteProjectItemAdapter)!.CurrentItem is not ProjectItem projectItem)
                    continue;

                EnvDTE.Document doc = null;
                // Reading Document or Saved may throw COMException. On failure doc stays null and
                // isSaved stays true, so that item is neither closed nor saved.
                try
                {
                    doc = projectItem.Document;
                }
                catch (COMException)
                {
                }
                var isSaved = true;
                try
                {
                    isSaved = projectItem.Saved;
                }
                catch (COMException)
                {
                }

                if (doc != null)
                {
                    // In FullUpdate mode, or when the inner file needs textual replacements, an
                    // open document is closed (the user may be prompted to save). The continue
                    // then skips the Save below for that item.
                    if (_processingMode == ProcessingMode.FullUpdate || _inner.RequiredTextualReplacements)
                    {
                        doc.Close(vsSaveChanges.vsSaveChangesPrompt);
                        continue;
                    }
                }
                // Items that were not closed above but have unsaved changes are saved, so their
                // edits are on disk when conversion starts.
                if (!isSaved)
                {
                    projectItem.Save();
                }
            }
            return _inner.Modify(context);
        }

        public string GetDisplayName()
        {
            return _inner.GetDisplayName();
        }

        public override string ToString() => _inner.ToString();
    }
}
