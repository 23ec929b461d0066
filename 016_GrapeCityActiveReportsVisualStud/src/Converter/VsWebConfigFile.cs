/*
 * Adapts a web.config conversion item to Visual Studio. The wrapped WebConfigFile converts the
 * file and supplies the item's names and paths. This class works out from the project whether it
 * is a web site or a web application and whether it references web assemblies. After Modify, it
 * runs the web.config and Global.asax editors when the inner item asks for them. Static helpers
 * find web.config through the project, close it in the editor if open, and check or remove its
 * assembly references, all on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VSLangProj;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Converter.Adapters;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using GrapeCity.ActiveReports.VisualStudio.Core.Converter.Tools;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal sealed class VsWebConfigFile : IConvertableProjectItem
    {
        private readonly WebConfigFile _inner;
        private readonly EnvDTE._DTE _dte;
        private readonly IProjectAdapter _project;
        private readonly IWebConfigEditorAdapter _webConfigEditor;
        private readonly IGlobalAsaxEditorAdapter _globalAsaxEditor;

        /// <summary>
        /// Editors default to the Visual Studio adapters. The web-site flag comes from the project
        /// kind. The web-reference flag comes from the project's references or, for a web site
        /// without a VSProject, from web.config itself.
        /// </summary>
        public VsWebConfigFile(EnvDTE._DTE dte, ProcessingMode processingMode, IProjectItemAdapter item, System.Text.Encoding encodingToWrite,
            IWebConfigEditorAdapter? webConfigEditor = null, IGlobalAsaxEditorAdapter? globalAsaxEditor = null)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            _dte = dte;
            _webConfigEditor = webConfigEditor ?? new VsWebConfigEditorAdapter();
            _globalAsaxEditor = globalAsaxEditor ?? new VsGlobalAsaxEditorAdapter();
            _project = item?.ContainingProject;
            string? mainFilePath = item?.GetFilePath();
            var isWebSite = WebUtils.IsWebSiteProject(_project.Kind);
            var isWebApplication = WebProjectHelper.IsWebApplicationProject(_project);
            var hasWebReference = DetectWebReference(((DteProjectAdapter)_project).CurrentProject as Project, mainFilePath, isWebSite);
            _inner = new WebConfigFile(processingMode, mainFilePath, _project?.Name, _project?.FileName, _project?.Kind, isWebSite, isWebApplication, hasWebReference, encodingToWrite);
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

        public string GetDisplayName() => _inner.GetDisplayName();

        public override string ToString() => _inner.ToString();

        /// <summary>
        /// Runs the inner conversion first, and its result is returned whatever the editors do. The
        /// editors receive the project and the assembly version map; the project is then saved if
        /// it has unsaved changes.
        /// </summary>
        public bool Modify(IConversionContext context, CancellationToken ct = default)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var result = _inner.Modify(context);
            if (_inner.ShouldRunVsEditors)
            {
                var project = ((DteProjectAdapter)_project).CurrentProject as Project;
                _webConfigEditor.EditConfig(_dte, project, GetAssembliesVersion());
                _globalAsaxEditor.AddBackendInitialization(_dte, project);
                if (!project.Saved)
                {
                    project.Save(string.Empty);
                }
            }
            return result;
        }

        /// <summary>
        /// Passes the web.config path to the inner check; that path is null when the project has no
        /// web.config item.
        /// </summary>
        public static bool HasReferencesInWebConfig(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            return WebConfigFile.HasReferencesInWebConfig(GetWebConfigPath(project));
        }

        /// <summary>
        /// Removes the references through the inner helper, then saves the project only when a
        /// web.config was found and the project has unsaved changes.
        /// </summary>
        public static void RemoveWebConfigAssemblyReferences(Project project, System.Text.Encoding encodingToWrite)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            string path = GetWebConfigPath(project);
            WebConfigFile.RemoveWebConfigAssemblyReferences(path, encodingToWrite);
            if (path != null && !project.Saved)
            {
                project.Save(string.Empty);
            }
        }

        /// <summary>
        /// True as soon as any project reference name is in the inner list of web assembly names. A
        /// project without a VSProject object is checked through web.config, but only when it is a
        /// web site. Otherwise, and when nothing matches, the result is false.
        /// </summary>
        private static bool DetectWebReference(Project? project, string? mainFilePath, bool isWebSite)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var vsProject = project?.Object as VSProject;
            if (vsProject != null)
            {
                foreach (Reference reference in vsProject.References)
                {
                    if (reference != null && WebConfigFile.WebAssemblyNames.Contains(reference.Name))
                    {
                        return true;
                    }
                }
            }
            else if (isWebSite)
            {
                return WebConfigFile.HasReferencesInWebConfig(GetWebConfigPath(project));
            }
            return false;
        }

        /// <summary>
        /// Null for a null project or when there is no web.config item; otherwise the item's first
        /// file name. An open web.config is closed first, prompting to save changes, so callers
        /// working on the file by path do so with no editor open on it.
        /// </summary>
        private static string? GetWebConfigPath(Project? project)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            if (project == null)
                return null;
            var webConfigItem = project.ProjectItems.GetProjectItemSafe("web.config");
            if (webConfigItem == null)
                return null;
            if (webConfigItem.IsOpen[EnvDTE.Constants.vsViewKindAny])
            {
                webConfigItem.Document?.Close(vsSaveChanges.vsSaveChangesPrompt);
            }
            return webConfigItem.FileNames[0];
        }

        /// <summary>
        /// Builds a new map on each call from package name to version. The Core packages take the
        /// installation pack's core, data provider and Excel provider versions; the remaining
        /// packages take one fixed version.
        /// </summary>
        private static IDictionary<string, string> GetAssembliesVersion() =>
            new Dictionary<string, string>
            {
                ["SOLDENIX.ActiveReports.Core.Rdl"] = InstallationPack.ArCoreVersion,
                ["SOLDENIX.ActiveReports.Core.DataProviders"] = InstallationPack.DataProvidersVersion,
                ["SOLDENIX.ActiveReports.Core.DataProviders.Excel"] = InstallationPack.DataProvidersExcelVersion,
                ["SOLDENIX.ActiveReports.Core.Drawing.Gdi"] = InstallationPack.ArCoreVersion,
                ["SOLDENIX.ActiveReports.Core.Drawing.Gc"] = InstallationPack.ArCoreVersion,
                ["SOLDENIX.ActiveReports.Core.Rendering"] = InstallationPack.ArCoreVersion,
                ["SOLDENIX.ActiveReports.Core.Export.Pdf.Page"] = InstallationPack.ArCoreVersion,
                ["SOLDENIX.ActiveReports.Core.Export.Svg.Page"] = InstallationPack.ArCoreVersion,
                ["SOLDENIX.ActiveReports.Core.Export.Html.Page"] = InstallationPack.ArCoreVersion,
                ["SOLDENIX.ActiveReports.Core.Export.Text.Page"] = InstallationPack.ArCoreVersion,
                ["SOLDENIX.ActiveReports.Core.Export.Excel.Page"] = InstallationPack.ArCoreVersion,
                ["SOLDENIX.ActiveReports.Core.Export.Word.Page"] = InstallationPack.ArCoreVersion,
                ["SOLDENIX.ActiveReports.Core.Export.Image.Page"] = InstallationPack.ArCoreVersion,
                ["SOLDENIX.ActiveReports.Export.Excel"] = "20.2.1.0",
                ["SOLDENIX.ActiveReports.Export.Image"] = "20.2.1.0",
                ["SOLDENIX.ActiveReports.Export.Html"] = "20.2.1.0",
                ["SOLDENIX.ActiveReports.Export.Pdf"] = "20.2.1.0",
                ["SOLDENIX.ActiveReports.Export.Word"] = "20.2.1.0",
                ["SOLDENIX.ActiveReports.Export.Xml"] = "20.2.1.0",
                ["SOLDENIX.ActiveReports"] = "20.2.1.0",
            };
    }
}
