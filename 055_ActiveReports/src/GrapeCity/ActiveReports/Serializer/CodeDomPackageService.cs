/*
 * Adds assembly references to the Visual Studio project that owns a designer host, reports whether
 * that project is a web project, and runs actions under a system-aware DPI scope. The interface
 * AddReference finds the project through the host's ProjectItem and adds the type's own assembly
 * and then every assembly it references. Each add goes through the private AddReference, which
 * looks up VSLangProj's References.Add(string) by reflection at run time. Failures along the way
 * are caught, so a reference that cannot be added is skipped without notice. ThemeManager returns
 * one shared instance.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using EnvDTE;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Utilities;
using VSLangProj;

namespace GrapeCity.ActiveReports.Serializer
{
    internal sealed class CodeDomPackageService : ICodeDomPackageService
    {
        private readonly _DTE _dte;

        public IThemeManager ThemeManager => global::GrapeCity.ActiveReports.Serializer.ThemeManager.Instance;

        public CodeDomPackageService(_DTE dte) => _dte = dte;

        void ICodeDomPackageService.AddReference(System.ComponentModel.Design.IDesignerHost host, Type type)
        {
            // Throws when called off the UI thread; the DTE project objects used below are only
            // touched after this check.
            ThreadHelper.ThrowIfNotOnUIThread();

            var item = host.GetService(typeof(ProjectItem)) as ProjectItem;
            // A host with no ProjectItem, no containing project or no project automation object
            // ends the call quietly with nothing added.
            if (item == null)
                return;
            if (item.ContainingProject == null)
                return;

            object project = item.ContainingProject.Object;
            if (project == null)
                return;

            System.Reflection.Assembly asm = type.Assembly;
            try
            {
                // strangely when this assembly is in the GAC this fails, even when we create the uri from the assembly location
                string localLocation = new Uri(asm.EscapedCodeBase).LocalPath;
                // For an assembly from the GAC, the full display name is tried first and the local
                // file path is the fallback. For any other assembly, the path is used directly.
                if (asm.GlobalAssemblyCache)
                {
                    try
                    {
                        AddReference(project, asm.FullName);
                    }
                    catch
                    {
                        AddReference(project, localLocation);
                    }
                }
                else
                    AddReference(project, localLocation);
            }
            catch { }

            //also add the references of the report control
            foreach (AssemblyName name in asm.GetReferencedAssemblies())
            {
                // Each referenced assembly is loaded just to learn its full name and code base. A
                // name that fails to load is skipped; otherwise the full name is tried first and
                // then the file path.
                System.Reflection.Assembly comp = null;
                try
                { comp = System.Reflection.Assembly.Load(name); }
                catch { continue; }
                try
                { AddReference(project, comp.FullName); }
                catch
                {
                    try
                    {
                        string loc = new Uri(comp.EscapedCodeBase).LocalPath;
                        AddReference(project, loc);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Looks up VSProject first in the VSLangProj assembly and then in
        /// Microsoft.VisualStudio.Interop. The second lookup throws if the type is found in
        /// neither, and the public AddReference catches that.
        /// </summary>
        private static void AddReference(object vsProject, string reference)
        {
            Type vsprojectType = Type.GetType("VSLangProj.VSProject, VSLangProj", false)
                ?? Type.GetType("VSLangProj.VSProject, Microsoft.VisualStudio.Interop", true);
            PropertyInfo referencesProperty = vsprojectType.GetProperty("References");
            object references = referencesProperty.GetValue(vsProject);

            Type referencesType = Type.GetType("VSLangProj.References, VSLangProj", false)
                ?? Type.GetType("VSLangProj.References, Microsoft.VisualStudio.Interop", true);
            // Without specifying the parameter type, but using "MethodInfo addMethod = refsType.GetMethod("Add")" would fail with an
            // "Ambiguous match found" exception. This is a .Net bug: http://support.microsoft.com/kb/939440
            MethodInfo addMethod = referencesType.GetMethod("Add", new Type[] { typeof(string) });
            // An exception from Add reaches the caller wrapped in a TargetInvocationException. The
            // caller's catch blocks use that to fall back from the full name to the file path.
            addMethod.Invoke(references, new object[] { reference });
        }

        bool ICodeDomPackageService.IsWebProject(System.ComponentModel.Design.IDesignerHost host)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            return ProjectHelper.IsWebProject(host);
        }

        void ICodeDomPackageService.RunInSystemAwareDpiScope(Action action)
        {
            // started tells two failures apart. If entering the DPI scope fails before the action
            // begins, the action runs again with no scope. An exception thrown by the action
            // itself propagates unchanged.
            bool started = false;
            try
            {
                RunInSystemAwareDpiScopeImpl(() => { started = true; action(); });
            }
            catch when (!started)
            {
                action();
            }
        }

        /// <summary>
        /// NoInlining keeps the DpiAwareness references in their own method. Any failure to resolve
        /// them then surfaces at this call, inside the caller's try.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        private static void RunInSystemAwareDpiScopeImpl(Action action)
        {
            // Disposing the scope restores the previous DPI awareness context when the action
            // returns or throws.
            using (DpiAwareness.EnterDpiScope(DpiAwarenessContext.SystemAware)) // To keep backward compatibility with apps on .NET4x
            {
                action();
            }
        }
    }
}
