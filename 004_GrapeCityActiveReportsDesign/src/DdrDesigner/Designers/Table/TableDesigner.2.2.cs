/*
 * Builds the table designer's property grid by registering shadow property descriptors, mostly
 * taken from a fresh Table model instance, and decides which of them apply based on whether the
 * component belongs to a dashboard report. It also picks the grid cell that receives a newly added
 * item, filters which component types or candidates the table may accept, and creates default
 * rows. AddShadowProxies must run before Filters is read, because that is where the list is first
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Utilities;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    using Table = GrapeCity.ActiveReports.PageReportModel.Table;
    using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
    using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IDesigner, IDisposable, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, ILocalizationResources
    {
        /// <summary>
        /// The throwaway Table instance only supplies the property lambdas for AddProperty; Filters
        /// is seeded by copying that instance's filter collection into a new list that the designer
        /// owns.
        /// </summary>
        private void AddShadowProxies(IComponent component)
        {
            // register actual component properties
            // and register custom shadow property descriptors with them
            Table report = new Table();
            Filters = report.Filters.ToList();

            ShadowProperties.Remove("RepeatWith"); // no such thing as RepeatWith for regular table

            AddProperty(report, x => x.DataElementName,
                Categories.Data,
                new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription),
                new DisplayNameAttribute(CommonResources.PropertyDataElementName));

            // Header and Footer, like Details and TableGroups below, are registered with
            // BrowsableAttribute.No, so they exist as descriptors but do not appear in the
            // property grid.
            AddProperty(report, x => x.Header,
                Categories.Layout,
                BrowsableAttribute.No,
                new DescriptionAttribute(CommonResources.PropertyHeaderDescription),
                new DisplayNameAttribute(CommonResources.PropertyHeader));

            AddProperty(report, x => x.Footer,
                Categories.Layout,
                BrowsableAttribute.No,
                new DescriptionAttribute(CommonResources.PropertyFooterDescription),
                new DisplayNameAttribute(CommonResources.PropertyFooter));



            AddProperty(report, x => x.DetailDataCollectionName,
                Categories.Data,
                new DescriptionAttribute(CommonResources.PropertyDetailDataCollectionNameDescription),
                new DisplayNameAttribute(CommonResources.PropertyDetailDataCollectionName));

            AddProperty(report, x => x.DetailDataElementName,
                Categories.Data,
                new DescriptionAttribute(CommonResources.PropertyDetailDataElementNameDescription),
                new DisplayNameAttribute(CommonResources.PropertyDetailDataElementName));

            AddProperty(report, x => x.DetailDataElementOutput,
                Categories.Data,
                new DescriptionAttribute(CommonResources.PropertyDetailDataElementOutputDescription),
                new DisplayNameAttribute(CommonResources.PropertyDetailDataElementOutput));

            AddProperty(report, x => x.DataSetName,
                Categories.Data,
                new DescriptionAttribute(CommonResources.PropertyDataSetNameDescription),
                new DisplayNameAttribute(CommonResources.PropertyDataSetName));

            // Filters is registered against the designer itself rather than the model instance, so
            // FiltersUiTypeEditor edits the designer's own Filters list.
            AddProperty(this, x => x.Filters,
                Categories.Data,
                new EditorAttribute(typeof(FiltersUiTypeEditor<ReportItem>), typeof(UITypeEditor)),
                new DescriptionAttribute(CommonResources.PropertyFiltersDescription),
                new DisplayNameAttribute(CommonResources.PropertyFilters)
                );
            
            AddProperty(report, x => x.NoRows,
                Categories.Data,
                new DescriptionAttribute(CommonResources.PropertyNoRowsDescription),
                new DisplayNameAttribute(CommonResources.PropertyNoRows));

            // KeepTogether and the page-break properties are registered only when the component is
            // not part of a dashboard report.
            if(!component.IsDashboardReport())
            {
                AddProperty(report, x => x.KeepTogether,
                    Categories.Layout,
                    new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription),
                    new DisplayNameAttribute(CommonResources.PropertyKeepTogether));

                AddProperty(report, x => x.PageBreakAtStart,
                    Categories.Layout,
                    new DescriptionAttribute(CommonResources.PropertyPageBreakAtTableStartDescription),
                    new DisplayNameAttribute(CommonResources.PropertyPageBreakAtGroupStart));

                AddProperty(report, x => x.PageBreakAtEnd,
                    Categories.Layout,
                    new DescriptionAttribute(CommonResources.PropertyPageBreakAtTableEndDescription),
                    new DisplayNameAttribute(CommonResources.PropertyPageBreakAtGroupEnd));
            }

            // DefaultValueAttribute marks StartNewPage.None as the default, so the grid treats
            // only other values as changed from the default.
            AddProperty(report, x => x.NewPage,
                Categories.Layout,
                new DefaultValueAttribute(StartNewPage.None),
                new DisplayNameAttribute(Resources.PropertyNewPage),
                new DescriptionAttribute(Resources.PropertyNewPageDescription));

            AddProperty(report, a => a.Details, Categories.Layout,
                BrowsableAttribute.No,
                new DescriptionAttribute(CommonResources.PropertyDetailsDescription),
                new DisplayNameAttribute(CommonResources.PropertyDetails)
            );

            AddProperty(report, x => x.TableGroups,
                Categories.Layout,
                BrowsableAttribute.No,
                new DescriptionAttribute(CommonResources.PropertyTableGroupsDescription),
                new DisplayNameAttribute(CommonResources.PropertyTableGroups));

            // FrozenRows and FrozenColumns sit under Appearance and also carry CplOnlyAttribute,
            // unlike the other properties registered here.
            AddProperty(report, x => x.FrozenRows,
               Categories.Appearance,
               new DescriptionAttribute(CommonResources.PropertyFrozenRowsDescription),
               new DisplayNameAttribute(CommonResources.PropertyFrozenRows),
               new CplOnlyAttribute());

            AddProperty(report, x => x.FrozenColumns,
               Categories.Appearance,
               new DescriptionAttribute(CommonResources.PropertyFrozenColumnsDescription),
               new DisplayNameAttribute(CommonResources.PropertyFrozenColumns),
               new CplOnlyAttribute());

            // PageName is registered with no category attribute, unlike every other property in
            // this method.
            AddProperty(report, x => x.PageName, new DescriptionAttribute(CommonResources.PropertyPageNameDescription),
                new DisplayNameAttribute(CommonResources.PropertyPageName));


            // hide PageBreakAtEnd, PageBreakAtStart, NewPage, PreventOrphanedFooter, PreventOrphanedHeader, NewSection,
            // RepeatFooterOnNewPage, RepeatHeaderOnNewPage for dashboards
            if (component != null && component.IsDashboardReport())
            {
                // For dashboards the page-break entries were never added above, so these removals
                // act only on whatever ShadowProperties already holds; NewPage was added above and
                // is dropped again here.
                ShadowProperties.Remove("PageBreakAtStart");
                ShadowProperties.Remove("PageBreakAtEnd");
                ShadowProperties.Remove("NewPage");

                ShadowProperties.Remove("PreventOrphanedFooter");
                ShadowProperties.Remove("PreventOrphanedHeader");

                ShadowProperties.Remove("NewSection");

                ShadowProperties.Remove("RepeatFooterOnNewPage");
                ShadowProperties.Remove("RepeatHeaderOnNewPage");
            }
        }

        /// <summary>
        /// Assigned only in AddShadowProxies, so it is null until that method has run; the private
        /// setter keeps outside code from replacing the list.
        /// </summary>
        public List<Filter> Filters { get; private set; }

        /// <summary>
        /// Returns null when the table has no cells. If exactly one cell is selected it is
        /// returned; otherwise the first cell is used. For example, selecting two cells or none
        /// yields cells[0].
        /// </summary>
        private GridCell GetCellForItemAdding()
        {
            if (cells == null || cells.Count == 0)
            {
                return null;
            }

            var selection = ((IGridAdapter)this).GetSelection();
            return selection.Cells != null && selection.Cells.Length == 1 ? selection.Cells[0] : cells[0];
        }

        /// <summary>
        /// Rejects null, Line and any type derived from it, and TableOfContents itself; because
        /// TableOfContents is checked by equality, a type derived from it would still pass.
        /// </summary>
        private static bool CanAccept(Type type)
        {
            return type != null && !(typeof(Line).IsAssignableFrom(type)) && type != typeof(TableOfContents);
        }

        /// <summary>
        /// Returns false when no PageReport service is available, and false for a local candidate
        /// (IsRemote is false) when the report is a server report. In every other case it is true
        /// unless the candidate's type name equals the TableOfContents class name. The result is
        /// produced by converting a CompositionCapabilities value to bool.
        /// </summary>
        private bool CanAccept(ComponentCandidate item)
        {
            var pageReport = GetService(typeof(PageReport)) as PageReport;

            return pageReport == null
                ? (bool)new CompositionCapabilities(false)
                : item.IsRemote == false && pageReport.Report.IsServerReport()
                    ? (bool)new CompositionCapabilities(false)
                    : (bool)new CompositionCapabilities(item.Type != typeof(TableOfContents).Name);
        }

        /// <summary>
        /// The new row gets only its height, taken from
        /// DesignerCultureService.TableRowDefaultHeight; no cells are added, so the caller has to
        /// fill them.
        /// </summary>
        private TableRow CreateDefaultRow()
        {
            return new TableRow { Height = DesignerCultureService.TableRowDefaultHeight };
        }
    }
}
