/*
 * Builds wizard navigators for a bullet chart designer: the home wizard holds eight steps
 * (general, data, appearance, ranges, labels, navigation, visibility and data output), each with a
 * page title, title and icon from resources, while the range wizard holds only the ranges step.
 * Both take their services from the report item's site.
 */
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using DashboardResources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
using SmartPanelResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// The BulletChartWizardFactory static class.
	/// </summary>
	internal static class BulletChartWizardFactory
	{
		static BulletChartWizardFactory()
		{
			// A static constructor runs once, before either factory method runs, so this injection
			// always precedes their DashboardResources reads.
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(DashboardResources));
		}

		public static IWizardNavigator CreateHomePageWizard(BulletChartDesigner designer)
		{
			// The same site is passed by BulletChartPanelBase to every bullet chart panel, so the
			// navigator and its pages share one service provider.
			var serviceProvider = designer.ReportItem.Site;
			var navigator = WizardStep.CreateWizardNavigator(null, null, serviceProvider);
			// Each panel constructor builds its editors at once, so creating this navigator
			// creates the controls for every page up front.
			navigator.Steps.Add(new WizardStep(navigator, new BulletChartGeneralPanel(designer), DashboardResources.BulletChartSmartPanelGeneralPageTitle, DashboardResources.BulletChartSmartPanelGeneralTitle, DashboardResources.DashboardGeneral_16));
			navigator.Steps.Add(new WizardStep(navigator, new BulletChartDataPanel(designer), DashboardResources.BulletChartSmartPanelDataPageTitle, DashboardResources.BulletChartSmartPanelDataTitle, SmartPanelResources.Data_16));
			navigator.Steps.Add(new WizardStep(navigator, new AppearancePanel(designer), DashboardResources.BulletChartSmartPanelAppearancePageTitle, DashboardResources.BulletChartSmartPanelAppearanceTitle, SmartPanelResources.Appearance_16));
			// This is the same ranges panel type that CreateEditRangeWizard shows alone.
			navigator.Steps.Add(new WizardStep(navigator, new BulletChartRangesPanel(designer), DashboardResources.BulletChartSmartPanelRangesPageTitle, DashboardResources.BulletChartSmartPanelRangesTitle, DashboardResources.Range_16));
			navigator.Steps.Add(new WizardStep(navigator, new BulletChartLabelsPanel(designer), DashboardResources.BulletChartSmartPanelLabelsPageTitle, DashboardResources.BulletChartSmartPanelLabelsTitle, DashboardResources.Labels_16));
			navigator.Steps.Add(new WizardStep(navigator, new BulletChartNavigationPanel(designer), DashboardResources.BulletChartSmartPanelNavigationPageTitle, DashboardResources.BulletChartSmartPanelNavigationTitle, DashboardResources.Navigation_16));
			navigator.Steps.Add(new WizardStep(navigator, new BulletChartVisibilityPanel(designer), DashboardResources.BulletChartSmartPanelVisibilityPageTitle, DashboardResources.BulletChartSmartPanelVisibilityTitle, DashboardResources.Visibility_16));
			navigator.Steps.Add(new WizardStep(navigator, new DataOutputSmartPanel(designer), DashboardResources.BulletChartSmartPanelDataOutputPageTitle, DashboardResources.BulletChartSmartPanelDataOutputTitle, SmartPanelResources.Data_Output_16));
			return navigator;
		}

		public static IWizardNavigator CreateEditRangeWizard(BulletChartDesigner designer)
		{
			var serviceProvider = designer.ReportItem.Site;
			var navigator = WizardStep.CreateWizardNavigator(null, null, serviceProvider);
			// A new panel is built on every call, so its second-range check box and editor start
			// from the designer's current Ranges count (checked when it is greater than 1).
			navigator.Steps.Add(new WizardStep(navigator, new BulletChartRangesPanel(designer), DashboardResources.BulletChartSmartPanelRangesPageTitle, DashboardResources.BulletChartSmartPanelRangesTitle, DashboardResources.Range_16));
			return navigator;
		}
	}
}
