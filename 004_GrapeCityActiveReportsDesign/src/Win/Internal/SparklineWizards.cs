/*
 * Creates the wizard navigators that open the sparkline settings pages. Each factory method
 * creates a navigator on the report item's site and adds WizardStep entries, each pairing a page
 * with a page title, a title and an icon, then returns it. The home wizard holds eight steps,
 * added in this order: general, data, appearance, visibility, navigation, filters, sorting and
 * data output. The other wizards hold one step each, for data, filters or interactive filters.
 * Pages are constructed anew on every call, so each navigator gets its own page instances.
 */
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class SparklineWizards
	{
		/// <summary>
		/// Runs before the first factory method is used, passing the Dashboard resource type to
		/// EmbeddedResourceManager.InjectTo before any of the resource strings and icons below are
		/// read.
		/// </summary>
		static SparklineWizards()
		{
			EmbeddedResourceManager.InjectTo(typeof(Resources.Dashboard.Resources));
		}

        /// <summary>
        /// Every page here reads the designer's ReportItem. The data and sorting pages both index
        /// the first data row grouping, so they edit the same grouping.
        /// </summary>
        public static IWizardNavigator CreateHomePageWizard(SparklineChartDesigner designer)
        {
			var serviceProvider = designer.ReportItem.Site;
			// Only the service provider is given; both other arguments are passed as null.
			IWizardNavigator navigator = WizardStep.CreateWizardNavigator(null, null, serviceProvider);
			navigator.Steps.Add(new WizardStep(navigator,
				new SparklineGeneralPanel(designer),
				Resources.Dashboard.Resources.SparklineSmartPanelGeneralPageTitle,
				Resources.Dashboard.Resources.SparklineSmartPanelGeneralTitle,
				Resources.Dashboard.Resources.DashboardGeneral_16
			));

			navigator.Steps.Add(new WizardStep(navigator,
				new SparklineDataPanel(designer),
				Resources.Dashboard.Resources.SparklineSmartPanelDataPageTitle,
				Resources.Dashboard.Resources.SparklineSmartPanelDataTitle,
				Resources.SmartPanels.Common.Data_16
			));

			navigator.Steps.Add(new WizardStep(navigator,
				new SparklineAppearancePanel(designer),
				Resources.Dashboard.Resources.SparklineSmartPanelAppearancePageTitle,
				Resources.Dashboard.Resources.SparklineSmartPanelAppearanceTitle,
				Resources.SmartPanels.Common.Appearance_16
			));

			navigator.Steps.Add(new WizardStep(navigator,
				new SparklineVisibilityPanel(designer),
				Resources.Dashboard.Resources.SparklineSmartPanelVisibilityPageTitle,
				Resources.Dashboard.Resources.SparklineSmartPanelVisibilityTitle,
				Resources.Dashboard.Resources.Visibility_16
			));

			navigator.Steps.Add(new WizardStep(navigator,
				new SparklineNavigationPanel(designer),
				Resources.Dashboard.Resources.SparklineSmartPanelNavigationPageTitle,
				Resources.Dashboard.Resources.SparklineSmartPanelNavigationTitle,
				Resources.Dashboard.Resources.Navigation_16
			));

			navigator.Steps.Add(new WizardStep(navigator,
				new SparklineFiltersPage(designer),
				Resources.Dashboard.Resources.SparklineSmartPanelFiltersPageTitle,
				Resources.Dashboard.Resources.SparklineSmartPanelFiltersTitle,
				Resources.SmartPanels.Common.Filters_16
			));


			navigator.Steps.Add(new WizardStep(navigator,
				new SparklineSortingPanel(designer),
				Resources.Dashboard.Resources.SparklineSmartPanelSortingPageTitle,
				Resources.Dashboard.Resources.SparklineSmartPanelSortingTitle,
				Resources.Dashboard.Resources.Sorting_16
			));

			navigator.Steps.Add(new WizardStep(navigator,
				new DataOutputPanel(designer),
				Resources.Dashboard.Resources.SparklineSmartPanelDataOutputPageTitle,
				Resources.Dashboard.Resources.SparklineSmartPanelDataOutputTitle,
				Resources.SmartPanels.Common.Data_Output_16
			));

			return navigator;
        }

		/// <summary>
		/// Opens only the data page, which edits the series value and the first data row grouping.
		/// </summary>
		public static IWizardNavigator CreateGroupEditPageWizard(SparklineChartDesigner designer)
		{
			var serviceProvider = designer.ReportItem.Site;
			IWizardNavigator navigator = WizardStep.CreateWizardNavigator(null, null, serviceProvider);

			navigator.Steps.Add(new WizardStep(navigator,
				new SparklineDataPanel(designer),
				Resources.Dashboard.Resources.SparklineSmartPanelDataPageTitle,
				Resources.Dashboard.Resources.SparklineSmartPanelDataTitle,
				Resources.SmartPanels.Common.Data_16
			));

			return navigator;
		}

		/// <summary>
		/// Single-step navigator holding only the filters page.
		/// </summary>
		public static IWizardNavigator CreateFiltersPageWizard(SparklineChartDesigner designer)
		{
			var serviceProvider = designer.ReportItem.Site;
			IWizardNavigator navigator = WizardStep.CreateWizardNavigator(null, null, serviceProvider);

			navigator.Steps.Add(new WizardStep(navigator,
				new SparklineFiltersPage(designer),
				Resources.Dashboard.Resources.SparklineSmartPanelFiltersPageTitle,
				Resources.Dashboard.Resources.SparklineSmartPanelFiltersTitle,
				Resources.SmartPanels.Common.Data_16
			));

			return navigator;
		}

		/// <summary>
		/// Builds the interactive filters page from a collection designer over
		/// CustomData.InteractiveFilters, not from a sparkline page class.
		/// </summary>
		public static IWizardNavigator CreateInteractiveFiltersPageWizard(SparklineChartDesigner designer)
		{
			var serviceProvider = designer.ReportItem.Site;
			IWizardNavigator navigator = WizardStep.CreateWizardNavigator(null, null, serviceProvider);
			// The collection designer wraps the item's interactive filter collection and is handed
			// to InteractiveFiltersPage.Create together with the item's site.
			var onFiltersProvider = new Design.DdrDesigner.Designers.InteractiveFiltersCollectionDesigner(designer.ReportItem.CustomData.InteractiveFilters);
			var onFiltersPage = Design.DdrDesigner.Designers.InteractiveFiltersPage.Create(
				designer.ReportItem.Site, onFiltersProvider);

			navigator.Steps.Add(new WizardStep(navigator,
				onFiltersPage,
				Resources.Dashboard.Resources.SparklineSmartPanelInteractiveFiltersPageTitle,
				Resources.Dashboard.Resources.SparklineSmartPanelInteractiveFiltersTitle,
				Resources.SmartPanels.Common.InteractiveFilters_16
			));

			return navigator;
		}
	}
}
