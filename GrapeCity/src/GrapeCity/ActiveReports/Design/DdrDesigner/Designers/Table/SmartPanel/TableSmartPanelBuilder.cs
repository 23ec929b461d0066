/*
 * Builds the wizard groups shown as smart panels for a table designer. Each method creates a new
 * WizardGroup bound to the table report item's Site, adds WizardStep pages in the order they are
 * shown, and returns the group. Every page receives the same designer, so all pages edit one
 * table. The main panel combines the table-level pages. The other methods return narrower panels
 * for one area: the group list, detail grouping, filters, a single group's settings, or row
 * actions.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal static class TableSmartPanelBuilder
	{
		/// <summary>
		/// Steps appear in the order they are added here. Because of the two Details checks, a
		/// table without a Details section gets six steps: general, visibility, navigation, groups,
		/// filters and data output. A table with Details gets eight, adding sorting after
		/// navigation and detail grouping after groups.
		/// </summary>
		public static WizardGroup BuildMainSmartPanel(TableDesigner d) //NOSONAR: cognitive complexity
		{
			var wizardGroup = new WizardGroup(null, null, d.ReportItem.Site);
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGeneralPage(d),
				TableSmartPanel.TableSmartPanelGeneralPageTitle, TableSmartPanel.TableSmartPanelGeneralTitle, TableSmartPanel.General_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableVisibilityPage(d),
				TableSmartPanel.TableSmartPanelVisibilityPageTitle, TableSmartPanel.TableSmartPanelVisibilityTitle, TableSmartPanel.Visibility_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableNavigationPage(d),
				TableSmartPanel.TableSmartPanelNavigationPageTitle, TableSmartPanel.TableSmartPanelNavigationTitle, TableSmartPanel.Navigation_16));
			// The sorting step is added only when Details exists, because TableSortingPage reads
			// Details.Sorting while it is being constructed.
			if (d.ReportItem.Details != null)
			{
				wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableSortingPage(d),
					TableSmartPanel.TableSmartPanelSortingPageTitle, TableSmartPanel.TableSmartPanelSortingTitle, CommonSmartPanel.Sorting_16));
			}
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsListPage(d),
				TableSmartPanel.TableSmartPanelGroupsPageTitle, TableSmartPanel.TableSmartPanelGroupsTitle, TableSmartPanel.Groups_16));
			// Detail grouping also requires a Details section. Without it, the panel goes directly
			// from groups to filters.
			if (d.ReportItem.Details != null)
			{
				wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableDetailGroupsPage(d),
					TableSmartPanel.TableSmartPanelDetailGroupingPageTitle, TableSmartPanel.TableSmartPanelDetailGroupingTitle, TableSmartPanel.Detail_Grouping_16));
			}
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableFiltersPage(d),
				TableSmartPanel.TableSmartPanelFiltersPageTitle, TableSmartPanel.TableSmartPanelFiltersTitle, CommonSmartPanel.Filters_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableDataOutputPage(d),
				TableSmartPanel.TableSmartPanelDataOutputPageTitle, TableSmartPanel.TableSmartPanelDataOutputTitle, CommonSmartPanel.Data_Output_16));
			return wizardGroup;
		}

		/// <summary>
		/// Single-step panel for the group list. groupsCurrentIndex is passed through to
		/// TableGroupsListPage and defaults to 0. This step uses the WizardStep overload with one
		/// title instead of a page title plus a step title.
		/// </summary>
		public static WizardGroup BuildTableGroupsSmartPanel(TableDesigner d, int groupsCurrentIndex = 0)
		{
			var wizardGroup = new WizardGroup(null, null, d.ReportItem.Site);
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsListPage(d, groupsCurrentIndex),
				TableSmartPanel.TableSmartPanelGroupsPageTitle, TableSmartPanel.Groups_16));
			return wizardGroup;
		}

		/// <summary>
		/// Single-step panel holding only the detail grouping page, with one title and the detail
		/// grouping icon.
		/// </summary>
		public static WizardGroup BuildDetailGroupSmartPanel(TableDesigner d)
		{
			var wizardGroup = new WizardGroup(null, null, d.ReportItem.Site);
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableDetailGroupsPage(d),
				TableSmartPanel.TableSmartPanelDetailGroupingPageTitle, TableSmartPanel.Detail_Grouping_16));
			return wizardGroup;
		}

		/// <summary>
		/// Single-step panel holding only the table-level filters page.
		/// </summary>
		public static WizardGroup BuildFiltersSmartPanel(TableDesigner d)
		{
			var wizardGroup = new WizardGroup(null, null, d.ReportItem.Site);
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableFiltersPage(d),
				TableSmartPanel.TableSmartPanelFiltersPageTitle, CommonSmartPanel.Filters_16));
			return wizardGroup;
		}

		/// <summary>
		/// Panel for one detail group. All five pages share the same page object, which ties them
		/// to that group. The general page is created with isDetailGrouping set to true. Unlike the
		/// regular group panel, this one has no sorting step. The layout step reuses the data
		/// output icon.
		/// </summary>
		public static WizardGroup BuildDetailGroupChildSmartPanel(TableDesigner d, TableGroupsPageBase page)
		{
			var wizardGroup = new WizardGroup(null, null, d.ReportItem.Site);
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsGeneralPage(d, page, isDetailGrouping: true),
				TableSmartPanel.TableSmartPanelDetailGroupingGeneralPageTitle, TableSmartPanel.Detail_Grouping_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsFiltersPage(d, page),
				TableSmartPanel.TableSmartPanelDetailGroupingFiltersPageTitle, CommonSmartPanel.Filters_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsVisibilityPage(d, page),
				TableSmartPanel.TableSmartPanelDetailGroupingVisibilityPageTitle, TableSmartPanel.Groups_Visibility_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsDataOutputPage(d, page),
				TableSmartPanel.TableSmartPanelDetailGroupingDataOutputPageTitle, CommonSmartPanel.Data_Output_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsLayoutPage(d, page),
				TableSmartPanel.TableSmartPanelDetailGroupingLayoutPageTitle, CommonSmartPanel.Data_Output_16));
			return wizardGroup;
		}

		/// <summary>
		/// Panel for one regular table group. It has the same pages as the detail group panel plus
		/// a sorting step after filters, six steps in all. The general page is created with
		/// isDetailGrouping set to false, and its title resource is passed for both title
		/// arguments.
		/// </summary>
		public static WizardGroup BuildTableGroupsChildSmartPanel(TableDesigner d, TableGroupsPageBase page)
		{
			var wizardGroup = new WizardGroup(null, null, d.ReportItem.Site);
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsGeneralPage(d, page, isDetailGrouping: false),
				TableSmartPanel.TableSmartPanelGroupsGeneralPageTitle, TableSmartPanel.TableSmartPanelGroupsGeneralPageTitle, TableSmartPanel.Groups_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsFiltersPage(d, page),
				TableSmartPanel.TableSmartPanelGroupsFiltersPageTitle, CommonSmartPanel.Filters_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsSortingPage(d, page),
				TableSmartPanel.TableSmartPanelGroupsSortingPageTitle, CommonSmartPanel.Sorting_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsVisibilityPage(d, page),
				TableSmartPanel.TableSmartPanelGroupsVisibilityPageTitle, TableSmartPanel.Groups_Visibility_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsDataOutputPage(d, page),
				TableSmartPanel.TableSmartPanelGroupsDataOutputPageTitle, CommonSmartPanel.Data_Output_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsLayoutPage(d, page),
				TableSmartPanel.TableSmartPanelGroupsLayoutPageTitle, CommonSmartPanel.Data_Output_16));
			return wizardGroup;
		}

		/// <summary>
		/// Single-step panel for row actions that reuses the navigation icon.
		/// </summary>
		public static WizardGroup BuildTableRowActionSmartPanel(TableDesigner d)
		{
			var wizardGroup = new WizardGroup(null, null, d.ReportItem.Site);
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableRowActionPage(d),
				TableSmartPanel.TableRowSmartPanelActionPageTitle, TableSmartPanel.TableRowSmartPanelActionTitle, TableSmartPanel.Navigation_16));
			return wizardGroup;
		}
	}
}
