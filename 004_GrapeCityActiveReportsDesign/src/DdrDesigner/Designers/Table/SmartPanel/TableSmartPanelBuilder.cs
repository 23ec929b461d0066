/*
 * Builds the wizard groups that serve as smart panels for a table report item. Each public builder
 * creates a WizardGroup bound to the table's Site and appends WizardStep pages, each with resource
 * titles and an icon, in the order they appear. BuildMainSmartPanel composes the full panel, and
 * the narrower builders open a single page or one group's page set. The two child builders receive
 * the owning groups page and pass it to every page they create. The static constructor hands both
 * resource types to EmbeddedResourceManager.InjectTo before any builder reads their titles and
 * icons.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Support.DesignerVerbs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Support.DesignerVerbs.Input;
using GrapeCity.ActiveReports.Design.DdrDesigner.Support.DesignerVerbs.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Support.Report;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.PageReportModel.Design;
using GrapeCity.ActiveReports.Expressions.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.DataGrouping;
using GrapeCity.ActiveReports.Design.DdrDesigner.Support.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Internal.DataMapping;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.DataMapping;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    internal static class TableSmartPanelBuilder
    {
        /// <summary>
        /// C# runs a static constructor once, before the first call to any builder, so the resource
        /// injection always precedes step creation.
        /// </summary>
        static TableSmartPanelBuilder()
        {
            Tools.EmbeddedResourceManager.InjectTo(typeof(Resources.SmartPanels.Table), typeof(Resources.SmartPanels.Common));
        }

        public static WizardGroup BuildMainSmartPanel(TableDesigner tableDesigner)
        {
            // Every builder binds its group to the report item's Site and leaves the two leading
            // constructor arguments null.
            WizardGroup wizardGroup = new WizardGroup(null, null, tableDesigner.ReportItem.Site);

            // The order of these Add calls is the order of the panel's steps: General, Visibility,
            // Navigation, then the conditional and remaining pages.
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGeneralPage(tableDesigner),
                Resources.SmartPanels.Table.TableSmartPanelGeneralPageTitle, Resources.SmartPanels.Table.TableSmartPanelGeneralTitle, Resources.SmartPanels.Table.General_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableVisibilityPage(tableDesigner),
                Resources.SmartPanels.Table.TableSmartPanelVisibilityPageTitle, Resources.SmartPanels.Table.TableSmartPanelVisibilityTitle, Resources.SmartPanels.Table.Visibility_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableNavigationPage(tableDesigner),
                Resources.SmartPanels.Table.TableSmartPanelNavigationPageTitle, Resources.SmartPanels.Table.TableSmartPanelNavigationTitle, Resources.SmartPanels.Table.Navigation_16));
            // Both the sorting and detail grouping steps depend on Details. A table with Details
            // gets eight steps, and one whose Details is null gets six: General, Visibility,
            // Navigation, Groups, Filters and Data Output.
            if (tableDesigner.ReportItem.Details != null)
            {
                wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableSortingPage(tableDesigner),
                    Resources.SmartPanels.Table.TableSmartPanelSortingPageTitle, Resources.SmartPanels.Table.TableSmartPanelSortingTitle, Resources.SmartPanels.Common.Sorting_16));
            }
            // The groups list step is added whether or not Details exists, and it sits between
            // sorting and detail grouping when those are present.
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsListPage(tableDesigner),
                Resources.SmartPanels.Table.TableSmartPanelGroupsPageTitle, Resources.SmartPanels.Table.TableSmartPanelGroupsTitle, Resources.SmartPanels.Common.Groups_16));
            // This repeats the Details check, so detail grouping appears only alongside the
            // sorting step.
            if (tableDesigner.ReportItem.Details != null)
            {
                wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableDetailGroupsPage(tableDesigner),
                    Resources.SmartPanels.Table.TableSmartPanelDetailGroupingPageTitle, Resources.SmartPanels.Table.TableSmartPanelDetailGroupingTitle, Resources.SmartPanels.Table.Detail_Grouping_16));
            }
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableFiltersPage(tableDesigner),
                Resources.SmartPanels.Table.TableSmartPanelFiltersPageTitle, Resources.SmartPanels.Table.TableSmartPanelFiltersTitle, Resources.SmartPanels.Common.Filters_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableDataOutputPage(tableDesigner),
                Resources.SmartPanels.Table.TableSmartPanelDataOutputPageTitle, Resources.SmartPanels.Table.TableSmartPanelDataOutputTitle, Resources.SmartPanels.Common.Data_Output_16));
            return wizardGroup;
        }

        /// <summary>
        /// This opens the groups list as a single step and passes selectedGroupIndex to the page.
        /// The step uses the shorter WizardStep overload, with a page title and icon but no
        /// separate title.
        /// </summary>
        public static WizardGroup BuildTableGroupsSmartPanel(TableDesigner tableDesigner, int selectedGroupIndex)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, tableDesigner.ReportItem.Site);
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsListPage(tableDesigner, selectedGroupIndex),
                Resources.SmartPanels.Table.TableSmartPanelGroupsPageTitle, Resources.SmartPanels.Common.Groups_16));
            return wizardGroup;
        }

        /// <summary>
        /// This is a one-step panel holding only the detail grouping page, built without the owner
        /// or index that the other group builders take.
        /// </summary>
        public static WizardGroup BuildDetailGroupSmartPanel(TableDesigner tableDesigner)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, tableDesigner.ReportItem.Site);
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableDetailGroupsPage(tableDesigner),
                Resources.SmartPanels.Table.TableSmartPanelDetailGroupingPageTitle, Resources.SmartPanels.Table.Detail_Grouping_16));
            return wizardGroup;
        }

        /// <summary>
        /// This is a one-step panel with the same filters page as the main panel, using the shorter
        /// title-and-icon overload.
        /// </summary>
        public static WizardGroup BuildFiltersSmartPanel(TableDesigner tableDesigner)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, tableDesigner.ReportItem.Site);
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableFiltersPage(tableDesigner),
                Resources.SmartPanels.Table.TableSmartPanelFiltersPageTitle, Resources.SmartPanels.Common.Filters_16));
            return wizardGroup;
        }


        /// <summary>
        /// Builds the settings pages for the detail group. TableGroupsGeneralPage gets true here
        /// and false in BuildTableGroupsChildSmartPanel. This panel has no sorting step, so it
        /// holds four or five steps depending on the dashboard check below.
        /// </summary>
        public static WizardGroup BuildDetailGroupChildSmartPanel(TableDesigner tableDesigner, TableGroupsPageBase owner)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, tableDesigner.ReportItem.Site);

            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsGeneralPage(tableDesigner, owner, true),
                Resources.SmartPanels.Table.TableSmartPanelDetailGroupingGeneralPageTitle, Resources.SmartPanels.Table.Detail_Grouping_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsFiltersPage(tableDesigner, owner),
                Resources.SmartPanels.Table.TableSmartPanelDetailGroupingFiltersPageTitle, Resources.SmartPanels.Common.Filters_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsVisibilityPage(tableDesigner, owner),
                Resources.SmartPanels.Table.TableSmartPanelDetailGroupingVisibilityPageTitle, Resources.SmartPanels.Common.Groups_Visibility_16));

            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsDataOutputPage(tableDesigner, owner),
                Resources.SmartPanels.Table.TableSmartPanelDetailGroupingDataOutputPageTitle, Resources.SmartPanels.Common.Data_Output_16));
            // The layout step is skipped when DesignerUtilities.IsDashboardReport is true for the
            // designer's component. A dashboard report therefore gets four steps: General,
            // Filters, Visibility and Data Output.
            if (!DesignerUtilities.IsDashboardReport(tableDesigner.Component))
            {
                // The layout step reuses the Data_Output_16 icon.
                wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsLayoutPage(tableDesigner, owner),
                Resources.SmartPanels.Table.TableSmartPanelDetailGroupingLayoutPageTitle, Resources.SmartPanels.Common.Data_Output_16));
            }
            return wizardGroup;
        }

        /// <summary>
        /// Builds the settings pages for an ordinary table group and always adds six steps. This
        /// includes a sorting step and an unconditional layout step, unlike the detail group panel.
        /// </summary>
        public static WizardGroup BuildTableGroupsChildSmartPanel(TableDesigner tableDesigner, TableGroupsPageBase owner)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, tableDesigner.ReportItem.Site);

            // Unlike the other steps, this one passes the same resource string as both page title
            // and title.
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsGeneralPage(tableDesigner, owner, false),
                Resources.SmartPanels.Table.TableSmartPanelGroupsGeneralPageTitle, Resources.SmartPanels.Table.TableSmartPanelGroupsGeneralPageTitle, Resources.SmartPanels.Common.Groups_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsFiltersPage(tableDesigner, owner),
                Resources.SmartPanels.Table.TableSmartPanelGroupsFiltersPageTitle, Resources.SmartPanels.Common.Filters_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsSortingPage(tableDesigner, owner),
                Resources.SmartPanels.Table.TableSmartPanelGroupsSortingPageTitle, Resources.SmartPanels.Common.Sorting_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsVisibilityPage(tableDesigner, owner),
                Resources.SmartPanels.Table.TableSmartPanelGroupsVisibilityPageTitle, Resources.SmartPanels.Common.Groups_Visibility_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsDataOutputPage(tableDesigner, owner),
                Resources.SmartPanels.Table.TableSmartPanelGroupsDataOutputPageTitle, Resources.SmartPanels.Common.Data_Output_16));
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new TableGroupsLayoutPage(tableDesigner, owner),
                Resources.SmartPanels.Table.TableSmartPanelGroupsLayoutPageTitle, Resources.SmartPanels.Common.Data_Output_16));

            return wizardGroup;
        }

        public static WizardGroup BuildInteractiveFiltersSmartPanel(TableDesigner tableDesigner)
        {
            // The step is added through collection-initializer syntax, which calls WizardGroup's
            // Add after construction, so the result matches the explicit Steps.Add pattern used
            // above.
            WizardGroup wizardGroup = new WizardGroup(null, null, tableDesigner.ReportItem.Site)
            {
                InteractiveFiltersStep(tableDesigner.ReportItem.Site, tableDesigner.InteractiveFilters)
            };
            return wizardGroup;
        }

        /// <summary>
        /// Unlike the other steps, this one is created with a null group argument. Its page comes
        /// from InteractiveFiltersPage.Create, which receives the Site as service provider and the
        /// table designer's interactive filter collection.
        /// </summary>
        static WizardStep InteractiveFiltersStep(System.IServiceProvider serviceProvider, InteractiveFiltersCollectionDesigner filters)
        {
            return new WizardStep(null, InteractiveFiltersPage.Create(serviceProvider, filters),
                Resources.SmartPanels.Table.TableSmartPanelInteractiveFiltersPageTitle,
                Resources.SmartPanels.Table.TableSmartPanelInteractiveFiltersTitle,
                Resources.SmartPanels.Common.InteractiveFilters_16);
        }

        /// <summary>
        /// Builds a one-step panel for the table row action page. It reuses the Navigation_16 icon
        /// and, like the interactive filters panel, passes null as the step's group.
        /// </summary>
        public static WizardGroup BuildTableRowActionSmartPanel(TableDesigner tableDesigner)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, tableDesigner.ReportItem.Site)
            {
                new WizardStep(null, new TableRowActionPage(tableDesigner),
                    Resources.SmartPanels.Table.TableRowSmartPanelActionPageTitle,
                    Resources.SmartPanels.Table.TableRowSmartPanelActionTitle,
                    Resources.SmartPanels.Table.Navigation_16)
            };
            return wizardGroup;
        }


    }
}
