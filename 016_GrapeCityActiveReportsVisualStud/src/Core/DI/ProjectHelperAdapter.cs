/*
 * Converts between Visual Studio project GUIDs and DTE Project objects through IVsSolution and the
 * hierarchy's automation object. Project GUID and target-framework lookups are passed on to
 * ProjectHelper. Each member that touches shell services asserts it is on the UI thread.
 */
using System;
using System.Reflection;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace GrapeCity.ActiveReports.VisualStudio.Core.DI
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ProjectHelperAdapter : IProjectHelper
    {
     /// <summary>
     /// Returns null when the solution service is unavailable, when no hierarchy matches the GUID,
     /// or when the hierarchy's root object is not a DTE Project.
     /// </summary>
     public EnvDTE.Project GetDteProjectFromGuid(Guid projectGuid)
     {
               ThreadHelper.ThrowIfNotOnUIThread();
               var solution = (IVsSolution)Package.GetGlobalService(typeof(IVsSolution));
               if (solution == null)
                  return null;

               // The HRESULT is not inspected; only a null hierarchy stops the lookup.
               solution.GetProjectOfGuid(ref projectGuid, out IVsHierarchy hierarchy);
               if (hierarchy == null)
                  return null;

               return GetDteProjectFromHierarchy(hierarchy);
     }

     private static EnvDTE.Project GetDteProjectFromHierarchy(IVsHierarchy hierarchy)
     {
               ThreadHelper.ThrowIfNotOnUIThread();
               if (hierarchy == null)
                  return null;

               // Reads the root item's extensibility object; for project types without a DTE
               // Project, the cast gives null.
               hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out object obj);
               return obj as EnvDTE.Project;
     }

      public Guid GetProjectGuid(EnvDTE.Project project)
      {
          ThreadHelper.ThrowIfNotOnUIThread();
          return ProjectHelper.GetProjectGuid(project);
      }
      /// <summary>
      /// Unlike GetProjectGuid, this member makes no UI-thread assertion of its own.
      /// </summary>
      public string[] GetTargetFrameworks(EnvDTE.Project project) => ProjectHelper.GetTargetFrameworks(project);
    }
}
