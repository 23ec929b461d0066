/*
 * Adds assembly references to the Visual Studio project that owns a designer, reports whether that
 * project is a web project, exposes a theme manager and runs actions under a system-aware DPI
 * scope. AddReference walks from the designer host's ProjectItem to the project's automation
 * object. It references the type's assembly and then each assembly that assembly references,
 * handing every name or path to a reflection-based helper. Reference failures are swallowed, so a
 * reference that cannot be added is skipped.
 */
using System;
using System.ComponentModel.Design;
using System.Reflection;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Utilities;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Serializer
{
	internal sealed class CodeDomPackageService : ICodeDomPackageService
	{
		private readonly _DTE _dte;

		public CodeDomPackageService(_DTE dte)
		{
			_dte = dte;
		}

		void ICodeDomPackageService.AddReference(IDesignerHost host, Type type)
		{
			ThreadHelper.ThrowIfNotOnUIThread("AddReference");
			// A missing link anywhere from host to ProjectItem, to containing project, to its
			// automation object ends the method without adding anything.
			var projectItem = host.GetService(typeof(ProjectItem)) as ProjectItem;
			if (projectItem == null)
				return;
			if (projectItem.ContainingProject == null)
				return;
			var project = projectItem.ContainingProject.Object;
			if (project == null)
				return;

			Assembly assembly = type.Assembly;

			try
			{
				var assemblyPath = new Uri(assembly.EscapedCodeBase).LocalPath;
				// Global assembly cache assemblies are added by full display name first, falling
				// back to the local path taken from the code base URI; other assemblies go
				// straight to that path.
				if (assembly.GlobalAssemblyCache)
				{
					try
					{
						AddReference(project, assembly.FullName);
					}
					catch
					{
						AddReference(project, assemblyPath);
					}
				}
				else
					AddReference(project, assemblyPath);
			}
			catch
			{ }

			// Each dependency must load in this process to be referenced. One that fails to load
			// is skipped; one that loads is added by full name, falling back to its file path.
			foreach (var name in assembly.GetReferencedAssemblies())
			{
				Assembly referenceAssembly;
				try
				{
					referenceAssembly = Assembly.Load(name);
				}
				catch
				{
					continue;
				}

				try
				{
					AddReference(project, referenceAssembly.FullName);
				}
				catch
				{
					try
					{
						var referenceAssemblyName = new Uri(referenceAssembly.EscapedCodeBase).LocalPath;
						AddReference(project, referenceAssemblyName);
					}
					catch
					{
					}
				}
			}
		}

		private static void AddReference(object vsProject, string reference)
		{
            // The VSLangProj types are looked up by name, first in VSLangProj and then in
            // Microsoft.VisualStudio.Interop. The second lookup throws when the type is absent,
            // and the callers' catch blocks absorb that.
            var vsProjectType = Type.GetType("VSLangProj.VSProject, VSLangProj", false) ?? 
                Type.GetType("VSLangProj.VSProject, Microsoft.VisualStudio.Interop", true);
            
            var referencesProp = vsProjectType.GetProperty("References");
            var referencesValue = referencesProp.GetValue(vsProject);
            
            var referencesType = Type.GetType("VSLangProj.References, VSLangProj", false) ?? 
                Type.GetType("VSLangProj.References, Microsoft.VisualStudio.Interop", true);
            
            // Invokes References.Add(string) on the project's References collection, so reference
            // may be either an assembly name or a file path.
            var addMethod = referencesType.GetMethod("Add", new Type[] { typeof(string) });
            addMethod.Invoke(referencesValue, new object[] { reference });
		}

		bool ICodeDomPackageService.IsWebProject(IDesignerHost host)
		{
			ThreadHelper.ThrowIfNotOnUIThread("IsWebProject");
			return ProjectHelper.IsWebProject(host);
		}

		public IThemeManager ThemeManager => GrapeCity.ActiveReports.Serializer.ThemeManager.Instance;

        void ICodeDomPackageService.RunInSystemAwareDpiScope(Action action)
		{
            try
            {
                RunInSystemAwareDpiScopeImpl(action);
            }
            catch
            {
                action();
            }
        }

		/// <summary>
		/// Kept as a separate non-inlined method so the DpiAwareness call is resolved only when
		/// this method runs, which lets the caller's catch fall back to calling the action
		/// directly.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Obfuscation(Feature = "renaming", Exclude = true)]
		private static void RunInSystemAwareDpiScopeImpl(Action action)
		{
			using (DpiAwareness.EnterDpiScope(DpiAwarenessContext.SystemAware))
			{
				action.Invoke();
			}
		}
	}
}
