/*
 * Builds the wizard groups that make up the report designer's smart panel, each step pairing a
 * page with its titles and icon. The main panel chains extension methods that append to one group,
 * so the call order fixes the step order. The other public builders create a fresh group holding a
 * single page, or, for a report parameter, a three-page child group. The static constructor
 * injects embedded resources between the two resource types once, before any builder runs.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Tools;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    static class ReportSmartPanelBuilder
    {
        /// <summary>
        /// Runs once, before the first member of the class is used, so the resources are injected
        /// before any page or title resource is read.
        /// </summary>
        static ReportSmartPanelBuilder()
        {
            EmbeddedResourceManager.InjectTo(typeof(ReportSmartPanel), typeof(CommonSmartPanel));
        }

        public static WizardGroup BuildMainSmartPanel(ReportDesigner reportDesigner)
        {
            var main = new WizardGroup(null, null, reportDesigner.Component.Site);
            // General is added with Steps.Add directly and therefore stays first, ahead of
            // everything the chain appends.
            main.Steps.Add(new WizardStep(main, new ReportGeneralPage(reportDesigner),
                    ReportSmartPanel.ReportSmartPanelGeneralPageTitle,
                    ReportSmartPanel.ReportSmartPanelGeneralTitle,
                    CommonResources.ReportSmartPanelGeneralIconSmall));

            // The document map receives the group after the General step exists and before the
            // rest of the chain is appended.
            reportDesigner.DocumentMap.AddStep(main);

            // With slicers enabled, the resulting order is General, Appearance, Parameters,
            // Slicers, Resources, References, Data Output and Themes. With slicers disabled,
            // Slicers is simply left out of that sequence.
            var wizard = main.AddReportAppearancePage(reportDesigner)
                .AddReportParametersPage(reportDesigner, null);
            if (reportDesigner.SlicersEnabled) wizard = wizard.AddReportSlicersPage(reportDesigner, null);
            return wizard.AddReportResourcesPage(reportDesigner)
                .AddReportReferencesPage(reportDesigner)
                .AddReportDataOutputPage(reportDesigner)
                .AddReportThemesSmartPanel(reportDesigner);
        }

        #region Main Steps

        static WizardGroup AddReportAppearancePage(this WizardGroup wizard, ReportDesigner reportDesigner) =>
            wizard.Add(new WizardStep(wizard, new ReportAppearancePage(reportDesigner),
                ReportSmartPanel.ReportSmartPanelAppearancePageTitle,
                ReportSmartPanel.ReportSmartPanelAppearanceTitle,
                ReportSmartPanel.Appearance_16));

        static WizardGroup AddReportDataOutputPage(this WizardGroup wizard, ReportDesigner reportDesigner) =>
            wizard.Add(new WizardStep(wizard, new ReportDataOutputPage(reportDesigner),
                ReportSmartPanel.ReportSmartPanelDataOutputPageTitle,
                ReportSmartPanel.ReportSmartPanelDataOutputTitle,
                ReportSmartPanel.Data_Output_16));

        /// <summary>
        /// The slicer is handed to the page as is. The main panel passes null, while
        /// BuildReportSlicersSmartPanel forwards the caller's value.
        /// </summary>
        static WizardGroup AddReportSlicersPage(this WizardGroup wizard, ReportDesigner reportDesigner, GrapeCity.ActiveReports.PageReportModel.ReportSlicer slicer) =>
            wizard.Add(new WizardStep(wizard, new ReportSlicersPage(reportDesigner, slicer),
                ReportSmartPanel.ReportSmartPanelSlicersPageTitle,
                ReportSmartPanel.ReportSmartPanelSlicersTitle,
                CommonResources.ReportSmartPanelSlicersIconSmall));

        #endregion

        #region Report Parameters Page

        /// <summary>
        /// Same as the two-argument overload with no parameter, which is what the main panel also
        /// passes.
        /// </summary>
        public static WizardGroup BuildReportParametersSmartPanel(ReportDesigner reportDesigner) => BuildReportParametersSmartPanel(reportDesigner, null);

        public static WizardGroup BuildReportSlicersSmartPanel(ReportDesigner reportDesigner, GrapeCity.ActiveReports.PageReportModel.ReportSlicer slicer = null) =>
            new WizardGroup(null, null, reportDesigner.Component.Site)
            .AddReportSlicersPage(reportDesigner, slicer);

        public static WizardGroup BuildReportParametersSmartPanel(ReportDesigner reportDesigner, GrapeCity.ActiveReports.PageReportModel.ReportParameter parameter) =>
            new WizardGroup(null, null, reportDesigner.Component.Site)
            .AddReportParametersPage(reportDesigner, parameter);

        static WizardGroup AddReportParametersPage(this WizardGroup wizard, ReportDesigner reportDesigner, GrapeCity.ActiveReports.PageReportModel.ReportParameter parameter) =>
            wizard.Add(new WizardStep(wizard, new ReportParametersListPage(reportDesigner, parameter),
                ReportSmartPanel.ReportSmartPanelParametersPageTitle,
                ReportSmartPanel.ReportSmartPanelParametersTitle,
                CommonResources.ReportSmartPanelParametersIconSmall));

        /// <summary>
        /// All three child pages receive the same list page, which ties the child group to that
        /// list page's state. These steps take a title and an icon but no separate page title,
        /// unlike the top-level steps.
        /// </summary>
        public static WizardGroup BuildReportParameterChildSmartPanel(ReportParametersListPage page, ReportDesigner reportDesigner)
        {
            var main = new WizardGroup(null, null, reportDesigner.Component.Site);
            main.Steps.Add(new WizardStep(main, new ReportParameterGeneralPage(page, reportDesigner),
                    ReportSmartPanel.ReportSmartPanelParametersGeneralPageTitle,
                    ReportSmartPanel.General_16));
            main.Steps.Add(new WizardStep(main, new ReportParametersValidValuesPage(page, reportDesigner),
                    ReportSmartPanel.ReportSmartPanelParametersValidValuesPageTitle,
                    ReportSmartPanel.Data_Output_16));
            main.Steps.Add(new WizardStep(main, new ReportParametersDefaultValuesPage(page, reportDesigner),
                    ReportSmartPanel.ReportSmartPanelParametersDefaultValuesPageTitle,
                    CommonResources.ReportSmartPanelParametersIconSmall));
            return main;
        }
        #endregion

        #region Report Resource Page

        public static WizardGroup BuildReportResourcesSmartPanel(ReportDesigner reportDesigner) =>
            new WizardGroup(null, null, reportDesigner.Component.Site)
            .AddReportResourcesPage(reportDesigner);

        static WizardGroup AddReportResourcesPage(this WizardGroup wizard, ReportDesigner reportDesigner) =>
            wizard.Add(new WizardStep(wizard, new ReportResourcesPage(reportDesigner),
                ReportSmartPanel.ReportSmartPanelResourcesPageTitle,
                ReportSmartPanel.ReportSmartPanelResourcesTitle,
                CommonResources.ReportSmartPanelResourcesIconSmall));
        #endregion

        /// <summary>
        /// Returns the same group it was given so that the Add… extensions can be chained. A step
        /// is appended on every call, including a duplicate one.
        /// </summary>
        static WizardGroup Add(this WizardGroup wizard, WizardStep step)
        {
            wizard.Steps.Add(step);
            return wizard;
        }

        #region Report References Page

        public static WizardGroup BuildReportReferencesSmartPanel(ReportDesigner reportDesigner) =>
            new WizardGroup(null, null, reportDesigner.Component.Site)
            .AddReportReferencesPage(reportDesigner);

        static WizardGroup AddReportReferencesPage(this WizardGroup wizard, ReportDesigner reportDesigner) =>
            wizard.Add(new WizardStep(wizard, new ReportReferencesPage(reportDesigner),
                ReportSmartPanel.ReportSmartPanelReferencesPageTitle,
                ReportSmartPanel.ReportSmartPanelReferencesTitle,
                ReportSmartPanel.References_16));
        #endregion

        #region Report Themes Page

        public static WizardGroup BuildReportThemesSmartPanel(ReportDesigner reportDesigner) =>
            new WizardGroup(null, null, reportDesigner.Component.Site)
            .AddReportThemesSmartPanel(reportDesigner);

        static WizardGroup AddReportThemesSmartPanel(this WizardGroup wizard, ReportDesigner reportDesigner) =>
            wizard.Add(new WizardStep(wizard, new ReportThemesListPage(reportDesigner),
                ReportSmartPanel.ReportSmartPanelThemePageTitle,
                ReportSmartPanel.ReportSmartPanelThemeTitle,
                CommonResources.ReportSmartPanelResourcesIconSmall));
        #endregion
    }
}
