/*
 * Builds the wizard groups behind the matrix designer's smart panels: one main panel, two panels
 * that open the row or column group list, one filter panel, and two per-group editors. Each
 * builder makes a new WizardGroup bound to the matrix report item's Site. It then appends
 * WizardStep objects, each built with that group, a new page for the given designer, a title
 * resource and a 16-pixel icon resource. The panel is returned to the caller unshown, and no state
 * is kept between calls.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    /// <summary>
    /// Every call creates its own group and page instances, so panels never share a page object,
    /// even when two are built for the same designer.
    /// </summary>
    internal static class MatrixSmartPanelBuilder
    {
        /// <summary>
        /// Makes the main panel with seven steps in this order: general, visibility, navigation,
        /// filters, row groups, column groups and data output.
        /// </summary>
        public static WizardGroup BuildMainSmartPanel(MatrixDesigner designer)
        {
            // The two null arguments are passed as they stand; only the Site from
            // designer.ReportItem ties the group to the design surface, so a designer with a null
            // ReportItem throws here.
            WizardGroup wizardGroup = new WizardGroup(null, null, designer.ReportItem.Site);

            // The main panel's steps pass both a title and a title name, while the narrower
            // builders below pass only a title before the icon.
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGeneralPage(designer), Resources.MatrixSmartPanel.MatrixGeneralPageTitle,Resources.MatrixSmartPanel.MatrixGeneralPageTitleName, Resources.MatrixSmartPanel.General_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixVisibilityPage(designer), Resources.MatrixSmartPanel.MatrixVisibilityPageTitle, Resources.MatrixSmartPanel.MatrixVisibilityPageTitleName, Resources.MatrixSmartPanel.Visibility_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixNavigationPage(designer), Resources.MatrixSmartPanel.MatrixNavigationPageTitle, Resources.MatrixSmartPanel.MatrixNavigationPageTitleName, Resources.MatrixSmartPanel.Navigation_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixFilterPage(designer), Resources.MatrixSmartPanel.MatrixFilterPageTitle, Resources.MatrixSmartPanel.MatrixFilterPageTitleName, Resources.MatrixSmartPanel.Filters_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixRowGroupsListPage(designer), Resources.MatrixSmartPanel.MatrixRowGroupsPageTitle, Resources.MatrixSmartPanel.MatrixRowGroupsPageTitleName, Resources.MatrixSmartPanel.Row_Groups_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixColumnGroupsListPage(designer), Resources.MatrixSmartPanel.MatrixColumnGroupsPageTitle, Resources.MatrixSmartPanel.MatrixColumnGroupsPageTitleName, Resources.MatrixSmartPanel.Column_Groups_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixDataOutputPage(designer),Resources.MatrixSmartPanel.MatrixDataOutputPageTitle, Resources.MatrixSmartPanel.MatrixDataOutputPageTitleName, Resources.MatrixSmartPanel.Data_Output_16));

            return wizardGroup;
        }

        /// <summary>
        /// Makes a one-step panel holding the row group list; index goes unchanged to the
        /// MatrixRowGroupsListPage constructor, which decides what it selects.
        /// </summary>
        public static WizardGroup BuildRowGroupingSmartPanel(MatrixDesigner designer, int index)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, designer.ReportItem.Site);

            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixRowGroupsListPage(designer, index), Resources.MatrixSmartPanel.MatrixRowGroupsPageTitle, Resources.MatrixSmartPanel.Row_Groups_16));
            return wizardGroup;
        }

        /// <summary>
        /// Same as the row version, but uses the column group list page and the column titles and
        /// icon.
        /// </summary>
        public static WizardGroup BuildColumnGroupingSmartPanel(MatrixDesigner designer, int index)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, designer.ReportItem.Site);

            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixColumnGroupsListPage(designer, index), Resources.MatrixSmartPanel.MatrixColumnGroupsPageTitle, Resources.MatrixSmartPanel.Column_Groups_16));
            return wizardGroup;
        }

        /// <summary>
        /// Makes a one-step panel with the matrix-level filter page, the same page type as the
        /// fourth step of the main panel.
        /// </summary>
        public static WizardGroup BuildFiltersSmartPanel(MatrixDesigner designer)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, designer.ReportItem.Site);

            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixFilterPage(designer), Resources.MatrixSmartPanel.MatrixFilterPageTitle, Resources.MatrixSmartPanel.Filters_16));
            return wizardGroup;
        }

        /// <summary>
        /// Makes the editor for a single row group: all six pages get the same targetGroup, so
        /// every step edits that one group.
        /// </summary>
        public static WizardGroup BuildRowGroupsSmartPanel(MatrixDesigner designer, MatrixGroupsPageBase targetGroup)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, designer.ReportItem.Site);

            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsGeneralPage(designer, targetGroup), Resources.MatrixSmartPanel.MatrixRowGroupsGeneralPageTitle, Resources.MatrixSmartPanel.Row_Groups_16));
            // From this step on, the filter, sorting and data-output icons come from the shared
            // CommonSmartPanel resources, not the matrix-specific ones.
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsFiltersPage(designer, targetGroup), Resources.MatrixSmartPanel.MatrixRowGroupsFiltersPageTitle, Resources.CommonSmartPanel.Filters_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsSortingPage(designer, targetGroup), Resources.MatrixSmartPanel.MatrixRowGroupsSortingPageTitle, Resources.CommonSmartPanel.Sorting_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsVisibilityPage(designer, targetGroup), Resources.MatrixSmartPanel.MatrixRowGroupsVisibilityPageTitle, Resources.MatrixSmartPanel.Row_Groups_Visibility_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsDataOutputPage(designer, targetGroup), Resources.MatrixSmartPanel.MatrixRowGroupsDataOutputPageTitle, Resources.CommonSmartPanel.Data_Output_16));
            // The layout step exists only in the row-group editor and reuses the data-output icon.
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsLayoutPage(designer, targetGroup), Resources.MatrixSmartPanel.MatrixRowGroupsLayoutPageTitle, Resources.CommonSmartPanel.Data_Output_16));
            return wizardGroup;
        }

        /// <summary>
        /// Mirrors the row-group editor with column titles and icons, but has five steps with no
        /// layout page.
        /// </summary>
        public static WizardGroup BuildColumnGroupsSmartPanel(MatrixDesigner designer, MatrixGroupsPageBase targetGroup)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, designer.ReportItem.Site);

            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsGeneralPage(designer, targetGroup), Resources.MatrixSmartPanel.MatrixColumnGroupsGeneralPageTitle, Resources.MatrixSmartPanel.Column_Groups_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsFiltersPage(designer, targetGroup), Resources.MatrixSmartPanel.MatrixColumnGroupsFiltersPageTitle, Resources.CommonSmartPanel.Filters_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsSortingPage(designer, targetGroup), Resources.MatrixSmartPanel.MatrixColumnGroupsSortingPageTitle, Resources.CommonSmartPanel.Sorting_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsVisibilityPage(designer, targetGroup), Resources.MatrixSmartPanel.MatrixColumnGroupsVisibilityPageTitle, Resources.MatrixSmartPanel.Column_Groups_Visibility_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsDataOutputPage(designer, targetGroup), Resources.MatrixSmartPanel.MatrixColumnGroupsDataOutputPageTitle, Resources.CommonSmartPanel.Data_Output_16));
            return wizardGroup;
        }
    }
}
