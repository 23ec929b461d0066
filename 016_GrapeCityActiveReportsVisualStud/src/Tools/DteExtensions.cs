/*
 * Helpers that map Visual Studio automation objects (DTE projects, project items, hierarchy nodes)
 * to files, companion designer and resx items, Roslyn projects and class declarations, and that
 * build the active projects. Every member checks it is on the UI thread. Class lookups read the
 * item's file path through GetItemFilePath, try a Roslyn semantic model first, and fall back to
 * parsed class infos when no model is available. FindBaseClassItem searches the current project
 * first and then every other project in the solution, with solution folders flattened into the
 * projects they hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnvDTE;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.LanguageServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Project = EnvDTE.Project;

namespace GrapeCity.ActiveReports.VisualStudio.Tools
{
	internal static class DteExtensions
	{
		/// <summary>
		/// Matches the DTE project to a workspace project by comparing file paths
		/// case-insensitively. Returns null when the component model service is missing or no
		/// project matches.
		/// </summary>
		public static Microsoft.CodeAnalysis.Project GetRoslynProject(IServiceProvider serviceProvider, EnvDTE.Project dteProject)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetRoslynProject");
			var componentModel = serviceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
			if (componentModel == null)
				return null;

			var workspace = componentModel.GetService<VisualStudioWorkspace>();
			var solution = workspace.CurrentSolution;

			var dteProjectFullName = dteProject.FullName;
			var matchingProject = solution.Projects.FirstOrDefault(
				project => string.Equals(project.FilePath, dteProjectFullName, StringComparison.OrdinalIgnoreCase));
			return matchingProject;
		}

		/// <summary>
		/// Saves all open documents first so the build sees unsaved edits. Returns false when there
		/// is no DTE or a build is already running. Otherwise it builds each active project
		/// synchronously and stops with false at the first one whose LastBuildInfo reports a
		/// failure (a value above zero).
		/// </summary>
		public static bool BuildProject(this _DTE dte)
		{
			ThreadHelper.ThrowIfNotOnUIThread("BuildProject");
			dte?.Documents.SaveAll();
			var buildSolution = dte?.Solution.SolutionBuild;

			if (buildSolution is { BuildState: EnvDTE.vsBuildState.vsBuildStateInProgress })
				return false;

			if (buildSolution == null) return false;
			foreach (Project project in (Array)dte.ActiveSolutionProjects)
			{
				buildSolution.ActiveConfiguration.Activate();
				buildSolution.BuildProject(buildSolution.ActiveConfiguration.Name,
					project.UniqueName, true);
				if (buildSolution.LastBuildInfo > 0)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Item throws when no item has that name, so any failure becomes null here instead of an
		/// exception.
		/// </summary>
		public static ProjectItem GetProjectItemSafe(this ProjectItems items, string name)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetProjectItemSafe");

			try {
				return items.Item(name);
			} catch {
			}

			return null;
		}

		public static ProjectItem GetProjectItem(this IVsHierarchy hierarchy, uint itemId)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetProjectItem");
			// The ExtObject property holds the automation object for the node. A failing HRESULT
			// throws, and a node whose object is not a ProjectItem yields null.
			ErrorHandler.ThrowOnFailure(hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_ExtObject, out var value));
			return value as ProjectItem;
		}

		public static ProjectItem FindDesignFileForCode(this ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread("FindDesignFileForCode");
			// Designer files sit as children nested under the code item, so an item with no
			// children cannot have one.
			if (projectItem.ProjectItems.Count == 0)
				return null;

			foreach (ProjectItem subItem in projectItem.ProjectItems)
			{
				if (IsDesignCodeFile(subItem.Name))
					return subItem;
			}

			return null;
		}

		public static ProjectItem FindResxFileForCode(this ProjectItem projectItem, string locale = null)
		{
			ThreadHelper.ThrowIfNotOnUIThread("FindResxFileForCode");
			if (projectItem.ProjectItems.Count == 0)
				return null;

			// Drops the last three characters, which assumes a two-letter extension. Example:
			// "Report1.cs" with locale "de" becomes "Report1.de.resx"; with no locale it becomes
			// "Report1.resx". The name is compared case-insensitively.
			var resxName = projectItem.Name.Substring(0, projectItem.Name.Length - 3);
			if (!string.IsNullOrEmpty(locale))
				resxName += "." + locale;
			resxName += ".resx";

			foreach (ProjectItem subItem in projectItem.ProjectItems)
			{
				if (subItem.Name.Equals(resxName, StringComparison.InvariantCultureIgnoreCase))
					return subItem;
			}

			return null;
		}

		static bool IsCodeFile(string name)
		{
			return name.EndsWith(".cs", StringComparison.OrdinalIgnoreCase) ||
				   name.EndsWith(".fs", StringComparison.OrdinalIgnoreCase) ||
				   name.EndsWith(".vb", StringComparison.OrdinalIgnoreCase);
		}

		static bool IsDesignCodeFile(string name)
		{
			return name.EndsWith(".Designer.cs", StringComparison.OrdinalIgnoreCase) ||
				   name.EndsWith(".Designer.fs", StringComparison.OrdinalIgnoreCase) ||
				   name.EndsWith(".Designer.vb", StringComparison.OrdinalIgnoreCase);
		}

		public static bool IsCodeFile(this ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread("IsCodeFile");
			return IsCodeFile(projectItem.Name);
		}

		internal static bool ContainsClassImplementation(this ProjectItem projectItem, string fullClassName)
		{
			ThreadHelper.ThrowIfNotOnUIThread("ContainsClassImplementation");
			// True for any implementation type other than No.
			return projectItem.GetInheritanceType(fullClassName) != RoslynExtensions.ImplementationType.No;
		}

		internal static bool ContainsClass(this ProjectItem projectItem, string fullClassName)
		{
			ThreadHelper.ThrowIfNotOnUIThread("ContainsClass");
			var path = GetItemFilePath(projectItem);
			if (path == null) return false;

			// When a semantic model exists, the answer comes only from its class symbols, and
			// parsing is skipped.
			var semanticModel = path.TryGetSemanticModel();
			if (semanticModel != null)
			{
				return semanticModel.GetClassSymbols().Any(s => s.GetTypeFullName() == fullClassName);
			}

			var classInfos = path.ParseClassInfos();
			return classInfos.ContainsClassInInfos(fullClassName);
		}

		internal static RoslynExtensions.ImplementationType GetInheritanceType(this ProjectItem projectItem,
			string fullClassName)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetInheritanceType");
			var path = GetItemFilePath(projectItem);
			if (path == null) return RoslynExtensions.ImplementationType.No;

			// With a semantic model, returns the first non-No result across the file's classes;
			// the designer file is not consulted on this path.
			var semanticModel = path.TryGetSemanticModel();
			if (semanticModel != null)
			{
				foreach (var s in semanticModel.GetClassSymbols())
				{
					var implType = s.GetInheritanceTypeForSymbol(fullClassName);
					if (implType != RoslynExtensions.ImplementationType.No)
						return implType;
				}
				return RoslynExtensions.ImplementationType.No;
			}

			// Fallback to ClassInfos method
			var inheritanceType = path.ParseClassInfos().GetInheritanceTypeFromClasses(fullClassName);
			// The parsed fallback sees only this file, so if nothing is found and this is not
			// itself a designer file, the nested .Designer file is parsed too.
			if (inheritanceType == RoslynExtensions.ImplementationType.No &&
				!IsDesignCodeFile(projectItem.Name))
			{
				var designFile = projectItem.FindDesignFileForCode();
				if (designFile != null)
				{
					var designFilePath = GetItemFilePath(designFile);
					if (designFilePath != null)
						inheritanceType = designFilePath.ParseClassInfos().GetInheritanceTypeFromClasses(fullClassName);
				}
			}
			return inheritanceType;
		}

		internal static ProjectItem FindBaseClassItem(this ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread("FindBaseClassItem");

			// Get the file path and semantic model
			var path = GetItemFilePath(projectItem);
			if (path == null) return null;

			// Get the class symbol and its base type
			var semanticModel = path.TryGetSemanticModel();
			if (semanticModel == null) return null;

			// Only the first class declared in the file is considered; without a semantic model no
			// base class can be resolved.
			var classSymbol = semanticModel.GetClassSymbols().FirstOrDefault();
			if (classSymbol?.BaseType == null) return null;

			var baseClassName = classSymbol.BaseType.GetTypeFullName();

			if (string.IsNullOrEmpty(baseClassName)) return null;

			// Get the current project
			var currentProject = projectItem.ContainingProject;

			// First, look in the same project
			var item = FindProjectItemContainingClass(currentProject, baseClassName);
			if (item != null) return item;

			// If not found in the current project, look in other projects in the solution
			foreach (var project in GetAllProjectsInSolution(currentProject.DTE.Solution))
			{
				// Skipped because the current project was already searched above.
				if (project == currentProject)
					continue;

				item = FindProjectItemContainingClass(project, baseClassName);
				if (item != null) return item;
			}

			return null;
		}

		/// <summary>
		/// Finds the base class that is defined in an external assembly
		/// </summary>
		/// <param name="projectItem">The current code file</param>
		/// <param name="assemblyPath">The path to the assembly containing the base class</param>
		/// <param name="typeFullName">Full name of the base class</param>
		/// <returns>True if the base class is in external assembly, otherwise false</returns>
		internal static bool TryFindExternalBaseClass(this ProjectItem projectItem, out string assemblyPath, out string typeFullName)
		{
			ThreadHelper.ThrowIfNotOnUIThread("TryFindExternalBaseClass");
			assemblyPath = null;
			typeFullName = null;

			var path = GetItemFilePath(projectItem);
			if (path == null) return false;

			var semanticModel = path.TryGetSemanticModel();
			if (semanticModel == null) return false;

			// Only the first class in the file is examined.
			var baseClass = semanticModel.GetClassSymbols().FirstOrDefault()?.BaseType;
			if (baseClass == null) return false;

			// A base type with declaring syntax in the compilation is source-defined, not
			// external.
			if (!baseClass.DeclaringSyntaxReferences.IsDefaultOrEmpty)
				return false;

			var assemblySymbol = baseClass.ContainingAssembly;
			// Maps the base type's assembly back to its compilation reference; only a file-backed
			// PE reference gives a usable path.
			var externalAssemblyRef =
				semanticModel.Compilation.GetMetadataReference(assemblySymbol) as PortableExecutableReference;
			if (externalAssemblyRef == null || string.IsNullOrEmpty(externalAssemblyRef.FilePath)) return false;

			var fullClassName = baseClass.GetTypeFullName();
			if (string.IsNullOrEmpty(fullClassName)) return false;

			// Base types listed as known report root types are not treated as external bases.
			if (KnownReportRootTypes.FullNames.Contains(fullClassName))
				return false;

			assemblyPath = externalAssemblyRef.FilePath;
			typeFullName = fullClassName;
			return true;
		}

		/// <summary>
		/// Being an iterator, the thread check and the null check run only when enumeration starts,
		/// not when the method is called.
		/// </summary>
		static IEnumerable<Project> GetAllProjectsInSolution(EnvDTE.Solution solution)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetAllProjectsInSolution");
			if (solution == null)
				yield break;

			foreach (Project project in solution.Projects)
			{
				foreach (var subProject in FlattenProject(project))
					yield return subProject;
			}
		}

		/// <summary>
		/// Takes account of the SolutionFolder and ProjectFile types.
		/// </summary>
		static IEnumerable<Project> FlattenProject(Project project)
		{
			ThreadHelper.ThrowIfNotOnUIThread("FlattenProject");
			if (project == null) yield break;

			// If it's a solution folder, recursively go through its child projects
			if (project.Kind == EnvDTE80.ProjectKinds.vsProjectKindSolutionFolder)
			{
				// Yield all sub-projects within the solution folder
				if (project.ProjectItems == null)
					yield break;

				foreach (ProjectItem item in project.ProjectItems)
				{
					foreach (var subProject in FlattenProject(item.SubProject))
						yield return subProject;
				}
				yield break;
			}

			yield return project;
		}

		/// <summary>
		/// Tries FileNames index 1 first and retries with index 0 only if that index is rejected
		/// with ArgumentException; any other failure leaves the result null.
		/// </summary>
		internal static string GetItemFilePath(this ProjectItem projectItem)
		{
			string path = null;
			ThreadHelper.ThrowIfNotOnUIThread("GetItemFilePath");
			try
			{
				path = projectItem.get_FileNames(1);
			}
			catch (ArgumentException)
			{
				var i = (short)0;
				try
				{
					path = projectItem.get_FileNames(i);
				}
				catch (Exception)
				{
				}
			}
			catch (Exception)
			{
			}

			return path;
		}

		/// <summary>
		/// Probes index 0 to find the starting index, then yields FileCount names from there.
		/// Example: if index 0 throws ArgumentException and FileCount is 2, indices 1 and 2 are
		/// read. As an iterator, the probe runs when enumeration starts.
		/// </summary>
		internal static IEnumerable<string> GetItemFilePaths(this ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetItemFilePaths");
			short i = 0;
			try
			{
				projectItem.get_FileNames(i);
			}
			catch (ArgumentException)
			{
				i = 1;
			}
			catch (Exception)
			{
			}

			for (var ii = i; ii < projectItem.FileCount + i; ii++)
				yield return projectItem.get_FileNames(ii);
		}

		static ProjectItem FindProjectItemContainingClass(Project project, string fullClassName)
		{
			ThreadHelper.ThrowIfNotOnUIThread("FindProjectItemContainingClass");
			if (project == null) return null;
			return FindProjectItemInItems(project.ProjectItems, fullClassName);
		}

		/// <summary>
		/// Depth-first search that checks each item before its nested children, so classes in
		/// nested files such as designer files are found; the first match wins.
		/// </summary>
		static ProjectItem FindProjectItemInItems(ProjectItems items, string fullClassName)
		{
			ThreadHelper.ThrowIfNotOnUIThread("FindProjectItemInItems");
			if (items == null) return null;

			foreach (ProjectItem pi in items)
			{
				if (pi.IsCodeFile() && pi.ContainsClass(fullClassName))
					return pi;

				if (pi.ProjectItems.Count > 0)
				{
					var nested = FindProjectItemInItems(pi.ProjectItems, fullClassName);
					if (nested != null)
						return nested;
				}
			}

			return null;
		}

		public static string GetContentType(this ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetContentType");
			// A null item throws before the try; any failure reading the file name yields an empty
			// string.
			if (projectItem == null) throw new ArgumentNullException(nameof(projectItem));

			try
			{
				// Unknown extensions also fall through to the empty string.
				var path = projectItem.get_FileNames(0);
				if (path.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
				{
					return "text/x-csharp";
				}

				if (path.EndsWith(".vb", StringComparison.OrdinalIgnoreCase))
				{
					return "text/vnd.vbnet";
				}

				if (path.EndsWith(".resx", StringComparison.OrdinalIgnoreCase))
				{
					return "text/xml";
				}
			}
			catch { }

			return string.Empty;
		}
	}
}
