/*
 * Builds the component part of the report explorer tree by recursively wrapping report components
 * into explorer items. WrapComponent is the recursive step: it picks a node's name and icon and
 * gets its children from WrapComponentContainerContent, which chooses a content builder by
 * container type. The result is then reshaped: FPL reports and single-section modes skip
 * intermediate levels, and protected items are removed. The rest of the file holds selection
 * predicates over SelectedItem and the stored root nodes, rebuilds after visibility changes,
 * disposal, and data-source add, remove and update operations wrapped in nested ComponentUpdate
 * scopes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using GrapeCity.ActiveReports.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Drawing;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ReportExplorerTree : ExplorerTreeBase
    {
        #region Component event handlers

        /// <summary>
        /// Looks up the node tagged with the renamed component among Roots and relabels it with the
        /// new name. If the component has no node in the tree, nothing changes.
        /// </summary>
        private void ComponentRenameHandler(object sender, ComponentRenameEventArgs e)
        {
            ExplorerItem2 item = BreadthFirstFind(Roots, e.Component);
            if (item != null)
            {
                item.Label = e.NewName;
            }
        }

        #endregion

        #region Tree construction helpers

        /// <summary>
        /// Gets child nodes for a custom report item from its designer. Without a DesignerHost
        /// there are no children. Composite designers list each container glyph's region. Content
        /// placeholders list their ReportItems directly. Any other designer yields nothing.
        /// </summary>
        private IEnumerable<ExplorerItem> WrapComponentContainerContent(CustomReportItem container)
        {
            if (DesignerHost == null)
            {
                return NoItems;
            }

            var designer =
                DesignerHost.GetDesigner(container);
            var compositeDesigner = designer as CompositeReportItemDesignerBase;
            // A FixedPageDesigner is also composite but is excluded here, so it does not list
            // through glyphs. It falls through to the checks below and, unless it is a content
            // placeholder designer, gets no children.
            if (compositeDesigner != null && !(compositeDesigner is FixedPageDesigner))
            {
                return compositeDesigner.ContainerGlyphs.OfType<ContainerGlyph>().SelectMany(g => ProcessGlyph(g)).ToArray();
            }

            if (designer is ContentPlaceHolderDesigner)
            {
                return container.ReportItems.Cast<IReportComponent>().Select(c => WrapComponent(c)).ToArray();
            }

            return NoItems;
        }

        /// <summary>
        /// Used for both Matrix and Table. A TablixDesigner supplies cells from its ReportItem.
        /// Otherwise the designer must implement the grid adapter interface, or there are no
        /// children. In both paths only cell items that have a Site become nodes.
        /// </summary>
        private IEnumerable<ExplorerItem> WrapGridContent(DataRegion grid)
        {
            if (grid == null)
            {
                return NoItems;
            }

            var designer =
                DesignerHost.GetDesigner(grid);

            var tablixDesigner = designer as TablixDesigner;

            if (tablixDesigner != null)
            {
                return tablixDesigner.ReportItem.GetCells()
                    .Select(cell => cell.ReportItem)
                    .Where(item => item != null && item.Site != null)
                    .Select(WrapComponent)
                    .ToArray();
            }

            var gridDesigner = designer as IGridAdapter;
            if (gridDesigner == null)
            {
                return NoItems;
            }

            return gridDesigner.Cells.Where(c => c != null)
                .Select(cell => cell.Designer.Component as ReportItem)
                .Where(item => item != null && item.Site != null)
                .Select(a => WrapComponent(a))
                .ToArray();
        }

        /// <summary>
        /// Unlike WrapGridContent, this does not filter on Site, so an unsited cell item still gets
        /// a node. WrapComponent then names it from the item's Name instead of the site name.
        /// </summary>
        private IEnumerable<ExplorerItem> WrapTablixContent(Tablix tablix)
        {
            if (tablix == null)
            {
                return NoItems;
            }

            return tablix.GetCells()
                .Select(cell => cell.ReportItem)
                .Where(item => item != null)
                .Select(a => WrapComponent(a))
                .ToArray();
        }

        /// <summary>
        /// Under a FixedPageDesigner only the active page is expanded, and every other page appears
        /// as an empty node. A page whose parent has no such designer always lists its components.
        /// </summary>
        private IEnumerable<ExplorerItem> WrapComponentContainerContent(Page page)
        {
            var fixedPageDesigner = DesignerHost.GetDesigner(page.Parent) as FixedPageDesigner;
            if (fixedPageDesigner != null)
            {
                if (fixedPageDesigner.ActivePage != page)
                {
                    return NoItems;
                }
            }

            return WrapGenericComponentContainerContent(page);
        }

        /// <summary>
        /// Fallback for containers that need no special handling: every entry of Components becomes
        /// a node, in collection order.
        /// </summary>
        private IEnumerable<ExplorerItem> WrapGenericComponentContainerContent(IReportComponentContainer container)
        {
            return container.Components.Cast<IReportComponent>()
                .Select(c => WrapComponent(c)).ToArray();
        }

        /// <summary>
        /// Only the section the report definition designer marks as current gets children. The
        /// order is header, body, footer. The body is always added, and header and footer only when
        /// the section's page has them.
        /// </summary>
        private IEnumerable<ExplorerItem> WrapReportSectionContent(ReportSection reportSection)
        {
            if (DesignerUtilities.GetReportDefinitionDesigner(PageReport.Report).CurrentReportSection != reportSection)
            {
                return NoItems;
            }

            List<IReportComponent> list = new List<IReportComponent>();
            if (reportSection.Page.PageHeader != null)
            {
                list.Add(reportSection.Page.PageHeader);
            }

            list.Add(reportSection.Body);
            if (reportSection.Page.PageFooter != null)
            {
                list.Add(reportSection.Page.PageFooter);
            }

            return list
                .Select(c => WrapComponent(c)).ToArray();
        }

        /// <summary>
        /// The first matching type wins, and the checks run in this order. A container that matches
        /// none of the listed types is enumerated generically through its Components.
        /// </summary>
        private IEnumerable<ExplorerItem> WrapComponentContainerContent(IReportComponentContainer container)
        {
            var tablix = container as Tablix;
            if (tablix != null)
            {
                return WrapTablixContent(tablix);
            }

            var grid = container as Matrix;
            if (grid != null)
            {
                return WrapGridContent(grid);
            }

            var table = container as Table;
            if (table != null)
            {
                return WrapGridContent(table);
            }

            var cri = container as CustomReportItem;
            if (cri != null)
            {
                return WrapComponentContainerContent(cri);
            }

            var page = container as Page;
            if (page != null)
            {
                return WrapComponentContainerContent(page);
            }

            var reportSection = container as ReportSection;
            if (reportSection != null)
            {
                return WrapReportSectionContent(reportSection);
            }

            return WrapGenericComponentContainerContent(container);
        }

        /// <summary>
        /// Recursive step of the tree build. Children are computed first, depth-first, and then the
        /// name, icon and child list are adjusted for special component types. Default naming: the
        /// site name if sited; else an unsited ReportItem uses its Name; else an unsited
        /// non-ReportItem shows "(null) " followed by its type.
        /// </summary>
        private ExplorerItem2 WrapComponent(IReportComponent component)
        {
            IEnumerable<ExplorerItem> childrenItems = NoItems;

            var container = component as IReportComponentContainer;
            if (container != null)
            {
                childrenItems = WrapComponentContainerContent(container);
            }

            var rt = component as ReportItem;

            // Only ReportItems get a type icon. A missing icon is replaced by the generic custom
            // image; non-ReportItems start without one.
            var imageSource = rt != null ? EnsureImage(GetTypeImage(rt, TypeResolver)) : null;
            var itemName = component.Site != null ? component.Site.Name : rt == null ? "(null) " + component.GetType() : rt.Name;
            if (component is Page)
            {
                // Pages are numbered by their position in the parent's Components, shown 1-based.
                // For example, the third page has index 2 and is formatted with 3.
                int pageIndex = CollectionHelper.IndexOf(component.Parent.Components.Cast<IReportComponent>(), component);

                itemName = string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.PageNameFormat, pageIndex + 1);
                imageSource = PageNodeImage;
            }

            // A chart's children come from its DvChart designer instead of its container content,
            // replacing whatever was computed above. Without that designer the earlier children
            // stay.
            if (component is GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart)
            {
                var chartDesigner = DesignerHost.GetDesigner(component) as DvChartDesigner;
                if (chartDesigner != null)
                {
                    childrenItems = CreateDvChartSubtree(chartDesigner);
                }
            }

            // For FPL reports the Report node skips the section, body and fixed page levels and
            // shows the fixed page's children directly. If a section exists but its body or fixed
            // page is missing, the report shows no children. If there is no section child, the
            // list is left as is.
            if (component is Report && DesignerUtilities.IsFplReport(component))
            {
                var section = childrenItems.FirstOrDefault(item => item.Tag is ReportSection);
                if (section != null)
                {
                    var body = section.Children.FirstOrDefault(item => item.Tag is Body);
                    if (body == null)
                    {
                        childrenItems = NoItems;
                    }
                    else
                    {
                        var page = body.Children.FirstOrDefault(item => item.Tag is FixedPage);
                        if (page == null)
                        {
                            childrenItems = NoItems;
                        }
                        else
                        {
                            childrenItems = page.Children;
                        }
                    }
                }
            }

            // Outside multi-section and dashboard modes the section level is hidden for every
            // component. The first child tagged ReportSection is replaced by that section's
            // children, and any other children are dropped.
            var reportDefinitionDesigner = DesignerUtilities.GetReportDefinitionDesigner(PageReport.Report);
            if (reportDefinitionDesigner.Mode != DesignMode.MultiSection && reportDefinitionDesigner.Mode != DesignMode.Dashboard)
            {
                var section = childrenItems.FirstOrDefault(item => item.Tag is ReportSection);
                if (section != null)
                {
                    childrenItems = section.Children;
                }
            }

            if (component is Body)
            {
                imageSource = BodyNodeImage;
                itemName = GrapeCity.ActiveReports.Design.Resources.CommonResources.BodyTitle;
            }

            // The parent is taken as a ReportSectionPage. A header/footer that is not that page's
            // PageHeader is labelled as the footer.
            if (component is PageHeaderFooter headerFooter)
            {
                if ((headerFooter.Parent as ReportSectionPage).PageHeader == headerFooter)
                {
                    imageSource = PageHeaderNodeImage;
                    itemName = GrapeCity.ActiveReports.Design.Resources.CommonResources.HeaderTitle;
                }
                else
                {
                    imageSource = PageFooterNodeImage;
                    itemName = GrapeCity.ActiveReports.Design.Resources.CommonResources.FooterTitle;
                }
            }

            // Protected items are removed at every level. ToArray forces the lazy filter before
            // the node is built, and that filtering also rewrites nested Children arrays.
            childrenItems = HideProtectedItems(childrenItems);
            ExplorerItem2 node = CreateExplorerItem(itemName, childrenItems.ToArray(), component, false, imageSource, true);
            node.AutoExpand = true;
            return node;
        }

        /// <summary>
        /// Lazy filter. An unprotected item is kept, and its Children are replaced in place with a
        /// filtered copy. A protected item is dropped and its direct children take its place,
        /// unchanged at this level. Example: [A(protected){B, C}, D] yields [B, C, D].
        /// </summary>
        private IEnumerable<ExplorerItem> HideProtectedItems(IEnumerable<ExplorerItem> items)
        {
            foreach (var item in items)
            {
                if (IsComponentProtected(item.Tag as IReportComponent))
                {
                    foreach (ExplorerItem child in item.Children)
                    {
                        yield return child;
                    }
                }
                else
                {
                    if (item.Children != null)
                    {
                        item.Children = HideProtectedItems(item.Children).ToArray();
                    }

                    yield return item;
                }
            }
        }

        /// <summary>
        /// Yields one node for a glyph with a region and nothing for a glyph without one. This lets
        /// SelectMany in WrapComponentContainerContent skip empty glyphs.
        /// </summary>
        private IEnumerable<ExplorerItem> ProcessGlyph(ContainerGlyph containerGlyph)
        {
            if (containerGlyph.Region != null)
            {
                yield return WrapComponent(containerGlyph.Region);
            }
        }

        /// <summary>
        /// Protection is decided by DesignerUtilities against the master content service.
        /// </summary>
        private bool IsComponentProtected(IReportComponent component)
        {
            return DesignerUtilities.IsItemProtected(MasterContentService, component);
        }
        #endregion

        #region Reporting item icon/text setup

        /// <summary>
        /// Virtual so derived trees can supply their own icons. A null resolver returns null, which
        /// WrapComponent turns into the generic custom image through EnsureImage.
        /// </summary>
        protected virtual Image GetTypeImage(ReportItem reportItem, ToolboxItemProvider typeResolver)
        {
            if (typeResolver == null)
            {
                return null;
            }

            return typeResolver.GetTypeImage(reportItem);
        }

        private static Image EnsureImage(Image image)
        {
            return image ?? ExplorerResources.custom;
        }
        #endregion

        #region Tree mutation API
        /// <summary>
        /// Creates a childless, auto-expanded leaf. It differs from WrapComponent's nodes in the
        /// fourth CreateExplorerItem argument, which is true here and false there.
        /// </summary>
        private ExplorerItem CreateDraggableTreeNode(object tag, string name, Image image)
        {
            ExplorerItem2 draggableItem = CreateExplorerItem(name, NoItems, tag, true, image, true);
            draggableItem.AutoExpand = true;
            return draggableItem;
        }

        #endregion

        #region Node selection properties
        /// <summary>
        /// Root-node predicates compare SelectedItem by reference with the stored root fields. The
        /// node predicates below test the type of the selected item's Tag instead.
        /// </summary>
        private bool IsDataSourcesRootNodeSelected
        {
            get { return SelectedItem == _dataSourcesRoot; }
        }

        private bool IsDataSourceNodeSelected
        {
            get { return SelectedItem != null && SelectedItem.Tag is DataSource; }
        }

        private bool IsValid
        {
            get { return SelectedItem != null && SelectedItem.Valid; }
        }

        private bool IsDataSetNodeSelected
        {
            get { return SelectedItem != null && SelectedItem.Tag is DataSet; }
        }

        /// <summary>
        /// True only for a selected data set that has at least one field. A data set with no
        /// fields, or a selection that is not a data set, gives false.
        /// </summary>
        private bool IsValidDataRegionDataSetNodeSelected
        {
            get
            {
                DataSet dataSet = SelectedItem?.Tag as DataSet;
                return dataSet != null && dataSet.Fields.Any();
            }
        }

        private bool IsEmbeddedImagesRootNodeSelected
        {
            get { return SelectedItem == _imagesRoot; }
        }

        private bool IsEmbeddedImageNodeSelected
        {
            get { return SelectedItem != null && SelectedItem.Tag is EmbeddedImage; }
        }

        private bool IsReportParametersRootNodeSelected
        {
            get { return SelectedItem == _parametersRoot; }
        }

        private bool IsReportParameterNodeSelected
        {
            get { return SelectedItem != null && SelectedItem.Tag is ReportParameter; }
        }

        private bool IsReportSlicersRootNodeSelected
        {
            get { return SelectedItem == _slicersRoot; }
        }

        private bool IsReportSlicerNodeSelected
        {
            get { return SelectedItem?.Tag is ReportSlicer; }
        }

        private bool IsEmbeddedStyleSheetsRootNodeSelected
        {
            get { return SelectedItem == _styleSheetsRoot; }
        }

        private bool IsEmbeddedStyleSheetNodeSelected
        {
            get { return SelectedItem != null && SelectedItem.Tag is EmbeddedStyleSheet; }
        }

        /// <summary>
        /// Each part is escaped ('/' becomes "//", then '~' becomes "/~") before joining with '~',
        /// so a '~' inside a name cannot be taken for the separator. For example, user "a~b" with
        /// set "c" gives "a/~b~c", while user "a" with set "b~c" gives "a~b/~c". Slashes must be
        /// doubled first; otherwise the slash added for '~' would be doubled too.
        /// </summary>
        private static string GetUniqueKey(string userName, string dataSetName)
        {
            return userName.Replace("/", "//").Replace("~", "/~") + "~" + dataSetName.Replace("/", "//").Replace("~", "/~");
        }

        /// <summary>
        /// Asks the DesignerActionUIService to show the smart panel for this tree. AddDataSource
        /// uses it after selecting a newly added data source.
        /// </summary>
        private void OpenSmartPanel()
        {
           GetService<DesignerActionUIService>("Unable to retrieve DesignerActionUIService").ShowUI(new SmartPanelRequest(this));
        }

        #endregion

        /// <summary>
        /// Event handler for "Report explorer content visibility" option change.
        /// Rebuilds the tree.
        /// </summary>
        protected override void OnContentsVisibilityChanged()
        {
            // Listeners are notified before the roots are rebuilt. The whole tree is then
            // recreated and redrawn.
            RaiseContentsVisibleChangedEvent();
            Roots = CreateTree();
            Refresh();
        }

        /// <summary>
        /// Does nothing while the contents are hidden. Otherwise the three optional roots are
        /// removed by tag and re-added only when their flag is set.
        /// </summary>
        protected override void OnNodesVisibilityChanged()
        {
            if (!ContentsVisible)
            {
                return;
            }

            // remove optional root nodes
            _structureRoot.Children = _structureRoot.Children.Where(item => !RootTag.Parameters.Equals(item.Tag)).ToArray();
            _structureRoot.Children = _structureRoot.Children.Where(item => !RootTag.DataSources.Equals(item.Tag)).ToArray();
            _structureRoot.Children = _structureRoot.Children.Where(item => !RootTag.CommonValues.Equals(item.Tag)).ToArray();

            // add nodes if they are visible
            if (VisibleNodes.HasFlag(ReportExplorerNodes.Parameters))
            {
                // Every optional root is inserted at index 2, so later insertions go before
                // earlier ones. With all three flags set and at least two other children, the
                // order from index 2 is common values, data sources, parameters.
                _structureRoot.Children = CollectionExtensions2.InsertOrAppend(_structureRoot.Children, _parametersRoot, 2).ToArray();
            }

            if (VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields))
            {
                _structureRoot.Children = CollectionExtensions2.InsertOrAppend(_structureRoot.Children, _dataSourcesRoot, 2).ToArray();
            }

            if (VisibleNodes.HasFlag(ReportExplorerNodes.CommonValues))
            {
                _structureRoot.Children = CollectionExtensions2.InsertOrAppend(_structureRoot.Children, _commonValuesRoot, 2).ToArray();
            }

            Refresh();
        }

        #region Protected members

        /// <summary>
        /// Cleans up resources held by this view service, event handlers installed on other components.
        /// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Correctly handled")]
        public override void Dispose()
        {
            // The _isDisposed flag makes repeat calls no-ops. Designer events are unsubscribed
            // before the tree is torn down. The command dispatcher is disposed and cleared so it
            // is released once.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            UnsubscribeDesignerEvents();
            Demolish();
            if (CommandDispatcher != null)
            {
                CommandDispatcher.Dispose();
                CommandDispatcher = null;
            }
        }

        /// <summary>
        /// Resolved through GetService on each access; the result is not cached.
        /// </summary>
        private DataSourceSchemaCache SchemaCacheService
        {
            get { return GetService<DataSourceSchemaCache>("Unable to retrieve schema cache service"); }
        }

        private DataSourceSchemaProvider SchemaProvider
        {
            get { return GetService<DataSourceSchemaProvider>("Failed to obtain IDataSourceSchemaProvider"); }
        }

        /// <summary>
        /// Gets real data set descriptor from report.
        /// </summary>
        internal static PropertyDescriptor DataSetsDescriptor
        {
            // Looked up by property name on the Report type at each access. The ComponentUpdate
            // scopes below use it to limit change notification to the DataSets property.
            get { return TypeDescriptor.GetProperties(typeof(Report))["DataSets"]; }
        }

        /// <summary>
        /// Gets real data source descriptor from report.
        /// </summary>
        internal static PropertyDescriptor DataSourcesDescriptor
        {
            get { return TypeDescriptor.GetProperties(typeof(Report))["DataSources"]; }
        }

        /// <summary>
        /// Finds the data source for the selection by walking up the tree. A data source node
        /// returns itself, a data set uses its parent's tag, and a schema field uses its
        /// grandparent's tag. The casts depend on that tree shape, and any other tag returns null.
        /// </summary>
        private DataSource GetSelectedDataSource()
        {
            if (_selectedItem == null)
            {
                return null;
            }

            if (_selectedItem.Tag == null)
            {
                return null;
            }

            if (_selectedItem.Tag is DataSource)
            {
                return (DataSource)_selectedItem.Tag;
            }

            if (_selectedItem.Tag is DataSet)
            {
                return (DataSource)_selectedItem.Parent.Tag;
            }

            if (_selectedItem.Tag is SchemaFieldImp)
            {
                return (DataSource)_selectedItem.Parent.Parent.Tag;
            }

            return null;
        }

        private bool IsServerDataSource(DataSource dataSource)
        {
            return dataSource != null && !string.IsNullOrEmpty(dataSource.DataSourceReference) && dataSource.DataSourceReference.StartsWith("server://");
        }

        /// <summary>
        /// Removes the selected data source together with its data sets, inside an outer report
        /// update. Data sets are matched to the source by reference, and the data source is removed
        /// by name, stopping at the first match. Cached credentials are cleared after all update
        /// scopes have closed.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        internal void RemoveDataSource()
        {
            if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
            {
                return;
            }

            DataSource selectedDataSource = GetSelectedDataSource();
            if (selectedDataSource == null)
            {
                return;
            }

            using (new ComponentUpdate(Report))
            {
                using (ComponentUpdate componentUpdate = new ComponentUpdate(Report, DataSetsDescriptor))
                {
                    // The ToList snapshot lets RemoveDataSet change Report.DataSets while this
                    // loop runs. Every data set goes through one shared DataSets-scoped update.
                    foreach (IDataSet dataSet in Report.DataSets.Where(dataSet => dataSet.DataSource == selectedDataSource).ToList())
                    {
                        RemoveDataSet(dataSet, componentUpdate);
                    }
                }

                using (new ComponentUpdate(Report, DataSourcesDescriptor))
                {
                    for (int i = 0; i < Report.DataSources.Count; i++)
                    {
                        if (Report.DataSources[i].Name == selectedDataSource.Name)
                        {
                            Report.DataSources.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            _credentialsCacheService.ClearCredentials(selectedDataSource);
        }

        /// <summary>
        /// Sets the reference on the first report data source whose name matches the selected one.
        /// Nothing happens when the data sources node is disabled or nothing is selected.
        /// </summary>
        internal void UpdateDataSourceReference(string str)
        {
            if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
            {
                return;
            }

            DataSource selectedDataSource = GetSelectedDataSource();
            if (selectedDataSource == null)
            {
                return;
            }

            using (new ComponentUpdate(Report))
            using (new ComponentUpdate(Report, DataSourcesDescriptor))
            {
                for (int i = 0; i < Report.DataSources.Count; i++)
                {
                    if (Report.DataSources[i].Name == selectedDataSource.Name)
                    {
                        Report.DataSources[i].DataSourceReference = str;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The data set count is taken before adding a data source. If a source was added and the
        /// count did not change, a data set is added for it. For example, 3 before and 3 after
        /// leads to AddDataSet.
        /// </summary>
        internal void RunDataWizard()
        {
            var dataSetsCount = Report.DataSets.Count;
            var ds = AddDataSource();
            if (ds != null)
            {
                if (dataSetsCount == Report.DataSets.Count)
                {
                    AddDataSet(ds);
                }
            }
        }

        /// <summary>
        /// Adds a data source with the report's default name and the default data provider, shows
        /// it in the tree and opens the smart panel. Whether the change stays depends on
        /// LastTransactionCommitted, checked in the finally block. It returns the new data source,
        /// or null when the change was rolled back or the node is disabled.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private DataSource AddDataSource()
        {
            if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
            {
                return null;
            }

            DataSource dataSource =
                new DataSource()
                {
                    Name = ReportServerExtensions.GetDefaultDataSourceName(Report)
                };

            dataSource.ConnectionProperties.DataProvider = DataSourceHelper.GetDefaultDataProvider(ServiceProvider);

            ComponentUpdate mainTransaction =
                new ComponentUpdate(Report);

            ComponentUpdate innerTransaction =
                new ComponentUpdate(Report, DataSourcesDescriptor);

            // The previous selection's tag is kept so that a rollback can restore it.
            object selectedTag = SelectedItem == null ? null : SelectedItem.Tag;
            try
            {
                using (new ComponentUpdate(Report, DataSourcesDescriptor))
                {
                    Report.DataSources.Add(dataSource);
                }

                _dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
                ExplorerItem2 childItem = BreadthFirstFind(_dataSourcesRoot.Children, dataSource);
                SelectedItem = childItem;
                // Data updates stay disabled while the smart panel is open. The finally block
                // enables them again whether the panel step succeeds or throws.
                DisableDataUpdates();
                OpenSmartPanel();
            }
            finally
            {
                EnableDataUpdates();
                // Commit and rollback both run inner before outer, the reverse of the order the
                // scopes were opened.
                if (LastTransactionCommitted)
                {
                    innerTransaction.Commit();
                    mainTransaction.Commit();
                    SelectedItem =
                        BreadthFirstFind(_dataSourcesRoot.Children, dataSource);
                }
                else
                {
                    innerTransaction.Rollback();
                    mainTransaction.Rollback();
                    // After a rollback the subtree is rebuilt from the report. The previous tag's
                    // node is selected again, or the data sources root if that node is gone, and
                    // null is returned.
                    _dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
                    ExplorerItem2 item = BreadthFirstFind(Roots, selectedTag);
                    if (item == null)
                    {
                        item = _dataSourcesRoot;
                    }

                    SelectedItem = item;
                    dataSource = null;
                }
            }

            return dataSource;
        }

        #endregion
    }
}
