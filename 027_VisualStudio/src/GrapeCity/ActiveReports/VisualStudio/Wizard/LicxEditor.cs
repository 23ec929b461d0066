using EnvDTE;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

#nullable enable
namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
    /// <summary>
    /// The class managing the selection of licenses.licx file and updating it.
    /// </summary>
    public static class LicxEditor
    {
        /// <summary>
        /// Indicates the file name for licenses.licx.
        /// </summary>
        private const string LicensesFileName = "licenses.licx";

        /// <summary>
        /// Project kind string for web site.
        /// </summary>
        private const string StrProjectKindWebSite = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";
        /// <summary>
        /// Returns file path for item in given project.
        /// </summary>
        /// <param name="project">Project object.</param>
        /// <param name="fileName">File name.</param>
        /// <returns>File path.</returns>
        public static string FindFileInProject(Project project, string fileName)
        {
            // This stays null when no file matches. Callers must treat the return value as
            // possibly null, whatever the non-nullable signature says.
            string? result = null;

            VisitAllNonFolderProjectItems(project, item =>
            {
                ThreadHelper.ThrowIfNotOnUIThread("FindFileInProject");
                // Only the first file name of each item is checked.
                var fileNames = item.FileNames[0];

                // This is a case-insensitive suffix match on the full path. The name
                // "licenses.licx" would also match a file called "oldlicenses.licx". Returning
                // true tells the traversal to keep going.
                if (!fileNames.EndsWith(fileName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }

                result = fileNames;
                // Returning false stops the traversal, so the first match in traversal order wins.
                return false;
            });

            return result!;
        }

        /// <summary>
        /// Delegate for enumeration of project items.
        /// </summary>
        /// <param name="item">ProjectItem.</param>
        /// <returns>Is true then continue, otherwise break.</returns>
        private delegate bool ProjectItemsVisitor(ProjectItem item);
        /// <summary>
        /// Enumerates all project items.
        /// </summary>
        /// <param name="projectToVisit">Project.</param>
        /// <param name="visitor">ProjectItem visitor.</param>
        private static void VisitAllNonFolderProjectItems(Project projectToVisit, ProjectItemsVisitor visitor)
        {
            ThreadHelper.ThrowIfNotOnUIThread("VisitAllNonFolderProjectItems");

            bool stopTraversal = false;
            // The flag is shared by reference across the recursion, so a stop in a nested folder
            // also ends the loops at every outer level.
            VisitAllNonFolderProjectItems(projectToVisit.ProjectItems, visitor, ref stopTraversal);
        }
        /// <summary>
        /// Iterates all items in the projectItems recursively.
        /// </summary>
        /// <param name="projectItems">Item collection.</param>
        /// <param name="visitor">visitor class.</param>
        /// <param name="stopTraversal">Stop signal.</param>
        private static void VisitAllNonFolderProjectItems(ProjectItems projectItems, ProjectItemsVisitor visitor, ref bool stopTraversal)
        {
            if (projectItems == null)
                return;

            ThreadHelper.ThrowIfNotOnUIThread("VisitAllNonFolderProjectItems");
            foreach (ProjectItem projectItem in projectItems)
            {
                // The flag is checked before each item, so once the visitor returns false no
                // further item is visited.
                if (stopTraversal)
                {
                    return;
                }
                // Items without properties are skipped entirely. They are neither visited nor
                // descended into.
                if (projectItem.Properties!=null)
                {
                    if (IsFolderKind(projectItem.Kind))
                    {
                        VisitAllNonFolderProjectItems(projectItem.ProjectItems, visitor, ref stopTraversal);
                    }
                    else if (!visitor(projectItem))
                    {
                        stopTraversal = true;
                    }
                }
            }
        }
        /// <summary>
        /// Returns whether the item kind is folder or not.
        /// </summary>
        /// <param name="itemKind">Item kind.</param>
        /// <returns>Result.</returns>
        private static bool IsFolderKind(string itemKind)
        {
            // These are the two item-kind GUIDs treated as folders. Folders are only recursed into
            // and never passed to the visitor.
            return itemKind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" ||
                   itemKind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}";
        }

        /// <summary>
        /// Updates licenses.licx file.
        /// </summary>
        /// <param name="dte">DTE inteface.</param>
        /// <param name="project">Project to modify licx.</param>
        /// <param name="types">Type dictionary to modify type.FullName=>AssemblyName</param>
        public static void UpdateLicx(_DTE dte, Project project, IDictionary<string, string> types)
        {
            ThreadHelper.ThrowIfNotOnUIThread("UpdateLicx");
            try
            {
                // This is null or empty when the project has no licenses file yet, and the file is
                // then created below.
                string? licxPath = FindFileInProject(project, LicensesFileName);

                if (string.IsNullOrEmpty(licxPath))
                {    // add new licx
                    string? basedir = null;
                    // This yields an empty string when the property is missing.
                    string projectDir = project.Properties.GetPropertyValueSafe("FullPath");
                    // A missing or empty project directory ends the call quietly, without creating
                    // anything or reporting an error.
                    if (!new DirectoryInfo(projectDir).Exists)
                    {
                        return; // the directory should exist, but whatever, skip
                    }// determine file path and create file
                    // Web site projects keep the file in the project root, so basedir stays null
                    // and no folder is created.
                    if (IsWebSiteProject(project))
                    {
                        licxPath = Path.Combine(projectDir, LicensesFileName);
                    }
                    else
                    {
                        // C# projects keep metadata in "Properties", other languages in "My Project"
                        string metaDataDirectory = project.CodeModel.Language == "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}"
                            ? "Properties"
                            : "My Project";

                        basedir = Path.Combine(projectDir, metaDataDirectory);
                        licxPath = Path.Combine(basedir, LicensesFileName);
                    }
                    try
                    {
                        // The metadata folder is created only when it is missing.
                        if(!string.IsNullOrEmpty(basedir) && !Directory.Exists(basedir))
                        {
                            Directory.CreateDirectory(basedir);
                        }
                        // This creates an empty file, or truncates an existing one, and then adds
                        // it to the project. Any failure is reported and ends the call before the
                        // file is edited.
                        File.Create(licxPath).Dispose();
                        project.ProjectItems.AddFromFile(licxPath);
                    }
                    catch (Exception e)
                    {
                        ReportError(dte, "ActiveReports could not add a new licenses.licx file. Additional Information:\n" + e.Message);
                        return;
                    }
                }

                bool writable = !string.IsNullOrEmpty(licxPath);
                if (!writable)
                    return;

                // Lines are appended in the order the dictionary enumerates. Existing lines are
                // kept unchanged, apart from empty lines, which are removed when the file is
                // written.
                var lines = File.ReadAllLines(licxPath).ToList();
                foreach (var type in types)
                {
                    // trim off version information
                    var typeParts = type.Value.Split(',');
                    var assemblyName = typeParts[0].Trim();
                    // Licx string format: Namespace.MyClass, MyAssemblyName
                    var licItem = $"{type.Key}, {assemblyName}";
                    // This is a substring test. An entry is skipped when any existing line
                    // contains it, including longer lines. This keeps repeated runs from adding
                    // duplicates.
                    if (!lines.Any(s => s.Contains(licItem)))
                        lines.Add(licItem);
                }
                File.WriteAllLines(licxPath, lines.Where(i => !string.IsNullOrEmpty(i)));
            }
            catch (Exception e)
            {
                // Any failure is shown to the user instead of being thrown to the caller.
                ReportError(dte, "ActiveReports could not edit your licenses.licx file. Additional Information:\n" + e.Message);
            }

        }
        /// <summary>
        /// Returns whether the project is website project or not.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <returns>Result.</returns>
        private static bool IsWebSiteProject(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread("IsWebSiteProject");
            if (project == null)
            {
                return false;
            }
            // The project-kind comparison ignores case.
            return project.Kind.Equals(StrProjectKindWebSite, StringComparison.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// Show message box.
        /// </summary>
        /// <param name="dte">DTE interface.</param>
        /// <param name="message">Message</param>
        private static void ReportError(_DTE dte, string message)
        {
            ThreadHelper.ThrowIfNotOnUIThread("ReportError");
            bool suppressUi = false;
            try
            {
                // If reading SuppressUI fails, the default of false is kept, so the message is
                // still shown.
                suppressUi = ((DTE)dte).SuppressUI;
            }
            catch
            { }

            if (!suppressUi)
            {
                // Using the main IDE window as the owner keeps the box in front of Visual Studio.
                MessageBox.Show(Control.FromHandle(new IntPtr(((DTE)dte).MainWindow.HWnd)), message, "ActiveReports Web Design", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Retrieves a property value the exception-safe way.
        /// </summary>
        /// <param name="props">Properties.</param>
        /// <param name="name">Name.</param>
        /// <returns>String.</returns>
        private static string GetPropertyValueSafe(this Properties props, string name)
        {
            ThreadHelper.ThrowIfNotOnUIThread("GetPropertyValueSafe");
            try
            {
                // A missing property, or a null value, throws here and is turned into an empty
                // string.
                return props.Item(name).Value.ToString();
            }
            catch
            {
                // if the item doesn't exist
                return string.Empty;
            }
        }
    }
}
