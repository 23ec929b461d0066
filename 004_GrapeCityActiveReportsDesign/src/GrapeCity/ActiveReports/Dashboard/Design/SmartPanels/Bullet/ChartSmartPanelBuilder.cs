/*
 * Assembles the bullet chart smart panel wizards. The home wizard is one WizardGroup holding eight
 * steps in a fixed order: general, data, appearance, ranges, labels, navigation, visibility and
 * data output, each wrapping a page built for the same designer with a title, caption and icon.
 * The edit-range wizard holds only the ranges step. Both use the report item's site as the service
 * provider.
 */
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using SmartPanelResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Bullet
{
    using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
	internal static class ChartSmartPanelBuilder
	{
		/// <summary>
		/// Runs before the first use of this class, so the embedded dashboard resources are
		/// injected before any of the Resources strings and images below are read.
		/// </summary>
		static ChartSmartPanelBuilder()
		{
			EmbeddedResourceManager.InjectTo(typeof(Resources));
		}

		public static IWizardNavigator CreateHomePageWizard(BulletChartDesigner designer)
		{
			var serviceProvider = designer.ReportItem.Site;
			// Pages are constructed as their steps are added, so every page's controls exist
			// before the wizard is returned.
			var wizardNavigator = new WizardGroup(null, null, serviceProvider);

			wizardNavigator.Steps.Add(new WizardStep(wizardNavigator, new ChartGeneralPage(designer),
				Resources.BulletChartSmartPanelGeneralPageTitle, Resources.BulletChartSmartPanelGeneralTitle,
				Resources.DashboardGeneral_16));

			wizardNavigator.Steps.Add(new WizardStep(wizardNavigator, new ChartDataPage(designer),
				Resources.BulletChartSmartPanelDataPageTitle, Resources.BulletChartSmartPanelDataTitle,
				SmartPanelResources.Data_16));

			wizardNavigator.Steps.Add(new WizardStep(wizardNavigator, new ChartAppearancePage(designer),
				Resources.BulletChartSmartPanelAppearancePageTitle, Resources.BulletChartSmartPanelAppearanceTitle,
				SmartPanelResources.Appearance_16));

			wizardNavigator.Steps.Add(new WizardStep(wizardNavigator, new ChartRangesPage(designer),
				Resources.BulletChartSmartPanelRangesPageTitle, Resources.BulletChartSmartPanelRangesTitle,
				Resources.Range_16));

			wizardNavigator.Steps.Add(new WizardStep(wizardNavigator, new ChartLabelsPage(designer),
				Resources.BulletChartSmartPanelLabelsPageTitle, Resources.BulletChartSmartPanelLabelsTitle,
				Resources.Labels_16));

			wizardNavigator.Steps.Add(new WizardStep(wizardNavigator, new ChartNavigationPage(designer),
				Resources.BulletChartSmartPanelNavigationPageTitle, Resources.BulletChartSmartPanelNavigationTitle,
				Resources.Navigation_16));

			wizardNavigator.Steps.Add(new WizardStep(wizardNavigator, new ChartVisibilityPage(designer),
				Resources.BulletChartSmartPanelVisibilityPageTitle, Resources.BulletChartSmartPanelVisibilityTitle,
				Resources.Visibility_16));

			wizardNavigator.Steps.Add(new WizardStep(wizardNavigator, new ChartDataOutputPage(designer),
				Resources.BulletChartSmartPanelDataOutputPageTitle, Resources.BulletChartSmartPanelDataOutputTitle,
				SmartPanelResources.Data_Output_16));

			return wizardNavigator;
		}

		public static IWizardNavigator CreateEditRangeWizard(BulletChartDesigner designer)
		{
			var serviceProvider = designer.ReportItem.Site;
			// A fresh ranges page is created here, separate from any page held by the home wizard.
			var wizardNavigator = new WizardGroup(null, null, serviceProvider);

			wizardNavigator.Steps.Add(new WizardStep(wizardNavigator, new ChartRangesPage(designer),
				Resources.BulletChartSmartPanelRangesPageTitle, Resources.BulletChartSmartPanelRangesTitle,
				Resources.Range_16));

			return wizardNavigator;
		}
	}
}
