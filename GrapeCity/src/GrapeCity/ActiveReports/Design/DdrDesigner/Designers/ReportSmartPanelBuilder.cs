/*
 * Builds the WizardGroup smart panels that the report designer shows. BuildMainSmartPanel makes
 * one group with these steps in order: General, Appearance, Parameters, Slicers (only when
 * enabled), Resources, References, Data Output and Themes. Each of the other public Build methods
 * makes a new group, bound to the component's site, that holds only one of those pages.
 * BuildReportParameterChildSmartPanel builds the three-step group used for a single parameter
 * instead. The private Add extensions append a step and return the same group, which is what lets
 * the calls chain.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal static class ReportSmartPanelBuilder
    {
        /// <summary>
        /// Runs once, before any builder method runs, so EmbeddedResourceManager.InjectTo is called
        /// with ReportSmartPanel and CommonSmartPanel before the ReportSmartPanel resources below
        /// are first read here.
        /// </summary>
        static ReportSmartPanelBuilder()
        {
            EmbeddedResourceManager.InjectTo(typeof(ReportSmartPanel), typeof(CommonSmartPanel));
        }

        public static WizardGroup BuildMainSmartPanel(ReportDesigner reportDesigner)
        {
            var group = new WizardGroup(null, null, reportDesigner.Component.Site);
            // The General step goes straight into Steps. It is the only step present when the
            // group is handed to DocumentMap.AddStep, and the remaining steps are appended to that
            // same group object afterwards.
            group.Steps.Add(new WizardStep(group, new ReportGeneralPage(reportDesigner),
                ReportSmartPanel.ReportSmartPanelGeneralPageTitle, ReportSmartPanel.ReportSmartPanelGeneralTitle, global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.ReportSmartPanelGeneralIconSmall));
            reportDesigner.DocumentMap.AddStep(group);

            // The parameters page is created with a null parameter, so no specific parameter is
            // passed to it.
            var resultGroup = group
                .AddReportAppearancePage(reportDesigner)
                .AddReportParametersPage(reportDesigner, null);

            // The slicers step is included only when SlicersEnabled is true. When it is, it sits
            // between Parameters and Resources; when it is not, Resources follows Parameters
            // directly.
            if (reportDesigner.SlicersEnabled)
            {
                resultGroup = resultGroup.AddReportSlicersPage(reportDesigner);
            }

            // Because each Add returns its input, resultGroup and the returned value are the same
            // instance that was registered with the document map.
            return resultGroup
                .AddReportResourcesPage(reportDesigner)
                .AddReportReferencesPage(reportDesigner)
                .AddReportDataOutputPage(reportDesigner)
                .AddReportThemesSmartPanel(reportDesigner);
        }

        private static WizardGroup AddReportAppearancePage(this WizardGroup group, ReportDesigner reportDesigner)
        {
            return group.Add(new WizardStep(group, new ReportAppearancePage(reportDesigner),
                ReportSmartPanel.ReportSmartPanelAppearancePageTitle, ReportSmartPanel.ReportSmartPanelAppearanceTitle, ReportSmartPanel.Appearance_16));
        }

        private static WizardGroup AddReportDataOutputPage(this WizardGroup group, ReportDesigner reportDesigner)
        {
            return group.Add(new WizardStep(group, new ReportDataOutputPage(reportDesigner),
                ReportSmartPanel.ReportSmartPanelDataOutputPageTitle, ReportSmartPanel.ReportSmartPanelDataOutputTitle, ReportSmartPanel.Data_Output_16));
        }

        /// <summary>
        /// The optional slicer is passed through unchanged to ReportSlicersPage; it is null when
        /// the caller gives none.
        /// </summary>
        private static WizardGroup AddReportSlicersPage(this WizardGroup group, ReportDesigner reportDesigner, ReportSlicer slicer = null)
        {
            return group.Add(new WizardStep(group, new ReportSlicersPage(reportDesigner, slicer),
                ReportSmartPanel.ReportSmartPanelSlicersPageTitle, ReportSmartPanel.ReportSmartPanelSlicersTitle, global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.ReportSmartPanelSlicersIconSmall));
        }

        public static WizardGroup BuildReportParametersSmartPanel(ReportDesigner reportDesigner)
        {
            // Delegates to the overload below with a null parameter.
            return BuildReportParametersSmartPanel(reportDesigner, null);
        }

        public static WizardGroup BuildReportSlicersSmartPanel(ReportDesigner reportDesigner, ReportSlicer slicer = null)
        {
            // Unlike the main panel, these standalone groups are not registered with DocumentMap.
            var group = new WizardGroup(null, null, reportDesigner.Component.Site);
            return group.AddReportSlicersPage(reportDesigner, slicer);
        }

        public static WizardGroup BuildReportParametersSmartPanel(ReportDesigner reportDesigner, ReportParameter parameter)
        {
            var group = new WizardGroup(null, null, reportDesigner.Component.Site);
            return group.AddReportParametersPage(reportDesigner, parameter);
        }

        private static WizardGroup AddReportParametersPage(this WizardGroup group, ReportDesigner reportDesigner, ReportParameter parameter)
        {
            return group.Add(new WizardStep(group, new ReportParametersListPage(reportDesigner, parameter),
                ReportSmartPanel.ReportSmartPanelParametersPageTitle, ReportSmartPanel.ReportSmartPanelParametersTitle, global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.ReportSmartPanelParametersIconSmall));
        }

        /// <summary>
        /// All three pages receive the same parameterListPage. Each step uses the WizardStep
        /// overload that takes one title and an icon, rather than separate page and step titles.
        /// </summary>
        public static WizardGroup BuildReportParameterChildSmartPanel(ReportParametersListPage parameterListPage, ReportDesigner reportDesigner)
        {
            var group = new WizardGroup(null, null, reportDesigner.Component.Site);
            group.Steps.Add(new WizardStep(group, new ReportParameterGeneralPage(parameterListPage, reportDesigner),
                ReportSmartPanel.ReportSmartPanelParametersGeneralPageTitle, ReportSmartPanel.General_16));
            group.Steps.Add(new WizardStep(group, new ReportParametersValidValuesPage(parameterListPage, reportDesigner),
                ReportSmartPanel.ReportSmartPanelParametersValidValuesPageTitle, ReportSmartPanel.Data_Output_16));
            group.Steps.Add(new WizardStep(group, new ReportParametersDefaultValuesPage(parameterListPage, reportDesigner), ReportSmartPanel.ReportSmartPanelParametersDefaultValuesPageTitle, global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.ReportSmartPanelParametersIconSmall));
            return group;
        }

        public static WizardGroup BuildReportResourcesSmartPanel(ReportDesigner reportDesigner)
        {
            var group = new WizardGroup(null, null, reportDesigner.Component.Site);
            return group.AddReportResourcesPage(reportDesigner);
        }

        private static WizardGroup AddReportResourcesPage(this WizardGroup group, ReportDesigner reportDesigner)
        {
            return group.Add(new WizardStep(group, new ReportResourcesPage(reportDesigner),
                ReportSmartPanel.ReportSmartPanelResourcesPageTitle, ReportSmartPanel.ReportSmartPanelResourcesTitle, CommonResources.ReportSmartPanelResourcesIconSmall));
        }

        /// <summary>
        /// Every Add extension above creates a new page instance on each call, so pages are never
        /// shared between groups.
        /// </summary>
        private static WizardGroup Add(this WizardGroup group, WizardStep step)
        {
            group.Steps.Add(step);
            return group;
        }

        public static WizardGroup BuildReportReferencesSmartPanel(ReportDesigner reportDesigner)
        {
            var group = new WizardGroup(null, null, reportDesigner.Component.Site);
            return group.AddReportReferencesPage(reportDesigner);
        }

        private static WizardGroup AddReportReferencesPage(this WizardGroup group, ReportDesigner reportDesigner)
        {
            return group.Add(new WizardStep(group, new ReportReferencesPage(reportDesigner),
                ReportSmartPanel.ReportSmartPanelReferencesPageTitle, ReportSmartPanel.ReportSmartPanelReferencesTitle, ReportSmartPanel.References_16));
        }

        public static WizardGroup BuildReportThemesSmartPanel(ReportDesigner reportDesigner)
        {
            var group = new WizardGroup(null, null, reportDesigner.Component.Site);
            return group.AddReportThemesSmartPanel(reportDesigner);
        }

        private static WizardGroup AddReportThemesSmartPanel(this WizardGroup group, ReportDesigner reportDesigner)
        {
            // The themes step reuses CommonResources.ReportSmartPanelResourcesIconSmall, the same
            // icon as the resources step.
            return group.Add(new WizardStep(group, new ReportThemesListPage(reportDesigner),
                ReportSmartPanel.ReportSmartPanelThemePageTitle, ReportSmartPanel.ReportSmartPanelThemeTitle, CommonResources.ReportSmartPanelResourcesIconSmall));
        }
    }
}
