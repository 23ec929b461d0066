/*
 * Assembles the wizard groups shown in the BandedList designer's smart panel. There is one
 * multi-step main panel, single-page panels for the groups list, the filters and band actions, and
 * a multi-step panel for editing one group. Each builder creates a new WizardGroup tied to the
 * report item's site. It then appends steps, each wrapping a newly built page, a title and an icon
 * from the resource classes. Nothing is cached between calls, so every call yields new page
 * instances bound to the given designer.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel;

/// <summary>
/// Constructs smart panel wizard groups for the BandedList designer.
/// </summary>
internal static class BandedListSmartPanelBuilder
{
	/// <summary>
	/// A static constructor runs once, before the first builder call, so the resource injection
	/// into the two smart panel resource types is done before any builder reads their titles or
	/// icons.
	/// </summary>
	static BandedListSmartPanelBuilder() => EmbeddedResourceManager.InjectTo(typeof(BandedListSmartPanel), typeof(CommonSmartPanel));

	/// <summary>
	/// Builds the main smart panel wizard group for the BandedList designer.
	/// </summary>
	/// <returns>The smart panel wizard group.</returns>
	public static WizardGroup BuildMainSmartPanel(BandedListDesigner designer)
	{
		// This dereferences designer.ReportItem, so neither may be null; the steps below are
		// appended in this order: general, visibility, navigation, groups, filters, data output.
		var group = new WizardGroup(null, null, designer.ReportItem.Site);
		group.Steps.Add(new WizardStep(group, new BandedListGeneralPage(designer), BandedListSmartPanel.BandedListSmartPanelGeneralPageTitle, BandedListSmartPanel.BandedListSmartPanelGeneralTitle, BandedListSmartPanel.General_16));
		group.Steps.Add(new WizardStep(group, new BandedListVisibilityPage(designer), BandedListSmartPanel.BandedListSmartPanelVisibilityPageTitle, BandedListSmartPanel.BandedListSmartPanelVisibilityTitle, BandedListSmartPanel.Visibility_16));
		group.Steps.Add(new WizardStep(group, new BandedListNavigationPage(designer), BandedListSmartPanel.BandedListSmartPanelNavigationPageTitle, BandedListSmartPanel.BandedListSmartPanelNavigationTitle, BandedListSmartPanel.Navigation_16));
		group.Steps.Add(new WizardStep(group, new BandedListGroupsListPage(designer), BandedListSmartPanel.BandedListSmartPanelGroupsPageTitle, BandedListSmartPanel.BandedListSmartPanelGroupsTitle, BandedListSmartPanel.Groups_16));
		// Filters and data output use icons from CommonSmartPanel, while their titles still come
		// from BandedListSmartPanel.
		group.Steps.Add(new WizardStep(group, new BandedListFiltersPage(designer), BandedListSmartPanel.BandedListSmartPanelFiltersPageTitle, BandedListSmartPanel.BandedListSmartPanelFiltersTitle, CommonSmartPanel.Filters_16));
		group.Steps.Add(new WizardStep(group, new BandedListDataOutputPage(designer), BandedListSmartPanel.BandedListSmartPanelDataOutputPageTitle, BandedListSmartPanel.BandedListSmartPanelDataOutputTitle, CommonSmartPanel.Data_Output_16));
		return group;
	}

	/// <summary>
	/// Builds a smart panel with groups list.
	/// </summary>
	/// <returns>The smart panel wizard group.</returns>
	public static WizardGroup BuildBandedListGroupsSmartPanel(BandedListDesigner designer, int groupIndex)
	{
		var group = new WizardGroup(null, null, designer.ReportItem.Site);
		// groupIndex is passed straight to the groups list page, which decides how it is used; the
		// builder does no range check on it.
		group.Steps.Add(new WizardStep(group, new BandedListGroupsListPage(designer, groupIndex), BandedListSmartPanel.BandedListSmartPanelGroupsPageTitle, BandedListSmartPanel.BandedListSmartPanelGroupsTitle, BandedListSmartPanel.Groups_16));
		return group;
	}

	/// <summary>
	/// Builds a smart panel for edit groups.
	/// </summary>
	/// <returns>The smart panel wizard group.</returns>
	public static WizardGroup BuildBandedListGroupsChildSmartPanel(BandedListDesigner designer, BandedListGroupsPageBase page)
	{
		var group = new WizardGroup(null, null, designer.ReportItem.Site);
		// All six child pages receive the same page argument, and these steps pass one title
		// string rather than the page title and title pair the other builders use.
		group.Steps.Add(new WizardStep(group, new BandedListGroupsGeneralPage(designer, page), BandedListSmartPanel.BandedListSmartPanelGroupsGeneralPageTitle, BandedListSmartPanel.Groups_16));
		group.Steps.Add(new WizardStep(group, new BandedListGroupsFiltersPage(designer, page), BandedListSmartPanel.BandedListSmartPanelGroupsFiltersPageTitle, CommonSmartPanel.Filters_16));
		group.Steps.Add(new WizardStep(group, new BandedListGroupsSortingPage(designer, page), BandedListSmartPanel.BandedListSmartPanelGroupsSortingPageTitle, CommonSmartPanel.Sorting_16));
		group.Steps.Add(new WizardStep(group, new BandedListGroupsVisibilityPage(designer, page), BandedListSmartPanel.BandedListSmartPanelGroupsVisibilityPageTitle, BandedListSmartPanel.Groups_Visibility_16));
		group.Steps.Add(new WizardStep(group, new BandedListGroupsDataOutputPage(designer, page), BandedListSmartPanel.BandedListSmartPanelGroupsDataOutputPageTitle, CommonSmartPanel.Data_Output_16));
		// The layout step reuses the data output icon.
		group.Steps.Add(new WizardStep(group, new BandedListGroupsLayoutPage(designer, page), BandedListSmartPanel.BandedListSmartPanelGroupsLayoutPageTitle, CommonSmartPanel.Data_Output_16));
		return group;
	}

	/// <summary>
	/// Builds a smart panel for filters list.
	/// </summary>
	/// <returns>The smart panel wizard group.</returns>
	public static WizardGroup BuildBandedListFiltersSmartPanel(BandedListDesigner designer)
	{
		var group = new WizardGroup(null, null, designer.ReportItem.Site);
		// Builds the same filters page as the main panel's fifth step, alone in its own group.
		group.Steps.Add(new WizardStep(group, new BandedListFiltersPage(designer), BandedListSmartPanel.BandedListSmartPanelFiltersPageTitle, BandedListSmartPanel.BandedListSmartPanelFiltersTitle, CommonSmartPanel.Filters_16));
		return group;
	}

	/// <summary>
	/// Builds a smart panel for a selected band.
	/// </summary>
	public static WizardGroup BuildBandActionSmartPanel(BandedListDesigner designer)
	{
		var group = new WizardGroup(null, null, designer.ReportItem.Site);
		// The band action step reuses the navigation icon.
		group.Steps.Add(new WizardStep(group, new BandActionPage(designer), BandedListSmartPanel.BandSmartPanelActionPageTitle, BandedListSmartPanel.BandSmartPanelActionTitle, BandedListSmartPanel.Navigation_16));
		return group;
	}
}
