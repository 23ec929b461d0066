/*
 * Ensures a project's licenses.licx file exists and holds one line for each licensed type passed
 * in. UpdateLicx first searches the project tree with FindFileInProject, which walks every
 * non-folder item through a visitor that can stop the walk early. If no file is found, it creates
 * one, in the project root for web site projects or in the Properties or My Project folder
 * otherwise, and adds it to the project. It then merges the new lines in with MergeLicxLines and
 * rewrites the file. Failures are shown in a message box unless the IDE's UI is suppressed, and
 * every method that touches IDE objects must be called on the UI thread.
 */
#pragma warning disable IDE1006,IDE0044,CA1824,IDE0052,IDE0028,IDE0060,IDE0051
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
    public static class LicxEditor
    {
        /// <summary>
        /// Returns true to keep visiting and false to end the whole walk.
        /// </summary>
        private delegate bool ProjectItemsVisitor(ProjectItem item);

        private const string LicensesFileName = "licenses.licx";

        public static string FindFileInProject(Project project, string fileName)
        {
            string result = null;
            // The local function below captures result, so setting it inside the visitor is how
            // the found path gets back to this method.
            VisitAllNonFolderProjectItems(project, OnProjectItem);

            bool OnProjectItem(ProjectItem item)
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(FindFileInProject));

                string? path = item.get_FileNames(0);
                // Case-insensitive suffix test on the item's first file name. The first match in
                // walk order is kept, and returning false stops the walk.
                if (path.EndsWith(fileName, StringComparison.InvariantCultureIgnoreCase))
                {
                    result = path;
                    return false;
                }

                return true;
            }
            return result;
        }

        private static void VisitAllNonFolderProjectItems(Project projectToVisit, ProjectItemsVisitor visitor)
        {
            ThreadHelper.ThrowIfNotOnUIThread("VisitAllNonFolderProjectItems");

            // One flag is shared by reference through every recursion level. A false from the
            // visitor deep inside a folder therefore also ends the loops of all enclosing folders.
            var stopTraversal = false;
            VisitAllNonFolderProjectItems(projectToVisit.ProjectItems, visitor, ref stopTraversal);
        }

        private static void VisitAllNonFolderProjectItems(ProjectItems projectItems, ProjectItemsVisitor visitor, ref bool stopTraversal)
        {
            if (projectItems == null)
                return;

            ThreadHelper.ThrowIfNotOnUIThread("VisitAllNonFolderProjectItems");

            foreach (ProjectItem? projectItem in projectItems)
            {
                // Checked before each item, so the walk ends at the item after the one where the
                // visitor asked to stop.
                if (stopTraversal)
                    return;

                if (projectItem.Properties == null)
                {
                    continue; // no Properties - not interesting at all. Lets skip it.
                }
                // Folder items are descended into and never passed to the visitor; every other
                // item goes to the visitor.
                if (IsFolderKind(projectItem.Kind))
                    VisitAllNonFolderProjectItems(projectItem.ProjectItems, visitor, ref stopTraversal);
                else if (!visitor(projectItem))
                    stopTraversal = true;
            }
        }

        private static bool IsFolderKind(string itemKind)
        {
            // Either of these two kind GUIDs marks an item as a folder. The comparison is exact
            // and case-sensitive.
            return itemKind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" ||
                   itemKind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}";
        }

        private static readonly string StrProjectKindWebSite = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";

        public static void UpdateLicx(_DTE dte, Project project, IDictionary<string, string> types)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateLicx));
            try
            {
                string licxPath = FindFileInProject(project, LicensesFileName);
                // No licx file exists in the project yet, so one has to be created.
                if (string.IsNullOrEmpty(licxPath))
                {
                    string directory = null;
                    // Returns an empty string when the property can't be read. A new DirectoryInfo
                    // with an empty path then throws, and the outer catch reports it as an edit
                    // failure.
                    string path = GetPropertyValueSafe(project.Properties, "FullPath");
                    if (!new DirectoryInfo(path).Exists) // directory does not exists
                    {
                        // project does not really exist or its path is fake 
                        return;
                    }
                    if (IsWebSiteProject(project))
                    {
                        licxPath = Path.Combine(path, LicensesFileName);
                    }
                    else
                    {
                        // C# projects keep the file under Properties; projects in any other
                        // language keep it under My Project.
                        string myProjDirName = project.CodeModel.Language == CodeModelLanguageConstants.vsCMLanguageCSharp ? "Properties" : "My Project";
                        directory = Path.Combine(path, myProjDirName);
                        licxPath = Path.Combine(directory, LicensesFileName);
                    }
                    try
                    {
                        // directory stays null for web site projects, so only the Properties or My
                        // Project folder is ever created here.
                        if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }
                        // Creates an empty file and closes its handle at once, so AddFromFile and
                        // the later read and write can open it.
                        File.Create(licxPath).Dispose();
                        project.ProjectItems.AddFromFile(licxPath);
                    }
                    catch (Exception exc)
                    {
                        // Creation failures get their own message, and the method stops without
                        // reading or writing the file.
                        ReportError(dte, "ActiveReports could not add a new licenses.licx file. Additional Information:\n" + exc.Message);
                        return;
                    }
                }
                if (string.IsNullOrEmpty(licxPath))
                {
                    return;
                }
                // Reads every line, merges, and overwrites the whole file. Existing lines keep
                // their order, and new entries are appended at the end.
                var mergedItems = MergeLicxLines(File.ReadAllLines(licxPath), types);
                File.WriteAllLines(licxPath, mergedItems);
            }
            catch (Exception exc)
            {
                ReportError(dte, "ActiveReports could not edit your licenses.licx file. Additional Information:\n" + exc.Message);
                return;
            }
        }

        internal static IEnumerable<string> MergeLicxLines(IEnumerable<string> existingLines, IDictionary<string, string> types )
        {
            // Copies the input into a list so new entries can be appended.
            var items = existingLines.ToList();
            foreach (var type in types)
            {
                // Only the first comma-separated part of the value, trimmed, is kept. A key
                // "A.Ctl" with value "A.Lib, Version=..." produces the line "A.Ctl, A.Lib".
                string assemblyName = type.Value.Split(',')[0].Trim();
                string licItem = type.Key + ", " + assemblyName;
                // Substring match: an existing line that already contains this text with more
                // after it, such as a version, counts as present, and nothing is added.
                var itemExists = items.Any(s => s.Contains(licItem));
                if (!itemExists)
                    items.Add(licItem);
            }
            // Drops every empty line, including blank ones already in the file. The filter is lazy
            // and runs only when the caller enumerates the result.
            return items.Where(i => !string.IsNullOrEmpty(i));
        }

        private static bool IsWebSiteProject(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsWebSiteProject));

            if (project == null)
                return false;
            // Web site projects are recognized only by their Kind GUID, compared
            // case-insensitively.
            if (project.Kind.Equals(StrProjectKindWebSite, StringComparison.InvariantCultureIgnoreCase))
                return true;
            return false;
        }

        private static void ReportError(_DTE dte, string message)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(ReportError));

            // If reading SuppressUI throws, the flag stays false and the error is shown.
            bool dteSuppressed = false;
            try
            {
                dteSuppressed = ((DTE)dte).SuppressUI;
            }
            catch
            {
            }
            // The dialog is parented to the IDE main window through that window's handle.
            if (!dteSuppressed)
                System.Windows.Forms.MessageBox.Show(System.Windows.Forms.Control.FromHandle((IntPtr)((DTE)dte).MainWindow.HWnd), message, "ActiveReports Web Design", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }

        private static string GetPropertyValueSafe(this Properties props, string name)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetPropertyValueSafe));

            try
            {
                // Any failure, such as a missing property or a null value, returns an empty string
                // instead of throwing.
                return props.Item(name).Value.ToString();
            }
            catch
            {
            }
            return string.Empty;
        }
    }
}
