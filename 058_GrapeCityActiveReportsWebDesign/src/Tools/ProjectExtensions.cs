/*
 * Extension methods that search a Visual Studio project's item tree for a case-insensitive
 * file-name suffix. FindFile walks non-folder items depth-first through a visitor that can stop
 * the walk, and it returns the first match's full file path. TryFindProjectItem checks a folder's
 * own items before its subfolders. It returns a solution-relative path joined from the solution,
 * project, folder and item names.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Web.Design.Tools
{
    public static class ProjectExtensions
    {
        public static string FindFile(this EnvDTE.Project project, string fileName)
        {
            string result = null;
            VisitAllNonFolderProjectItems(project, item =>
            {
                // Only the first file name is compared, and only as a suffix. Returning false
                // stops the whole traversal at the first hit.
                string path = item.FileNames[0];
                if (path.EndsWith(fileName, StringComparison.InvariantCultureIgnoreCase))
                {
                    result = path;
                    return false;
                }
                return true;
            });
            return result;
        }

        public static bool TryFindProjectItem(this EnvDTE.Project project, EnvDTE._DTE dte, string itemName, out string itemPath)
        {
            itemPath = null;
            // A null anywhere along this chain, or an empty solution name, returns false without
            // searching.
            string solutionName = dte?.Solution?.Properties?.Item("Name")?.Value?.ToString();
            if (string.IsNullOrEmpty(solutionName))
            {
                return false;
            }
            // Example: solution S, project P and Global.asax inside folder F give
            // S\P\F\Global.asax.
            return FindProjectItem(project.ProjectItems, solutionName + "\\" + project.Name, itemName, out itemPath);
        }

        private static bool FindProjectItem(EnvDTE.ProjectItems projectItems, string path, string itemName, out string itemPath)
        {
            itemPath = null;
            List<EnvDTE.ProjectItem> folders = new List<EnvDTE.ProjectItem>();
            foreach (EnvDTE.ProjectItem item in projectItems)
            {
                string name = item.Name;
                if (IsFolderKind(item.Kind))
                {
                    folders.Add(item);
                }
                else if (name.EndsWith(itemName, StringComparison.InvariantCultureIgnoreCase))
                {
                    itemPath = path + "\\" + name;
                    return true;
                }
            }
            // Subfolders are searched only after every item at this level, so a match here wins
            // over any match inside its subfolders.
            foreach (EnvDTE.ProjectItem folder in folders)
            {
                if (FindProjectItem(folder.ProjectItems, path + "\\" + folder.Name, itemName, out itemPath))
                {
                    return true;
                }
            }
            return false;
        }

        private static void VisitAllNonFolderProjectItems(EnvDTE.Project projectToVisit, Func<EnvDTE.ProjectItem, bool> visitor)
        {
            bool stopTraversal = false;
            VisitAllNonFolderProjectItems(projectToVisit.ProjectItems, visitor, ref stopTraversal);
        }

        /// <summary>
        /// stopTraversal is shared by ref across the recursion, so one false from the visitor ends
        /// the loops at every level.
        /// </summary>
        private static void VisitAllNonFolderProjectItems(EnvDTE.ProjectItems projectItems, Func<EnvDTE.ProjectItem, bool> visitor, ref bool stopTraversal)
        {
            if (projectItems == null)
            {
                return;
            }
            foreach (EnvDTE.ProjectItem item in projectItems)
            {
                if (stopTraversal)
                {
                    return;
                }
                // Items whose Properties is null are skipped entirely, folders included.
                if (item.Properties != null)
                {
                    if (IsFolderKind(item.Kind))
                    {
                        VisitAllNonFolderProjectItems(item.ProjectItems, visitor, ref stopTraversal);
                    }
                    else if (!visitor(item))
                    {
                        stopTraversal = true;
                    }
                }
            }
        }

        /// <summary>
        /// Kinds equal to either GUID string, compared case-sensitively, are treated as folders and
        /// recursed into rather than visited.
        /// </summary>
        private static bool IsFolderKind(string itemKind)
        {
            return itemKind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" || itemKind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}";
        }
    }
}
