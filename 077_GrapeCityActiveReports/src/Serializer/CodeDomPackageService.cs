/*
 * Connects the CodeDom serializer to the Visual Studio automation model. It resolves the
 * designer's ProjectItem from the IDesignerHost, then uses it to add assembly references to the
 * project, report web projects and find the output folder, and it builds through the shared _DTE.
 * References are added to VSLangProj only through reflection, so the same code works when those
 * types live in either VSLangProj or Microsoft.VisualStudio.Interop. It also runs actions in a
 * system-aware DPI scope, and falls back to a plain call when the scope cannot be entered.
 */
using System;
using System.ComponentModel.Design;
using System.Reflection;
using System.Runtime.CompilerServices;
using EnvDTE;
using GrapeCity.ActiveReports.Design.ArDesigner;

namespace GrapeCity.ActiveReports.Serializer
{
    /// <summary>
    /// Provides a set of methods required by the CodeDom serializer for working with the VS package
    /// These methods should wrap the package functionality.
    /// </summary>
    internal sealed class CodeDomPackageService : ICodeDomPackageService
    {
        /// <summary>
        /// Automation root used only by BuildProject; it may be null, in which case builds are
        /// skipped.
        /// </summary>
        private readonly _DTE _dte;

        public CodeDomPackageService(_DTE dte)
        {
            _dte = dte;
        }

        /// <summary>
        /// Adds the type's own assembly and then each assembly it directly references, one level
        /// deep only. Failures are swallowed, so a missing project or an unresolvable reference
        /// never stops the designer. For example, a type whose assembly references System.Drawing
        /// adds both assemblies.
        /// </summary>
        void ICodeDomPackageService.AddReference(IDesignerHost host, Type type)
        {
            if (host.GetService(typeof(ProjectItem)) is not ProjectItem projectItem)
            {
                return;
            }

            if (projectItem.ContainingProject == null)
            {
                return;
            }

            // ContainingProject.Object is late-bound because AddReference only finds its concrete
            // VSLangProj type at call time.
            dynamic vsProject = projectItem.ContainingProject.Object;

            if (vsProject == null)
            {
                return;
            }

            Assembly assembly = type.Assembly;

            try
            {
                string localPath = new Uri(assembly.EscapedCodeBase).LocalPath;
                // GAC assemblies are tried by full name first and then by file path; other
                // assemblies go straight to their file path. A failure in either, including a code
                // base that is not a valid URI, is ignored by the outer catch.
                if (assembly.GlobalAssemblyCache)
                {
                    //Add sources from GAC (eg System.Windows.Forms)
                    try
                    {
                        AddReference(vsProject, assembly.FullName);
                    }
                    catch
                    {
                        AddReference(vsProject, localPath);
                    }
                }
                else
                {
                    AddReference(vsProject, localPath);
                }
            }
            catch
            {
            }

            foreach (AssemblyName assemblyName in assembly.GetReferencedAssemblies())
            {
                Assembly referencedAssembly;
                try
                {
                    // A referenced assembly that cannot be loaded is skipped instead of stopping
                    // the loop.
                    referencedAssembly = Assembly.Load(assemblyName);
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
                        string referencedLocalPath = new Uri(referencedAssembly.EscapedCodeBase).LocalPath;
                        AddReference(vsProject, referencedLocalPath);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Reads the References collection off the project through the VSLangProj.VSProject type
        /// and invokes References.Add(string). Each type is looked up in VSLangProj first, then in
        /// Microsoft.VisualStudio.Interop, where a miss throws. Any failure propagates to the
        /// caller, which then falls back to a file path.
        /// </summary>
        private static void AddReference(dynamic vsProject, string reference)
        {
            dynamic refs =
                (
                    Type.GetType("VSLangProj.VSProject, VSLangProj", false)
                    ?? Type.GetType("VSLangProj.VSProject, Microsoft.VisualStudio.Interop", true)).GetProperty("References")!.GetValue(vsProject);
            var add = (Type.GetType("VSLangProj.References, VSLangProj", false)
                    ?? Type.GetType("VSLangProj.References, Microsoft.VisualStudio.Interop", true)).GetMethod("Add", new[] { typeof(string) });
            add!.Invoke(refs, new object[] { reference });

        }

        bool ICodeDomPackageService.IsWebProject(IDesignerHost host)
        {
            return ProjectHelper.IsWebProject(host);
        }

        void ICodeDomPackageService.BuildProject()
        {
            if (_dte == null)
            {
                return;
            }

            _dte.BuildProject();
        }

        string ICodeDomPackageService.GetBinPath(IDesignerHost host)
        {
            if (host.GetService(typeof(ProjectItem)) is not ProjectItem projectItem)
            {
                return null;
            }

            return DTEHelper.GetBinPath(projectItem);
        }

        void ICodeDomPackageService.RunInSystemAwareDpiScope(Action action)
        {
            bool started = false;
            try
            {
                RunInSystemAwareDpiScopeImpl(() => { started = true; action.Invoke(); });
            }
            catch when (!started)
            {
                // Only a failure to enter the scope falls back; an exception from the action itself propagates.
                action.Invoke();
            }
        }

        /// <summary>
        /// NoInlining keeps the DPI awareness types inside this method. A failure to load them is
        /// then raised by the call inside the outer try before the action has started, so the
        /// filter can fall back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RunInSystemAwareDpiScopeImpl(Action action)
        {
            using (Microsoft.VisualStudio.Utilities.DpiAwareness.EnterDpiScope(Microsoft.VisualStudio.Utilities.DpiAwarenessContext.SystemAware))
            {
                action.Invoke();
            }
        }
    }
}
