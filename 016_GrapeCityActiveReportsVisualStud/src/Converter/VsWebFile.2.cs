/*
 * Converts a web page project item and its child items, keeping Visual Studio's state consistent
 * around a platform-neutral WebFile. CreateWebFile gathers the file paths and child adapters, then
 * builds WebFile with an assembly mapping function, a version string derived from JsViewerVersion
 * and a fixed token string. Modify runs on the UI thread in a set order. It closes or saves the
 * main item and each child, loads the web project item when possible, and runs the inner
 * conversion. It then deletes the main item when WebFile reports ShouldDelete, and unloads the
 * item only if this call loaded it.
 */
using GrapeCity.ActiveReports.VisualStudio.Converter.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal sealed class VsWebFile : IConvertableProjectItem
    {
        private readonly WebFile _inner;
        private readonly ProcessingMode _processingMode;
        private readonly IProjectItemAdapter _mainItem;
        private readonly IList<IProjectItemAdapter> _allChildItems;

        public static VsWebFile CreateWebFile(ProcessingMode processingMode, IProjectItemAdapter webItem, Encoding encoding)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var mainFile = webItem.GetFilePath();
            // Both lists are filled in one loop, so position i in childFiles and childItems refers
            // to the same child.
            var childFiles = new List<string>();
            var childItems = new List<IProjectItemAdapter>();
            foreach (var childItem in webItem.GetChildren())
            {
                childItems.Add(childItem);
                childFiles.Add(childItem.GetFilePath());
            }
            // Returns null whenever WebFile.CreateWebFile returns null, so callers must check
            // before using the result.
            var inner = WebFile.CreateWebFile(
                processingMode,
                mainFile,
                childFiles,
                webItem.ContainingProject.Name,
                webItem.ContainingProject.FileName,
                webItem.ContainingProject.Kind,
                encoding,
                AssemblyNameMapper.MapAssembly,
                InstallationPack.JsViewerVersion.Split('-')[0] + ".0",
                "cc4967777c49a3ff");
            if (inner is null)
                return null;

            return new VsWebFile(inner, processingMode, webItem, childItems);
        }

        private VsWebFile(WebFile inner, ProcessingMode processingMode, IProjectItemAdapter mainItem, IList<IProjectItemAdapter> allChildItems)
        {
            _inner = inner;
            _processingMode = processingMode;
            _mainItem = mainItem;
            _allChildItems = allChildItems;
        }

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
        /// Unlike in the code file wrapper, every open document here is closed whatever the
        /// processing mode. Only items without an open document are saved.
        /// </summary>
        public bool Modify(IConversionContext context, CancellationToken ct = default)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var webItem = (_mainItem as DteProjectItemAdapter)?.CurrentItem as EnvDTE.ProjectItem;
            // An open document is closed, and the user may be prompted to save. Otherwise unsaved
            // changes are written, so the disk reflects the IDE before conversion.
            if (webItem?.Document != null)
            {
                webItem.Document.Close(EnvDTE.vsSaveChanges.vsSaveChangesPrompt);
            }
            else
            {
                if (!webItem.Saved)
                    webItem.Save();
            }

            // Each child gets the same close-or-save treatment as the main item.
            foreach (var item in _allChildItems)
            {
                var child = (item as DteProjectItemAdapter).CurrentItem as EnvDTE.ProjectItem;
                if (child.Document != null)
                {
                    child.Document.Close(EnvDTE.vsSaveChanges.vsSaveChangesPrompt);
                }
                else
                {
                    if (!child.Saved)
                        child.Save();
                }
            }

            // isLoaded records whether this call performed the load, so the finally block unloads
            // only what was loaded here.
            var isLoaded = TryLoadWebProjectItem();
            try
            {
                var result = _inner.Modify(context);
                // Deletion happens after the inner conversion returns and before the item is
                // unloaded. Its result is still returned after a deletion.
                if (_inner.ShouldDelete && webItem != null)
                {
                    webItem.Delete();
                }
                return result;
            }
            finally
            {
                if (isLoaded)
                {
                    TryUnloadWebProjectItem();
                }
            }
        }

        public string GetDisplayName()
        {
            return _inner.GetDisplayName();
        }

        public override string ToString() => _inner.ToString();

        /// <summary>
        /// Returns false when the main item does not wrap a VSWebProjectItem or when Load throws
        /// FileNotFoundException; other exceptions propagate to Modify.
        /// </summary>
        private bool TryLoadWebProjectItem()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            try
            {
                if ((((_mainItem as DteProjectItemAdapter)?.CurrentItem as EnvDTE.ProjectItem)?.Object is not VsWebSite.VSWebProjectItem webProjectItem))
                    return false;

                webProjectItem.Load();
                return true;
            }
            catch (FileNotFoundException)
            {
            }
            return false;
        }

        /// <summary>
        /// Resolves the item the same way as TryLoadWebProjectItem. A missing VSWebProjectItem or a
        /// FileNotFoundException leaves it as it is.
        /// </summary>
        private void TryUnloadWebProjectItem()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            try
            {
                if ((((_mainItem as DteProjectItemAdapter)?.CurrentItem as EnvDTE.ProjectItem)?.Object is not VsWebSite.VSWebProjectItem webProjectItem))
                    return;

                webProjectItem.Unload();
            }
            catch (FileNotFoundException)
            {
            }
        }
    }
}
