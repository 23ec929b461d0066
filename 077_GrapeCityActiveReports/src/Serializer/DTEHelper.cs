/*
 * Wraps EnvDTE automation calls for the serializer: building the active projects, locating the
 * output folder, searching project items by name, reading item and project properties, and
 * checking whether a .resx file has content. Property reads go through one private
 * GetPropertyValue that turns any lookup failure into an empty string. GetBinPath relies on that
 * by treating an empty value as unknown.
 */
using EnvDTE;
using EnvDTE80;
using System;
using System.IO;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Serializer
{
    internal static class DTEHelper
    {
        /// <summary>
        /// Saves every open document first so the build compiles the current designer state, and
        /// builds nothing while another build is in progress. Each active solution project is built
        /// in turn with the active configuration. The true argument waits for each build to finish
        /// before the next one starts.
        /// </summary>
        public static void BuildProject(this _DTE dte)
        {
            dte?.Documents.SaveAll();

            SolutionBuild solutionBuild = dte?.Solution.SolutionBuild;

            if (solutionBuild is not null && solutionBuild.BuildState != vsBuildState.vsBuildStateInProgress)
            {
                foreach (Project activeSolutionProject in dte.ActiveSolutionProjects)
                {
                    solutionBuild.ActiveConfiguration.Activate();
                    solutionBuild.BuildProject(solutionBuild.ActiveConfiguration.Name, activeSolutionProject.UniqueName, true);
                }
            }
        }

        /// <summary>
        /// Joins the project folder with the active configuration's OutputPath. For example, a
        /// FullPath of C:\Proj\ and an OutputPath of bin\Debug\ give C:\Proj\bin\Debug\. An empty
        /// value for either yields null, and Path.Combine returns OutputPath unchanged when it is
        /// already rooted.
        /// </summary>
        public static string GetBinPath(ProjectItem projectItem)
        {
            if (projectItem.ContainingProject == null)
            {
                return null;
            }

            string fullPath = GetFullPath(projectItem.ContainingProject);

            string activeConfigurationOutputPath =
                projectItem.ContainingProject.ConfigurationManager.ActiveConfiguration.Properties.Item("OutputPath")
                    ?.Value?.ToString();

            if (!string.IsNullOrEmpty(fullPath) && !string.IsNullOrEmpty(activeConfigurationOutputPath))
            {
                return Path.Combine(fullPath, activeConfigurationOutputPath);
            }

            return null;
        }

        public static string GetFileName(ProjectItem projectItem)
        {
            return GetPropertyValue(projectItem, "FileName");
        }

        public static string GetFullPath(Project project)
        {
            return GetPropertyValue(project, "FullPath");
        }

        public static string GetFullPath(ProjectItem projectItem)
        {
            return GetPropertyValue(projectItem, "FullPath");
        }

        /// <summary>
        /// ProjectItems.Item throws when no item has the name, so a miss is reported as null.
        /// </summary>
        public static EnvDTE.ProjectItem GetProjectItem(ProjectItems items, string name)
        {
            try
            {
                return items.Item(name);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Depth-first search that checks the direct children of rootItem by name before descending
        /// into each child in order. A direct child therefore always wins over any deeper item with
        /// the same name.
        /// </summary>
        public static EnvDTE.ProjectItem FindProjectItem(EnvDTE.ProjectItem rootItem, string name)
        {
            if (rootItem == null)
            {
                return null;
            }

            if (rootItem.ProjectItems == null)
            {
                return null;
            }

            EnvDTE.ProjectItem item = GetProjectItem(rootItem.ProjectItems, name);
            if (item != null)
            {
                return item;
            }

            foreach (EnvDTE.ProjectItem subItem in rootItem.ProjectItems)
            {
                item = FindProjectItem(subItem, name);
                if (item != null)
                {
                    return item;
                }
            }

            return null;
        }

        public static string GetPropertyValue(Project project, string name)
        {
            if (project == null)
            {
                return string.Empty;
            }

            return GetPropertyValue(project.Properties, name);
        }

        public static string GetPropertyValue(EnvDTE.ProjectItem projectItem, string name)
        {
            if (projectItem == null)
            {
                return string.Empty;
            }

            return GetPropertyValue(projectItem.Properties, name);
        }

        /// <summary>
        /// A null Value comes back as null. A missing property, or a non-string value that makes
        /// the cast throw, comes back as an empty string.
        /// </summary>
        private static string GetPropertyValue(Properties properties, string name)
        {
            try
            {
                return (string)properties.Item(name).Value;
            }
            catch
            {
                // this could at times fail, but failure here does not indicate a failure.
                // this could just be due to the Property not being set on the ProjectItem
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns true for a zero-length file or one whose lines are all blank or whitespace, such
        /// as a file holding only line breaks and spaces. Returns false as soon as one line has
        /// other text. A missing or unreadable file is logged to the console and reported as not
        /// empty.
        /// </summary>
        public static bool IsResxFileEmpty(string resxFilePath)
        {
            if (string.IsNullOrEmpty(resxFilePath))
            {
                throw new ArgumentNullException(nameof(resxFilePath));
            }

            try
            {
                FileInfo fileInfo = new FileInfo(resxFilePath);
                if (fileInfo.Length == 0)
                {
                    return true;
                }

                using (StreamReader reader = new StreamReader(resxFilePath))
                {
                    string? currentLine;
                    while ((currentLine = reader.ReadLine()) != null)
                    {
                        if (!string.IsNullOrWhiteSpace(currentLine))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error checking .resx file: " + ex.Message);
                return false;
            }
        }
    }
}
