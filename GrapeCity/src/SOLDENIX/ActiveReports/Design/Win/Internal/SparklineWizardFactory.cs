/*
 * Builds wizard navigators that show sparkline designer pages. Each method creates a navigator on
 * the report item's site and adds pages to its Steps list in order, each step with a page title, a
 * heading and an icon. The home wizard holds eight steps, from general settings to data output,
 * while the group-edit and filters wizards hold one page each. Every call builds new page
 * instances, so no page is shared between navigators.
 */
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Dashboard.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
	using Common = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common;
	internal static class SparklineWizardFactory
	{
		/// <summary>
		/// Steps are added as General, Data, Appearance, Visibility, Navigation, Filters, Sorting
		/// and Data Output. The sorting page reads the item's first row grouping while it is built,
		/// so the item needs one before this runs.
		/// </summary>
		public static IWizardNavigator CreateHomePageWizard(SparklineChartDesigner designer)
		{
			var site = designer.ReportItem.Site;
			var pages = WizardStep.CreateaWizardNavigator(null, null, site);
			pages.Steps.Add(new WizardStep(
				pages,
				new SparklineGeneralPanel(designer),
				Resources.SparklineSmartPanelGeneralPageTitle,
				Resources.SparklineSmartPanelGeneralTitle,
				Resources.DashboardGeneral_16));
			pages.Steps.Add(new WizardStep(
				pages,
				new DataPanel(designer),
				Resources.SparklineSmartPanelDataPageTitle,
				Resources.SparklineSmartPanelDataTitle,
				Common.Data_16));
			pages.Steps.Add(new WizardStep(
				pages,
				new SparklineAppearancePanel(designer),
				Resources.SparklineSmartPanelAppearancePageTitle,
				Resources.SparklineSmartPanelAppearanceTitle,
				Common.Appearance_16));
			pages.Steps.Add(new WizardStep(
				pages,
				new VisibilityPanel(designer),
				Resources.SparklineSmartPanelVisibilityPageTitle,
				Resources.SparklineSmartPanelVisibilityTitle,
				global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.Visibility_16));
			pages.Steps.Add(new WizardStep(
				pages,
				new NavigationPanel(designer),
				Resources.SparklineSmartPanelNavigationPageTitle,
				Resources.SparklineSmartPanelNavigationTitle,
				global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.Navigation_16));
			pages.Steps.Add(new WizardStep(
				pages,
				new SparklineFiltersPage(designer),
				Resources.SparklineSmartPanelFiltersPageTitle,
				Resources.SparklineSmartPanelFiltersTitle,
				Common.Filters_16));
			pages.Steps.Add(new WizardStep(
				pages,
				new SortingPanel(designer),
				Resources.SparklineSmartPanelSortingPageTitle,
				Resources.SparklineSmartPanelSortingTitle,
				global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.Sorting_16));
			pages.Steps.Add(new WizardStep(
				pages,
				new DataOutputPanel(designer),
				Resources.SparklineSmartPanelDataOutputPageTitle,
				Resources.SparklineSmartPanelDataOutputTitle,
				Common.Data_Output_16));
			return pages;
		}

		/// <summary>
		/// Group editing shows only the data page, built fresh for this navigator.
		/// </summary>
		public static IWizardNavigator CreateGroupEditPageWizard(SparklineChartDesigner designer)
		{
			var site = designer.ReportItem.Site;
			var pages = WizardStep.CreateaWizardNavigator(null, null, site);
			pages.Steps.Add(new WizardStep(
				pages,
				new DataPanel(designer),
				Resources.SparklineSmartPanelDataPageTitle,
				Resources.SparklineSmartPanelDataTitle,
				Common.Data_16));
			return pages;
		}

		/// <summary>
		/// Shows only the filters page; this step uses the data icon, while the home wizard's
		/// filters step uses the filters icon.
		/// </summary>
		public static IWizardNavigator CreateFiltersPageWizard(SparklineChartDesigner designer)
		{
			var site = designer.ReportItem.Site;
			var pages = WizardStep.CreateaWizardNavigator(null, null, site);
			pages.Steps.Add(new WizardStep(
				pages,
				new SparklineFiltersPage(designer),
				Resources.SparklineSmartPanelFiltersPageTitle,
				Resources.SparklineSmartPanelFiltersTitle,
				Common.Data_16));
			return pages;
		}
	}
}
