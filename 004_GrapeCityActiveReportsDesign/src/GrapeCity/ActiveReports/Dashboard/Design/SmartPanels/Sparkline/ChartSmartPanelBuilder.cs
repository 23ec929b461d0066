/*
 * Assembles wizard navigators for the sparkline chart smart panel. Each factory method takes the
 * designer, uses its report item's Site as the service provider for a new WizardGroup, and adds
 * one WizardStep per page. Each step pairs a page control with a title, a subtitle and an icon
 * from the resources. The static constructor injects the dashboard resources before any of these
 * methods run, so the resource lookups in the steps resolve against them. The home wizard carries
 * the full page set, while the other methods build single-page wizards for editing a group's data,
 * filters or interactive filters.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Sparkline
{
    using Resources = GrapeCity.ActiveReports.Design.Resources;
    /// <summary>
    /// Sparkline Smart Panel builder.
    /// </summary>
    internal static class ChartSmartPanelBuilder
    {
        /// <summary>
        /// Initializes the <see cref="ChartSmartPanelBuilder"/> class.
        /// </summary>
        static ChartSmartPanelBuilder()
        {
            // Runs once, before the first call into this class, so every
            // Resources.Dashboard.Resources lookup below sees the injected resources.
            GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(Resources.Dashboard.Resources));
        }

        /// <summary>
        /// Creates the home page wizard.
        /// </summary>
        /// <param name="designer">The designer.</param>
        /// <returns>Wizard Navigator.</returns>
        public static IWizardNavigator CreateHomePageWizard(SparklineChartDesigner designer)
        {
            // The item's Site is the service provider handed to the wizard group.
            var serviceProvider = designer.ReportItem.Site;
            IWizardNavigator wizard = new WizardGroup(null, null, serviceProvider);
            // Steps are added in display order, eight in all: general, data, appearance,
            // visibility, navigation, filters, sorting and data output. Each page is constructed
            // here, so every call builds fresh pages for the designer.
            wizard.Steps.Add(new WizardStep(wizard, new ChartGeneralPage(designer), Resources.Dashboard.Resources.SparklineSmartPanelGeneralPageTitle, Resources.Dashboard.Resources.SparklineSmartPanelGeneralTitle, Resources.Dashboard.Resources.DashboardGeneral_16));
            wizard.Steps.Add(new WizardStep(wizard, new ChartDataPage(designer), Resources.Dashboard.Resources.SparklineSmartPanelDataPageTitle, Resources.Dashboard.Resources.SparklineSmartPanelDataTitle, Resources.SmartPanels.Common.Data_16));
            wizard.Steps.Add(new WizardStep(wizard, new ChartAppearancePage(designer), Resources.Dashboard.Resources.SparklineSmartPanelAppearancePageTitle, Resources.Dashboard.Resources.SparklineSmartPanelAppearanceTitle, Resources.SmartPanels.Common.Appearance_16));
            wizard.Steps.Add(new WizardStep(wizard, new ChartVisibilityPage(designer), Resources.Dashboard.Resources.SparklineSmartPanelVisibilityPageTitle, Resources.Dashboard.Resources.SparklineSmartPanelVisibilityTitle, Resources.Dashboard.Resources.Visibility_16));
            wizard.Steps.Add(new WizardStep(wizard, new ChartNavigationPage(designer), Resources.Dashboard.Resources.SparklineSmartPanelNavigationPageTitle, Resources.Dashboard.Resources.SparklineSmartPanelNavigationTitle, Resources.Dashboard.Resources.Navigation_16));
            wizard.Steps.Add(new WizardStep(wizard, new ChartFiltersPage(designer), Resources.Dashboard.Resources.SparklineSmartPanelFiltersPageTitle, Resources.Dashboard.Resources.SparklineSmartPanelFiltersTitle, Resources.SmartPanels.Common.Filters_16));
            wizard.Steps.Add(new WizardStep(wizard, new ChartSortingPage(designer), Resources.Dashboard.Resources.SparklineSmartPanelSortingPageTitle, Resources.Dashboard.Resources.SparklineSmartPanelSortingTitle, Resources.Dashboard.Resources.Sorting_16));
            wizard.Steps.Add(new WizardStep(wizard, new ChartDataOutputPage(designer), Resources.Dashboard.Resources.SparklineSmartPanelDataOutputPageTitle, Resources.Dashboard.Resources.SparklineSmartPanelDataOutputTitle, Resources.SmartPanels.Common.Data_Output_16));
            return wizard;
        }

        /// <summary>
        /// Creates the group edit page wizard.
        /// </summary>
        /// <param name="designer">The designer.</param>
        /// <returns>Wizard Navigator.</returns>
        public static IWizardNavigator CreateGroupEditPageWizard(SparklineChartDesigner designer)
        {
            var serviceProvider = designer.ReportItem.Site;
            IWizardNavigator wizard = new WizardGroup(null, null, serviceProvider);
            // Holds only the data page, the same kind of page the home wizard shows second.
            wizard.Steps.Add(new WizardStep(wizard, new ChartDataPage(designer), Resources.Dashboard.Resources.SparklineSmartPanelDataPageTitle, Resources.Dashboard.Resources.SparklineSmartPanelDataTitle, Resources.SmartPanels.Common.Data_16));
            return wizard;
        }

        /// <summary>
        /// Creates the filters page wizard.
        /// </summary>
        /// <param name="designer">The designer.</param>
        /// <returns>Wizard Navigator.</returns>
        public static IWizardNavigator CreateFiltersPageWizard(SparklineChartDesigner designer)
        {
            var serviceProvider = designer.ReportItem.Site;
            IWizardNavigator wizard = new WizardGroup(null, null, serviceProvider);
            // Uses the filters page and titles from the home wizard, paired with the common data
            // icon.
            wizard.Steps.Add(new WizardStep(wizard, new ChartFiltersPage(designer), Resources.Dashboard.Resources.SparklineSmartPanelFiltersPageTitle, Resources.Dashboard.Resources.SparklineSmartPanelFiltersTitle, Resources.SmartPanels.Common.Data_16));
            return wizard;
        }

        /// <summary>
        /// Creates the interactive filters page wizard.
        /// </summary>
        /// <param name="designer">The designer.</param>
        /// <returns>Wizard Navigator.</returns>
        public static IWizardNavigator CreateInteractiveFiltersPageWizard(SparklineChartDesigner designer)
        {
            var serviceProvider = designer.ReportItem.Site;
            IWizardNavigator wizard = new WizardGroup(null, null, serviceProvider);
            // This page comes from a factory that takes the Site and a collection designer
            // wrapping the item's interactive filters list, not from a constructor taking the
            // chart designer.
            var interactiveFiltersPage = InteractiveFiltersPage.Create(designer.ReportItem.Site, new InteractiveFiltersCollectionDesigner(designer.ReportItem.CustomData.InteractiveFilters));
            wizard.Steps.Add(new WizardStep(wizard, interactiveFiltersPage, Resources.Dashboard.Resources.SparklineSmartPanelInteractiveFiltersPageTitle, Resources.Dashboard.Resources.SparklineSmartPanelInteractiveFiltersTitle, Resources.SmartPanels.Common.InteractiveFilters_16));
            return wizard;
        }
    }
}
