/*
 * Builds a report file name that does not clash with files already in the target project. The
 * public overload names the report first. The private overload then cleans the name, finds the
 * project whose Name equals the namespace taken from the wizard replacements, and raises a
 * trailing number until IsReportNameExist finds no file with that name in the project's item tree.
 * Both private steps must run on the UI thread.
 */
using GrapeCity.ActiveReports.Rdl.Tools;

using Microsoft.VisualStudio.Shell;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.VisualStudio
{
    /// <summary>
    /// Helper Class for VS Wizard
    /// </summary>
    public class WizardHepler
    {
        #region Public Methods

        /// <summary>  
        /// Method returns a unique name which does not match any file already present in project  
        /// </summary>  
        /// <param name="report">PageReport or SectionReport</param>  
        /// <param name="reportName">Original newly created name</param> 
        /// <param name="automationObject">EnvDTE.DTE</param>  
        /// <param name="replacements">Wizard replacement parameters</param>  
        /// <returns>Unique name</returns>  
        public static string GetUniqueName(object report, string reportName, object automationObject, Dictionary<string, string> replacements)
        {
            string name = string.Empty;
            var pageReport = report as PageReport;
            if (pageReport != null)
            {
                // The name passed on is read back from the report after it is assigned.
                pageReport.Report.Name = reportName;
                name = GetUniqueName(automationObject, replacements, pageReport.ReportName, ".rdlx");
            }
            else
            {
                var sectionReport = report as SectionReport;
                if (sectionReport != null) 
                {
                   sectionReport.Name = reportName;
                   name = GetUniqueName(automationObject, replacements, sectionReport.Name, ".rpx");
                }
            }
            // An object that is neither report type gives an empty string.
            return name;
        }

        private static string GetUniqueName(object automationObject, Dictionary<string, string> replacements, string prefix, string extension)
        {
            ThreadHelper.ThrowIfNotOnUIThread("GetUniqueName");
            prefix = MakeValidName(prefix);
            string result = prefix + extension;
            EnvDTE.DTE dte = automationObject as EnvDTE.DTE;
            // Without a DTE, or without either namespace replacement, the cleaned name is returned
            // unchecked.
            if (dte == null)
            {
                return result;
            }

            string rootNamespace = null;
            if (replacements.TryGetValue("$defaultnamespace$", out rootNamespace) == false)
            {
                if (replacements.TryGetValue("$rootnamespace$", out string safeProjectName) == false)
                {
                    return result;
                }
                // Split with no arguments splits on whitespace, so only the first word of the root
                // namespace is used.
                rootNamespace = safeProjectName.Split()[0];
            }

            string pattern = "\\d+$";
            Match numberMatch = Regex.Match(prefix, pattern);
            prefix = Regex.Replace(prefix, pattern, "");
            foreach (EnvDTE.Project project in (Array)dte.ActiveSolutionProjects)
            {
                // Only projects whose Name equals the namespace are checked. If none matches, the
                // cleaned name is returned as is.
                if (rootNamespace != project.Name)
                {
                    continue;
                }
                // Trailing digits seed the counter. For prefix Report3 the base is Report and
                // counting starts at 3, and the first pass rebuilds Report3.rdlx, so a taken
                // Report3.rdlx leads to Report4.rdlx. With no digits, counting starts at 1 and
                // gives Report1.rdlx. A digit run too large for int makes int.Parse throw.
                int sequenceNumber = numberMatch.Success ? int.Parse(numberMatch.Value) : 1;
                while (IsReportNameExist(project.ProjectItems, result))
                {
                    result = string.Format("{0}{1}{2}", prefix, sequenceNumber, extension);
                    sequenceNumber++;
                }
            }

            return result;
        }

        /// <summary>  
        /// Method to iterate all the items under the project and check if any of the file name matches to the file name which is to be created  
        /// </summary>  
        /// <param name="projectItems">project items</param>  
        /// <param name="newReportName">file name to be checked</param>  
        /// <returns>true if file name already exists, else false </returns>  
        private static bool IsReportNameExist(EnvDTE.ProjectItems projectItems, string newReportName)
        {
            ThreadHelper.ThrowIfNotOnUIThread("IsReportNameExist");
            bool ret = false;
            foreach (EnvDTE.ProjectItem item in projectItems)
            {
                // Folder items are searched recursively, and the folder's own file names are still
                // compared below.
                if (item.Kind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" ||
                   item.Kind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}")
                {
                    ret = IsReportNameExist(item.ProjectItems, newReportName);
                    if (ret)
                    {
                        return ret;
                    }
                }
                for (short i = 0; i < item.FileCount; i++)
                {
                    // The == comparison is case-sensitive, so report1.rdlx does not match
                    // Report1.rdlx.
                    if (Path.GetFileName(item.FileNames[i]) == newReportName)
                    {
                        return true;
                    }
                }
            }
            return ret;
        }
        internal static string MakeValidName(string name)
        {
            // Each run of the characters <>:|?*" becomes one underscore. Everything up to the last
            // slash or backslash is then dropped, so "a/b:c" becomes "b_c", and null becomes an
            // empty string.
            var validName = Regex.Replace(name ?? string.Empty, "[<>:|?*\"]+", "_");
            return validName.Substring(validName.LastIndexOfAny(new[] { '\\', '/' }) + 1);
        }
        #endregion
    }
}
