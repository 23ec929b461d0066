/*
 * Wraps a Visual Studio DTE project as an IProjectContext and captures its kind flags, target
 * frameworks, GUID, name and path on the UI thread. CreateAsync is the intended entry point: it
 * builds the instance on the main thread, then asks the NuGet query service which packages are
 * installed to decide IsAr13OrLower. Refresh saves the solution, closes the project's open
 * documents, unloads and reloads the project, and then swaps in the reloaded Project, VSProject
 * and framework values. Reference reads and removals go through the VSProject held at that moment,
 * so they see whatever the last refresh installed.
 */
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using VSLangProj;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal class ProjectContextAdapter : IProjectContext
	{
		/// <summary>
		/// Passed unchanged to CloseFrame for each designer or primary view frame that
		/// CloseProjectDocuments finds open.
		/// </summary>
		private const uint FrameCloseOptions = 0x10100;

		private readonly bool _isNetcoreApp;
		private readonly bool _isNewSdkStyle;
		private readonly bool _usesPackageReferences;
		private readonly bool _isWebSite;
		/// <summary>
		/// Not readonly because CreateAsync sets it after construction, once installed packages are
		/// known.
		/// </summary>
		private bool _isAr13OrLower;
		/// <summary>
		/// Replaced by DoRefresh along with _singleFrameworks, _project and _vsproject; the GUID,
		/// name and path stay fixed.
		/// </summary>
		private string[] _frameworks;
		private string _singleFrameworks;
		private readonly Guid _projectGuid;
		private readonly string _nameProject;
		private readonly string _fullPathProject;
		private VSProject _vsproject;
		private Project _project;
		private IReferencesLogger _logger;

		/// <summary>
		/// Throws if called off the UI thread, because every DTE property read here needs the main
		/// thread.
		/// </summary>
		public ProjectContextAdapter(Project project)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			_vsproject = project.Object as VSProject;
			_project = project;
			_isNetcoreApp = ProjectHelper.IsNetcoreApp(project);
			_isNewSdkStyle = ProjectHelper.IsNewSdkStyle(project);
			_usesPackageReferences = ProjectHelper.UsesPackageReferences(project);
			_isWebSite = WebProjectHelper.IsWebSiteProject(project);
			_frameworks = ProjectHelper.GetTargetFrameworks(project);
			_singleFrameworks = project.Properties.Item("TargetFrameworkMoniker").Value.ToString();
			_projectGuid = ProjectHelper.GetProjectGuid(project);
			_nameProject = project.Name;
			_fullPathProject = project.FullName;
		}

		public static async Task<ProjectContextAdapter> CreateAsync(Project project, INugetPackageQueryService nugetPackageQueryService, IReferencesLogger logger = null)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var instance = new ProjectContextAdapter(project)
			{
				_logger = logger
			};
			var installedPackages = await nugetPackageQueryService.GetInstalledPackageNamesAsync(instance.ProjectGuid);
			// True only when no installed package is ActiveReports-related and the project is
			// neither .NET Core nor SDK-style. For example, a classic project with no AR packages
			// gives true, while the same project with one AR package gives false.
			instance._isAr13OrLower = !installedPackages.Any(ProjectHelper.IsRelatedToActiveReports) && !instance.IsNetcoreApp && !instance.IsNewSdkStyle;
			return instance;
		}

		public bool IsNetcoreApp => _isNetcoreApp;
		public bool IsNewSdkStyle => _isNewSdkStyle;
		public bool UsesPackageReferences => _usesPackageReferences;
		public bool IsWebSite => _isWebSite;
		public bool IsMultiFrameworks => _frameworks.Length > 1;
		/// <summary>
		/// With two or more entries in _frameworks, each is converted; otherwise the single
		/// TargetFrameworkMoniker read from properties is converted, so a list with zero or one
		/// entry still yields exactly one name.
		/// </summary>
		public IEnumerable<string> Frameworks => IsMultiFrameworks ? _frameworks.Select(ProjectHelper.ConvertTargetFrameworkName) : new[] { ProjectHelper.ConvertTargetFrameworkName(_singleFrameworks) };
		public Guid ProjectGuid => _projectGuid;
		public string Name => _nameProject;
		public string FullPath => _fullPathProject;
		public bool IsAr13OrLower => _isAr13OrLower;
		public Project Project => _project;

		/// <summary>
		/// On the UI thread DoRefresh runs directly; from any other thread the caller blocks in
		/// JoinableTaskFactory.Run until the main-thread switch and refresh finish.
		/// </summary>
		public void Refresh()
		{
			if (ThreadHelper.CheckAccess())
			{
				DoRefresh();
				return;
			}
			ThreadHelper.JoinableTaskFactory.Run(async () =>
			{
				await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
				DoRefresh();
			});
		}

		private void DoRefresh()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			var solution = (IVsSolution)Package.GetGlobalService(typeof(SVsSolution));
			// Writes dirty solution elements before the unload, so the reload starts from what was
			// saved.
			solution.SaveSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_SaveIfDirty, null, 0);
			CloseProjectDocuments(solution, _projectGuid);
			// Without IVsSolution4 the project cannot be unloaded, so the method stops after
			// closing documents and keeps the old Project.
			if (!(Package.GetGlobalService(typeof(SVsSolution)) is IVsSolution4 solution4))
			{
				return;
			}
			// Copied to a local because UnloadProject and ReloadProject take the GUID by ref.
			Guid projectGuid = _projectGuid;
			solution4.UnloadProject(ref projectGuid, (uint)_VSProjectUnloadStatus.UNLOADSTATUS_UnloadedByUser);
			solution4.ReloadProject(ref projectGuid);
			var dte = Package.GetGlobalService(typeof(DTE)) as DTE;
			if (dte?.Solution == null)
			{
				return;
			}
			// The project is found again by its full path, and the Project held before the unload
			// is replaced with the one that was found.
			var reloaded = FindProjectByFullName(dte.Solution, _fullPathProject);
			if (reloaded == null)
			{
				_logger?.Error(_nameProject, new Exception("Failed to find project after reload"));
				return;
			}
			_project = reloaded;
			_vsproject = reloaded.Object as VSProject;
			_frameworks = ProjectHelper.GetTargetFrameworks(_project);
			_singleFrameworks = _project.Properties.Item("TargetFrameworkMoniker").Value.ToString();
		}

		/// <summary>
		/// Walks the running document table in batches of 32 cookies, keeps the moniker of each
		/// document whose hierarchy reports this project GUID, then closes the designer and primary
		/// view frames for those monikers.
		/// </summary>
		private static void CloseProjectDocuments(IVsSolution solution, Guid projectGuid)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			var runningDocTable = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
			if (runningDocTable == null)
			{
				return;
			}
			Guid guid = projectGuid;
			solution.GetProjectOfGuid(ref guid, out var projectHierarchy);
			if (projectHierarchy == null)
			{
				return;
			}
			runningDocTable.GetRunningDocumentsEnum(out var docEnum);
			if (docEnum == null)
			{
				return;
			}
			var trackedFiles = new List<string>();
			var fetched = new uint[32];
			uint count;
			while (ErrorHandler.Succeeded(docEnum.Next((uint)fetched.Length, fetched, out count)) && count > 0)
			{
				for (uint i = 0; i < count; i++)
				{
					IntPtr ppunk = IntPtr.Zero;
					try
					{
						runningDocTable.GetDocumentInfo(fetched[i], out _, out _, out _, out string moniker, out var docHierarchy, out _, out ppunk);
						// A return value of 0 means S_OK, so the GUID is compared only when the
						// property read succeeded.
						if (docHierarchy != null && 
							docHierarchy.GetGuidProperty((uint)VSConstants.VSITEMID.Root, (int)__VSHPROPID.VSHPROPID_ProjectIDGuid, out var guid2) == 0 && 
							guid2 == projectGuid)
						{
							trackedFiles.Add(moniker);
						}
					}
					finally
					{
						// GetDocumentInfo hands back an AddRef'd IUnknown pointer; releasing it in
						// finally stops the reference count from leaking even when the property
						// read throws.
						if (ppunk != IntPtr.Zero)
						{
							Marshal.Release(ppunk);
						}
					}
				}
			}
			var sp = ServiceProvider.GlobalProvider;
			foreach (var moniker in trackedFiles)
			{
				var logicalViews = new[] { VSConstants.LOGVIEWID_Designer, VSConstants.LOGVIEWID_Primary };
				foreach (var logicalView in logicalViews)
				{
					VsShellUtilities.IsDocumentOpen(sp, moniker, logicalView, out _, out _, out var windowFrame);
					windowFrame?.CloseFrame(FrameCloseOptions);
				}
			}
		}

		/// <summary>
		/// Searches top-level projects in order and returns the first match from a depth-first
		/// walk, or null when nothing matches.
		/// </summary>
		private static Project FindProjectByFullName(EnvDTE.Solution solution, string fullPath)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			foreach (Project p in solution.Projects)
			{
				var found = FindProject(p, fullPath);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// The path match ignores case; nested projects are reached through each item's SubProject,
		/// which covers projects inside solution folders.
		/// </summary>
		private static Project FindProject(Project project, string fullPath)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (string.Equals(project.FullName, fullPath, StringComparison.OrdinalIgnoreCase))
			{
				return project;
			}
			if (project.ProjectItems == null)
			{
				return null;
			}
			foreach (ProjectItem item in project.ProjectItems)
			{
				if (item.SubProject != null)
				{
					var found = FindProject(item.SubProject, fullPath);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Does nothing when the project exposes no VSProject. The matching references are copied
		/// with ToList before removal, so removing them does not change the collection while it is
		/// being enumerated.
		/// </summary>
		public void RemoveReferencesFromModel(Func<string, bool> filter)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (_vsproject == null)
			{
				return;
			}
			foreach (var reference in _vsproject.References.Cast<Reference>().Where(r => filter(r.Name)).ToList())
			{
				reference.Remove();
			}
		}

		/// <summary>
		/// A COMException on one reference is logged and that reference is skipped; a COMException
		/// while enumerating is logged and the entries gathered so far are returned.
		/// </summary>
		public IEnumerable<ReferenceInfo> GetReferences()
		{
			if (_vsproject == null)
			{
				return Enumerable.Empty<ReferenceInfo>();
			}
			var result = new List<ReferenceInfo>();
			try
			{
				foreach (Reference r in _vsproject.References)
				{
					if (r == null)
					{
						continue;
					}
					try
					{
						result.Add(new ReferenceInfo(r.Name, r.Version, r.PublicKeyToken));
					}
					catch (COMException ex)
					{
						_logger?.Error(_nameProject, ex);
					}
				}
			}
			catch (COMException ex)
			{
				_logger?.Error(_nameProject, ex);
			}
			return result;
		}
	}
}
