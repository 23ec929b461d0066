/*
 * Lets the user pick a master report file and attaches it to the report open in the designer.
 * SetMasterReport shows an open dialog and loads the file with GetNewMasterReport. It then applies
 * the master through TrySetMaster, which checks section counts and placeholder names in
 * IsMasterApplicable and ComparePlaceHolders, renames clashing data sources and datasets, clears
 * the content report's items and copies the master's themes. Finally Reload serializes the page
 * report and loads it again. Every helper is static and shares no state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Design.ArDesigner;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using Path = System.IO.Path;

using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using System.Text;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class MasterReportHelper
    {
        /// <summary>
        /// isSuccess becomes true only after the master is applied and the report is reloaded. A
        /// cancelled dialog, an unreadable file or a refusal inside TrySetMaster leaves it false,
        /// and a missing service or report designer throws.
        /// </summary>
        public static void SetMasterReport(ReportDefinitionDesigner definitionDesigner, Designer designer, Action<ReportLoader> loadFunc, out bool isSuccess)
        {
            // Set first so that every early return below reports failure.
            isSuccess = false;

            var designerHost = definitionDesigner.DesignerHost;
            var uiService = designerHost.GetService(typeof(IUIService)) as IUIService;
            if (uiService == null)
            {
                throw new NullReferenceException("IUIService is not found");
            }

            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = GrapeCity.ActiveReports.Design.Resources.CommonResources.MasterFilesFilter;
            if (openFileDialog.ShowDialog(designer) != DialogResult.OK)
            {
                return;
            }

            var masterReportFileName = openFileDialog.FileName;
            // Returns null instead of throwing when the file cannot be loaded as a page report.
            var masterReport = GetNewMasterReport(masterReportFileName);
            if (masterReport == null)
            {
                uiService.ShowError(GrapeCity.ActiveReports.Design.Resources.CommonResources.UnableOpenMasterReport);
                return;
            }

            var contentReport = definitionDesigner.PageReport.Report;
            if (!(definitionDesigner.DesignerHost.GetDesigner(contentReport) is ReportDesigner contentReportDesigner))
            {
                throw new NullReferenceException("Can't find ReportDesigner in DesignerHost");
            }

            var masterContentService = designerHost.GetService(typeof(IMasterContentService)) as IMasterContentService;
            if (masterContentService == null)
            {
                throw new NullReferenceException("IMasterContentService is not found");
            }

            var contentReportFileName = contentReportDesigner.DocData.Path;
            // For a saved content report, the stored master name is the master's directory passed
            // through ReportHelper.GetPathRelativeTo against the content report's directory,
            // joined with the master's file name. An unsaved content report keeps the full path
            // from the dialog.
            if (!string.IsNullOrEmpty(contentReportFileName))
            {
                masterReportFileName = Path.Combine(ReportHelper.GetPathRelativeTo(Path.GetDirectoryName(masterReportFileName), Path.GetDirectoryName(contentReportFileName)), Path.GetFileName(masterReportFileName));
            }

            // TrySetMaster runs inside ComponentUpdate scopes for the Report's CustomProperties
            // and Themes properties, and both scopes are disposed before Reload runs.
            using (new ComponentUpdate(contentReport, TypeDescriptor.GetProperties(typeof(Report))[nameof(Report.CustomProperties)]))
            using (new ComponentUpdate(contentReport, TypeDescriptor.GetProperties(typeof(Report))[nameof(Report.Themes)]))
            {
                if (!TrySetMaster(masterReport, contentReport, uiService, masterContentService, masterReportFileName))
                    return;
            }


            // Reached only when TrySetMaster returned true.
            Reload(contentReportFileName, definitionDesigner.PageReport, designer, loadFunc);
            isSuccess = true;
        }

        /// <summary>
        /// Returns false with the content report untouched when the master is rejected or the user
        /// declines renaming. Renaming runs before the items are cleared and MasterReport is
        /// assigned, so a refusal there changes nothing.
        /// </summary>
        internal static bool TrySetMaster(Report masterReport, Report contentReport, IUIService uiService, IMasterContentService masterContentService, string masterReportFileName)
        {
            if (!IsMasterApplicable(masterReport, contentReport, uiService))
                return false;
            if (!TryRenameExistingDataSources(contentReport, masterReport, uiService, masterContentService))
                return false;

            ClearContentReportItems(contentReport);

            contentReport.MasterReport = masterReportFileName;
            // Themes are replaced only when the master has at least one non-empty theme; otherwise
            // the content report keeps its own themes.
            if (masterReport.Themes.Any(x => !x.IsEmptyString))
            {
                contentReport.Themes.Clear();
                foreach (var expr in masterReport.Themes.Where(x => !x.IsEmptyString))
                {
                    contentReport.Themes.Add((ExpressionInfo)expr.ToString());
                }
            }

            return true;
        }

        /// <summary>
        /// A report with sections is cleared section by section (body, page header, page footer); a
        /// report without sections is cleared at the report-level body, header and footer.
        /// Containers that are null are skipped.
        /// </summary>
        private static void ClearContentReportItems(Report contentReport)
        {
            if (contentReport.ReportSections.Count > 0)
            {
                foreach (var section in contentReport.ReportSections)
                {
                    ClearContainer(section.Body);
                    ClearContainer(section.Page?.PageHeader);
                    ClearContainer(section.Page?.PageFooter);
                }
            }
            else
            {
                ClearContainer(contentReport.Body);
                ClearContainer(contentReport.PageHeader);
                ClearContainer(contentReport.PageFooter);
            }
        }

        private static void ClearContainer(IRdlContainer container)
        {
            if (container is null)
            {
                return;
            }

            container.ReportItems.Clear();
        }

        /// <summary>
        /// Rejects a master whose section count does not fit. For example, a master with 0 sections
        /// suits a content report with 0 or 1 sections, while a master with 2 sections needs
        /// exactly 2. A content report with no master yet always gets a confirmation prompt. One
        /// that already has a master is prompted only when its placeholders differ from the new
        /// master's.
        /// </summary>
        private static bool IsMasterApplicable(Report masterReport, Report contentReport, IUIService uiService)
        {
            if ((masterReport.ReportSections.Count == 0 && contentReport.ReportSections.Count > 1) ||
                (masterReport.ReportSections.Count > 0 && masterReport.ReportSections.Count !=
                    contentReport.ReportSections.Count))
            {
                uiService.ShowError(GrapeCity.ActiveReports.Design.Resources.CommonResources.MasterReportInvalidNumberOfSections);
                return false;
            }

            var isNewReport = string.IsNullOrEmpty(contentReport.MasterReport);
            var isInvalidMaster = isNewReport || !ComparePlaceHolders(masterReport, contentReport);
            if (isInvalidMaster)
            {
                var question = isNewReport
                    ? GrapeCity.ActiveReports.Design.Resources.CommonResources.NewMasterReportDialogText
                    : GrapeCity.ActiveReports.Design.Resources.CommonResources.InvalidMasterReportDialogText;
                if (uiService.ShowMessage(question, GrapeCity.ActiveReports.Design.Resources.CommonResources.InvalidMasterReportDialogCaption, MessageBoxButtons.OKCancel) != DialogResult.OK)
                    return false;
            }

            return true;
        }

        private static bool TryRenameExistingDataSources(Report currentContentReport, Report newMasterReport, IUIService uiService, IMasterContentService masterContentService)
        {
            //Get data sources and datasets which have same name in current report and new master report
            var sameDataSources = currentContentReport.DataSources.Where(dataSource => newMasterReport.DataSources.Any(masterDataSource => masterDataSource.Name == dataSource.Name) && masterContentService.GetOwner(dataSource) != ItemOwners.Master).ToArray();
            // Every dataset not owned by the master is kept here so that parent links can be
            // updated later; only the subset sharing a name with a master dataset is renamed.
            var sameDataSets = currentContentReport.DataSets.Where(dataSet => masterContentService.GetOwner(dataSet) != ItemOwners.Master).ToArray();
            var sameDataSetsWithIdenticalNameInNewMasterReport = sameDataSets.Where(dataSet => newMasterReport.DataSets.Any(masterDataSet => masterDataSet.Name == dataSet.Name)).ToArray();

            //No conflicts
            if (sameDataSources.Length == 0 && sameDataSetsWithIdenticalNameInNewMasterReport.Length == 0)
                return true;
            // One Yes/No question covers all conflicts; No returns false before any name changes.
            if (uiService.ShowMessage(GrapeCity.ActiveReports.Design.Resources.CommonResources.SetMasterReprot_RenameDataSourcesQuestion, GrapeCity.ActiveReports.Design.Resources.CommonResources.InvalidMasterReportDialogCaption, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return false;

            foreach (var dataSource in sameDataSources)
            {
                var newName = dataSource.Name;
                // The prefix is added again until the name is free in the master. For example,
                // "Sales" becomes "Content_Sales", or "Content_Content_Sales" if the master
                // already has "Content_Sales". Names are compared case-sensitively here.
                do
                {
                    newName = "Content_" + newName;
                } while (newMasterReport.DataSources.Any(mds => mds.Name == newName));
                // Datasets are matched on the old data source name, so this must run before the
                // data source is renamed below.
                foreach (var dataSet in currentContentReport.DataSets.OfType<DataSet>())
                {
                    if (dataSet.Query.DataSourceName == dataSource.Name)
                    {
                        dataSet.Query.DataSourceName = newName;
                    }
                }
                dataSource.Name = newName;
            }
            foreach (IDataSet dataSet in sameDataSetsWithIdenticalNameInNewMasterReport)
            {
                var newName = dataSet.Name;
                do
                {
                    newName = "Content_" + newName;
                } while (newMasterReport.DataSets.Any(mds => mds.Name == newName));
                // Child datasets whose parent name matches the old name, ignoring case, are
                // pointed at the new name and keep their parent field. This must run before
                // dataSet.Name changes.
                foreach (IDataSet childDataSet in sameDataSets.Where(x => string.Equals(dataSet.Name, x.GetParentDataSetName(), StringComparison.InvariantCultureIgnoreCase)))
                {
                    childDataSet.SetParentDataSet(newName, childDataSet.GetParentFieldName());
                }
                dataSet.Name = newName;
            }

            return true;
        }

        /// <summary>
        /// Reports match when they have the same number of sections and, in each section, the
        /// header, body and footer hold the same placeholder names, ignoring order and case. Two
        /// reports with no sections always match because the loop never runs.
        /// </summary>
        internal static bool ComparePlaceHolders(Report report1, Report report2)
        {
            if (report1.ReportSections.Count != report2.ReportSections.Count)
                return false;

            for (int i = 0; i < report1.ReportSections.Count; i++)
            {
                var headerHolders1 = GetContentPlaceHolderNames(report1.ReportSections[i].Page?.PageHeader);
                var headerHolders2 = GetContentPlaceHolderNames(report2.ReportSections[i].Page?.PageHeader);
                var headerCheck = ListsAreEqual(headerHolders1, headerHolders2);

                var bodyHolders1 = GetContentPlaceHolderNames(report1.ReportSections[i].Body);
                var bodyHolders2 = GetContentPlaceHolderNames(report2.ReportSections[i].Body);
                var bodyCheck = ListsAreEqual(bodyHolders1, bodyHolders2);

                var footerHolders1 = GetContentPlaceHolderNames(report1.ReportSections[i].Page?.PageFooter);
                var footerHolders2 = GetContentPlaceHolderNames(report2.ReportSections[i].Page?.PageFooter);
                var footerCheck = ListsAreEqual(footerHolders1, footerHolders2);

                if (!headerCheck || !bodyCheck || !footerCheck)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the container recursively and collects the names of custom report items whose Type
        /// is "ContentPlaceHolder", ignoring case. It also descends into any component that is
        /// itself a container. A null container or component list gives an empty list, so callers
        /// never get null.
        /// </summary>
        private static List<string> GetContentPlaceHolderNames(IReportComponentContainer container)
        {
            var result = new List<string>();
            if (container?.Components == null)
                return result;

            foreach (var component in container.Components)
            {
                if (component is CustomReportItem cri && String.Compare("ContentPlaceHolder", cri.Type, true, CultureInfo.InvariantCulture) == 0)
                {
                    result.Add(cri.Name);
                }

                if (component is IReportComponentContainer)
                {
                    var res = GetContentPlaceHolderNames(component as IReportComponentContainer);
                    result.AddRange(res);
                }
            }

            return result;
        }

        /// <summary>
        /// Sorts both lists in place before comparing them, so the callers' lists are reordered.
        /// For example, ["b","A"] and ["a","B"] compare equal.
        /// </summary>
        private static bool ListsAreEqual(List<string> list1, List<string> list2)
        {
            if (list1 == null && list2 == null)
                return true;
            if (list1 == null || list2 == null)
                return false;
            if (list1.Count != list2.Count)
                return false;

            list1.Sort(StringComparer.InvariantCultureIgnoreCase);
            list2.Sort(StringComparer.InvariantCultureIgnoreCase);

            return list1.SequenceEqual(list2, StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Serializes the page report to a string and feeds its UTF-8 bytes to a ReportLoader that
        /// keeps the current report name. FullName is set only when a file path is known. loadFunc
        /// runs while the stream is still open, and the layout-change notification follows the
        /// load.
        /// </summary>
        internal static void Reload(string rptPath, PageReport pageReport, Designer designer, Action<ReportLoader> loadFunc)
        {
            var name = pageReport.Report.Name;
            var rsrc = ReportConverter.SaveToString(pageReport);
            using (var ms = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(rsrc)))
            {
                var reload = new ReportLoader(designer.DesignerHost, name, ms);
                if (!string.IsNullOrEmpty(rptPath))
                {
                    reload.FullName = rptPath;
                }
                loadFunc.Invoke(reload);
                ((IARDesignerService)designer).OnLayoutChanged(LayoutChangeType.ReportLoad);
            }
        }

        /// <summary>
        /// Any exception while opening or parsing the file is turned into a null result, which
        /// SetMasterReport reports as UnableOpenMasterReport.
        /// </summary>
        private static Report GetNewMasterReport(string masterReportFileName)
        {
            try
            {
                var pageReport = new PageReport(new System.IO.FileInfo(masterReportFileName));
                return pageReport.Report;
            }
            catch (Exception)
            { /* ignore */  }

            return null;
        }
    }
}
