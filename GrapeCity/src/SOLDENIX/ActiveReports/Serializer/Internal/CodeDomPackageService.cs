/*
 * Implements ICodeDomPackageService on top of a DTE instance given at construction. It adds
 * assembly references to the project that owns the designer host's ProjectItem, detects web
 * projects, builds, finds the output folder and runs an action under a system-aware DPI scope.
 * References are added through reflection on the VSProject and References types.
 */
using System;
using System.ComponentModel.Design;
using System.Reflection;
using System.Runtime.CompilerServices;

using EnvDTE;
using EnvDTE80;

using GrapeCity.ActiveReports.Design.ArDesigner;

using Microsoft.VisualStudio.Utilities;

using VSLangProj;

namespace GrapeCity.ActiveReports.Serializer.Internal
{
	internal sealed class CodeDomPackageService : ICodeDomPackageService
	{
		private readonly _DTE _dte;

		public CodeDomPackageService(_DTE dte)
		{
			_dte = dte;
		}

		/// <summary>
		/// Adds the type's own assembly, by full name first when it is in the GAC and by file path
		/// otherwise. It then tries every assembly that one directly references, by full name with
		/// the file path as fallback. Each failure is swallowed on its own so one bad reference
		/// does not stop the rest.
		/// </summary>
		void ICodeDomPackageService.AddReference(IDesignerHost host, Type type)
		{
			if (!(host.GetService(typeof(EnvDTE.ProjectItem)) is EnvDTE.ProjectItem projectItem) || projectItem.ContainingProject == null)
			{
				return;
			}
			object vsProject = projectItem.ContainingProject.Object;
			if (vsProject == null)
			{
				return;
			}
			Assembly assembly = type.Assembly;
			try
			{
				string escapedCodeBase = new Uri(assembly.EscapedCodeBase).LocalPath;
				if (assembly.GlobalAssemblyCache)
				{
					try
					{
						AddReference(vsProject, assembly.FullName);
					}
					catch
					{
						AddReference(vsProject, escapedCodeBase);
					}
				}
				else
				{
					AddReference(vsProject, escapedCodeBase);
				}
			}
			catch
			{
			}
			AssemblyName[] referencedAssemblies = assembly.GetReferencedAssemblies();
			foreach (AssemblyName name in referencedAssemblies)
			{
				Assembly referencedAssembly;
				try
				{
					referencedAssembly = Assembly.Load(name);
				}
				catch
				{
					continue;
				}
				try
				{
					AddReference(vsProject, referencedAssembly.FullName);
				}
				catch
				{
					try
					{
						string escapedCodeBase2 = new Uri(referencedAssembly.EscapedCodeBase).LocalPath;
						AddReference(vsProject, escapedCodeBase2);
					}
					catch
					{
					}
				}
			}
		}

		private static void AddReference(object vsProject, string reference)
		{
			// Each type is tried in the VSLangProj assembly, then in
			// Microsoft.VisualStudio.Interop; only the second lookup throws, and the callers catch
			// that.
			Type type = Type.GetType("VSLangProj.VSProject, VSLangProj", throwOnError: false) ?? Type.GetType("VSLangProj.VSProject, Microsoft.VisualStudio.Interop", throwOnError: true);
			Type type2 = Type.GetType("VSLangProj.References, VSLangProj", throwOnError: false) ?? Type.GetType("VSLangProj.References, Microsoft.VisualStudio.Interop", throwOnError: true);
			PropertyInfo property = type.GetProperty("References");
			MethodInfo method = type2.GetMethod("Add", new Type[1] { typeof(string) });
			object obj = property.GetValue(vsProject);
			method.Invoke(obj, new object[1] { reference });
		}

		bool ICodeDomPackageService.IsWebProject(IDesignerHost host)
		{
			return WebProjectDetector.IsWebProject(host);
		}

		void ICodeDomPackageService.BuildProject()
		{
			_DTE dte = _dte;
			if (dte != null)
			{
				DteProjectHelpers.BuildProject(dte);
			}
		}

		string ICodeDomPackageService.GetBinPath(IDesignerHost host)
		{
			if (!(host.GetService(typeof(EnvDTE.ProjectItem)) is EnvDTE.ProjectItem projectItem))
			{
				return null;
			}
			return DteProjectHelpers.GetBinPath(projectItem);
		}

		/// <summary>
		/// The started flag separates a failure before the action ran, such as the DPI helpers
		/// failing to load, from an exception thrown by the action itself. Only the first case
		/// falls back to a direct call, so the action never runs twice and its own exceptions
		/// propagate.
		/// </summary>
		void ICodeDomPackageService.RunInSystemAwareDpiScope(Action action)
		{
			bool started = false;
			try
			{
				// Reference the method here so 
				// if it fails, we can call the action directly
				RunInSystemAwareDpiScopeImpl(() => { started = true; action.Invoke(); });
			}
			catch when (!started)
			{
				action.Invoke();
			}
		}

		/// <summary>
		/// NoInlining keeps the DPI types confined to this method, so a load failure surfaces at
		/// the call inside the try above.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RunInSystemAwareDpiScopeImpl(Action action)
		{
			DpiAwarenessContext requestedDpiContext = DpiAwarenessContext.SystemAware;

			using (DpiAwareness.EnterDpiScope(requestedDpiContext))
			{
				action.Invoke();
			}
		}
	}
}
