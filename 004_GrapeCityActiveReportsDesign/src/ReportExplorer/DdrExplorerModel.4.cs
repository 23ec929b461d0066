/*
 * Builds and refreshes the explorer tree of a page report. It wraps each report component into an
 * explorer item whose name, image and children depend on the component kind, and it merges rebuilt
 * subtrees into existing nodes so that nodes with a matching Tag are kept. Handlers for charts,
 * tablixes, grids, fixed pages, headers, footers and renames either queue refreshes or apply them
 * at once. Undo handlers turn batch mode on while an undo runs, flush the queued actions when it
 * finishes, then rebuild the tree and restore the active page and the selection. Protected items
 * are hidden by lifting their visible descendants into their place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
#pragma warning restore IDE0130 // Namespace does not match folder structure
{
    /// <summary>
    /// The model for the ddr report explorer tree.
    /// </summary>
    internal partial class DdrExplorerModel : ExplorerModelBase
    {
        /// <summary>
        /// Queues a merge of a chart's regenerated subtree into its existing node, keyed by the
        /// chart's string form. It does nothing unless the chart has both a DvChartDesigner and a
        /// node in the tree.
        /// </summary>
        private void HandleDvChart(Core.ReportItems.Chart.Definition.Chart dvChart)
        {
            var dvCharDesigner = DesignerHost.GetDesigner(dvChart) as DvChartDesigner;
            var explItem = FindElementByTag(dvChart);

            if (dvCharDesigner == null || explItem == null)
                return;

            // UpdateDescendants keeps existing child nodes whose Tag matches, so their expansion
            // and identity survive the rebuild.
            EnqueueUpdateAction(dvChart.ToString(), () => UpdateDescendants(explItem, CreateDvChartSubtree(dvCharDesigner).Cast<ExplorerItemBase>()), true, false);
        }

        /// <summary>
        /// Unlike the chart handler, this one replaces the tablix node's children wholesale, so
        /// every old cell node is discarded.
        /// </summary>
        private void HandleTablix(Tablix tablix)
        {
            var explItem = FindElementByTag(tablix);
            if (explItem == null)
                return;

            EnqueueUpdateAction(tablix.ToString(), () =>
            {
                explItem.Children = WrapTablixContent(tablix);
            }, true, false);
        }

        private void HandleGridRowColumn(GridRowColumn gridRowColumn)
        {
            // A row or column has no node of its own, so the owning report item is found through
            // its designer and that item's node is refreshed.
            var designer = gridRowColumn.Designer as ReportItemDesigner;
            if (designer == null)
                return;

            var grid = designer.ReportItem;

            var explItem = FindElementByTag(grid);
            if (explItem == null)
                return;

            EnqueueUpdateAction(grid.ToString(), () =>
            {
                // If the item is not a DataRegion, the cast gives null and WrapGridContent returns
                // no children.
                explItem.Children = WrapGridContent(grid as DataRegion);
            });
        }

        /// <summary>
        /// Rebuilds the outline under the root from a fresh wrap of the report, then refreshes and
        /// possibly reselects the active page node. It is skipped during an undo on a fixed page
        /// layout report.
        /// </summary>
        private void HandlePages(FixedPage fixedPage)
        {
            if (fixedPage == null)
                return;

            var fplDesigner = DesignerHost.GetDesigner(fixedPage) as FixedPageDesigner;
            if (fplDesigner == null)
                return;

            if(IsFixedPageUndoInProgress())
            {
                return;
            }

            // The selected page is captured before the rebuild so that the page node is reselected
            // only if the active page was already the selected one.
            Page selectedPage = SelectedItem == null ? null : SelectedItem.Tag as Page;
            UpdateDescendants(_outlineRoot, WrapComponent(Report).Children.Cast<ExplorerItemBase>());
            // _needSelectTab stays false only while SelectPageItem runs and is set back right
            // after.
            _needSelectTab = false;
            SelectPageItem(fplDesigner.ActivePage, fplDesigner.ActivePage == selectedPage);
            _needSelectTab = true;
        }

        /// <summary>
        /// Merges a freshly built list of items into parent's children by Tag. A matched existing
        /// node is kept, takes the new label and is merged recursively; an unmatched new item is
        /// attached as is; existing nodes with no match are dropped. For example, children [A, B]
        /// merged with new [B', C] yield [B (relabelled from B'), C].
        /// </summary>
        private static void UpdateDescendants(ExplorerItemBase parent, IEnumerable<ExplorerItemBase> items)
        {
            List<ExplorerItemBase> newChildren = new List<ExplorerItemBase>();
            foreach(var subtreeElem in items)
            {
                // If two existing children share a Tag, FirstOrDefault always picks the first one.
                var targetDescendant = (ExplorerItemBase)parent.Children.FirstOrDefault(c => c.Tag == subtreeElem.Tag);
                if(targetDescendant != null)
                {
                    targetDescendant.Parent = parent; // Explorer tree node doesn't raise the ChildrenChanged event when it is added to the new parent
                    targetDescendant.Label = subtreeElem.Label;
                    newChildren.Add(targetDescendant);
                    UpdateDescendants(targetDescendant, subtreeElem.Children.Cast<ExplorerItemBase>());
                }
                else
                {
                    subtreeElem.Parent = parent;
                    newChildren.Add(subtreeElem);
                }
            }
            // Children is assigned only when the resulting sequence differs, which avoids a change
            // notification when nothing moved.
            if(!newChildren.SequenceEqual(parent.Children.Cast<ExplorerItemBase>()))
            {
                parent.Children = newChildren;
            }
        }

        /// <summary>
        /// Decides whether the tree must be rebuilt after an undo. A missing service or undo list
        /// means no rebuild, and an empty list means rebuild. Otherwise there is no rebuild when
        /// the newest undo command is one of the listed report data changes; the names must match
        /// exactly.
        /// </summary>
        private static bool IsFixedPageShouldBeUpdated(UndoService undoService)
        {
            if(undoService == null)
            {
                return false;
            }
            var commands = undoService.GetUndoListNames();
            if(commands == null)
            {
                return false;
            }
            if(commands.Length == 0)
            {
                return true;
            }
            return commands[0] != "Set 'Report' property 'DataSources'" &&
                commands[0] != "Set 'Report' property 'DataSets'" &&
                commands[0] != "Set 'Report' property 'EmbeddedImages'" &&
                commands[0] != "Set 'DataSources' for Report";
        }

        /// <summary>
        /// True only while an undo is running on a fixed page layout report.
        /// </summary>
        private bool IsFixedPageUndoInProgress()
        {
            return UndoService != null && UndoService.UndoInProgress && _isFplReport;
        }

        /// <summary>
        /// Refreshes the fixed page that was set aside, if any, then clears it so that it is
        /// refreshed only once.
        /// </summary>
        private void UndoListChangedHandler(object sender, EventArgs e)
        {
            if(_fixedPageToUpdate != null)
            {
                HandlePages(_fixedPageToUpdate);
            }
            _fixedPageToUpdate = null;
        }

        private void UndoingHandler(object sender, EventArgs e)
        {
            // Batch mode stays on from Undoing until Undone.
            _batchMode = true;
        }

        private void UndoneHandler(object sender, EventArgs e)
        {
            // Queued actions are flushed before the pending fixed page is handled, so subtree
            // updates gathered during the undo run first.
            _batchMode = false;
            FlushActions();

            if(_fixedPageToUpdate != null)
            {
                HandlePages(_fixedPageToUpdate);
            }

            _fixedPageToUpdate = null;

            // The restore below runs only for fixed page reports whose latest undo command is not
            // a data source, dataset or image property change.
            if(Utils.GetFixedPageDefinition(PageReport.Report) == null || !IsFixedPageShouldBeUpdated(sender as UndoService))
            {
                return;
            }

            // UndoService reloaded our document after an undo operation so we need to restore their states:

            // restore selection
            var selectedComponent = SelectionService.GetSelectedComponents();
            // A page descriptor as the primary selection means the page itself was selected, so
            // the page node is reselected below.
            var isTopLevelSelected = SelectionService.PrimarySelection != null && SelectionService.PrimarySelection is PageDescriptor;
            var isResourceElementSelected = false;
            var isResourceSelected = false;
            if(_selectedItem != null)
            {
                if (_selectedItem.Tag is RootTag)
                {
                    // Only the Parameters and DataSources root nodes count as resource elements;
                    // other root tags leave both flags false.
                    isResourceElementSelected = (RootTag)_selectedItem.Tag == RootTag.Parameters || (RootTag)_selectedItem.Tag == RootTag.DataSources;
                }
                else
                {
                    isResourceSelected = _selectedItem.Tag is IDataSet || _selectedItem.Tag is DataSource || _selectedItem.Tag is ReportParameter;
                }
            }

            // The page is reselected only when nothing resource-related is selected in the tree
            // and the selection service holds no components.
            var mustResore = !isResourceSelected && !isResourceElementSelected && (selectedComponent == null || selectedComponent.Count == 0);

            // Replaces the children outright instead of merging, so every previous node object is
            // gone and the selection must be found again below.
            _outlineRoot.Children = WrapComponent(PageReport.Report).Children;

            // restore active tab
            var activePage = Utils.GetFplDesigner(PageReport.Report, DesignerHost).ActivePage;
            SelectPageItem(activePage, mustResore || isTopLevelSelected);

            // restore selection
            if(SelectionService.PrimarySelection != null && SelectionService.PrimarySelection is ReportItem)
            {
                // The match is by label against the item's name, and the breadth-first search
                // makes the shallowest match win.
                var selection = BreadthFirstFind(_outlineRoot.Children, item => item.Label == ((ReportItem)SelectionService.PrimarySelection).Name);

                if(selection != null)
                {
                    // Assigns the backing field and raises the selection event explicitly.
                    _selectedItem = selection;
                    RaiseSelectionChangedEvent();
                }
            }
        }

        /// <summary>
        /// Finds the node of the given page and merges the page's freshly wrapped content into it;
        /// for a fixed page only the active page has content. It selects the node only when
        /// restoreSelection is true, and does nothing if the page is null or has no node.
        /// </summary>
        private void SelectPageItem(Page pageToSelect, bool restoreSelection)
        {
            if(pageToSelect != null)
            {
                // we need to select the active tab again because it has changed
                ExplorerItemBase selectedElem = BreadthFirstFind(_outlineRoot.Children, pageToSelect);
                if(selectedElem != null)
                {
                    UpdateDescendants(selectedElem, WrapComponent(pageToSelect).Children.Cast<ExplorerItemBase>());
                    if(restoreSelection)
                    {
                        SelectedItem = selectedElem;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a node for a newly assigned page header or footer if the tree lacks one. A header
        /// goes first and a footer last among the children of its grandparent's node, or of the
        /// root when that node is missing.
        /// </summary>
        private void HandleHeaderFooter(ComponentChangedEventArgs e)
        {
            var newPageHeaderFooter = e.NewValue as PageHeaderFooter;
            if(FindElementByTag(newPageHeaderFooter) == null)
            {
                var page = newPageHeaderFooter.Parent.Parent;
                var explItem = FindElementByTag(page) ?? _outlineRoot;
                if(e.Member.Name.Equals("PageHeader"))
                {
                    var newChildren = new[] { WrapComponent(newPageHeaderFooter) }.Concat(explItem.Children).ToArray();
                    explItem.Children = newChildren;
                }
                if(e.Member.Name.Equals("PageFooter"))
                {
                    var newChildren = explItem.Children.Concat(new[] { WrapComponent(e.NewValue as IReportComponent) }).ToArray();
                    explItem.Children = newChildren;
                }
            }
        }

        /// <summary>
        /// Relabels the node of a renamed component with the new name; components with no node are
        /// ignored.
        /// </summary>
        private void ComponentRenameHandler(object sender, ComponentRenameEventArgs e)
        {
            var renamedElement = BreadthFirstFind(Roots, e.Component);
            if(renamedElement != null)
            {
                renamedElement.Label = e.NewName;
            }
        }
        /// <summary>
        /// Content of a custom report item. Composite designers other than a fixed page designer
        /// give the items of all their container glyphs, flattened in glyph order. A
        /// ContentPlaceHolder gives its own report items, and any other designer gives none.
        /// </summary>
        private IEnumerable<IExplorerItem> WrapComponentContainerContent(CustomReportItem container)
        {
            if(DesignerHost == null)
            {
                return NoItems;
            }

            IDesigner designer = DesignerHost.GetDesigner(container);
            if(designer is CompositeReportItemDesignerBase && !(designer is FixedPageDesigner))
            {
                return ((CompositeReportItemDesignerBase)designer).ContainerGlyphs.OfType<ContainerGlyph>().SelectMany(g => ProcessGlyph(g)).ToArray();
            }

            if(designer is ContentPlaceHolderDesigner) // For a ContentPlaceHolder draw only its subtree
            {
                return container.ReportItems.Cast<IReportComponent>().Select(c => WrapComponent(c)).ToArray();
            }

            return NoItems;
        }

        /// <summary>
        /// Cell content of a grid-like region. A tablix designer gives the report item of each
        /// cell, and other designers must expose IGridUIAdapter cells. In both paths items without
        /// a Site are skipped.
        /// </summary>
        private IEnumerable<IExplorerItem> WrapGridContent(DataRegion grid)
        {
            if(grid == null)
            {
                return NoItems;
            }
            var designer = DesignerHost.GetDesigner(grid);

            var tablixDesigner = designer as TablixDesigner;
            if(tablixDesigner != null)
            {
                return tablixDesigner.ReportItem.GetCells().Select(cell => cell.ReportItem).Where(item => item != null && item.Site != null).Select(WrapComponent)
                             .ToArray();
            }
            var uiAdapter = designer as IGridUIAdapter;
            if(uiAdapter == null)
            {
                return NoItems;
            }
#pragma warning disable SA1009 //padding

            // Null cells and cells whose designer component is not a ReportItem are skipped before
            // wrapping.
            return uiAdapter.Cells.Where(c => c != null)
                         .Select(cell => cell.Designer.Component as ReportItem)
                         .Where(item => item != null && item.Site != null)
                         .Select(a => WrapComponent(a))
                         .ToArray();
        }

        private IEnumerable<IExplorerItem> WrapTablixContent(Tablix tablix)
        {
            if(tablix == null)
            {
                return NoItems;
            }

            // Unlike WrapGridContent, these items are not filtered by Site.
            return tablix.GetCells().Select(cell => cell.ReportItem)
                // reference cells do not have a component, which means ReportItem = null
                .Where(item => item != null)
                .Select(WrapComponent)
                .ToArray();
        }

        /// <summary>
        /// Only the active page of a fixed page designer shows content; other pages get empty
        /// nodes. A page whose parent has no FixedPageDesigner always shows its content.
        /// </summary>
        private IEnumerable<IExplorerItem> WrapComponentContainerContent(Page page)
        {
            FixedPageDesigner fplDesigner = DesignerHost.GetDesigner(((ReportComponent)page).Parent) as FixedPageDesigner;
            if(fplDesigner != null && fplDesigner.ActivePage != page)
            {
                return NoItems;
            }
            return WrapGenericComponentContainerContent(page);
        }

        private IEnumerable<IExplorerItem> WrapGenericComponentContainerContent(IReportComponentContainer container)
        {
            return container.Components.Cast<IReportComponent>().Select(WrapComponent).ToArray();
        }

        /// <summary>
        /// Only the report definition designer's current section is expanded; other sections get no
        /// children.
        /// </summary>
        private IEnumerable<IExplorerItem> WrapReportSectionContent(ReportSection reportSection)
        {
            if(Utils.GetReportDefinitionDesigner(PageReport.Report).CurrentReportSection != reportSection)
            {
                return NoItems;
            }
            // show only the pageheader, body, and pagefooter a the subtree for the section
            List<IReportComponent> components = new List<IReportComponent>();
            if(reportSection.Page.PageHeader != null)
            {
                components.Add(reportSection.Page.PageHeader);
            }
            components.Add(reportSection.Body);
            if(reportSection.Page.PageFooter != null)
            {
                components.Add(reportSection.Page.PageFooter);
            }
            return components.Select(WrapComponent).ToArray();
        }

        /// <summary>
        /// Picks the content builder by container type in the order of the cases, and the first
        /// match wins. Matrix and Table share the grid path, and any other container lists its
        /// Components.
        /// </summary>
        private IEnumerable<IExplorerItem> WrapComponentContainerContent(IReportComponentContainer container)
        {
            switch(container)
            {
                case Tablix tablix:
                    return WrapTablixContent(tablix);
                case Matrix matrix:
                    return WrapGridContent(matrix);
                case Table table:
                    return WrapGridContent(table);
                case CustomReportItem customReportItem:
                    return WrapComponentContainerContent(customReportItem);
                case Page page:
                    return WrapComponentContainerContent(page);
                case ReportSection reportSection:
                    return WrapReportSectionContent(reportSection);
            }
            return WrapGenericComponentContainerContent(container);
        }

        /// <summary>
        /// Builds one explorer node with its whole subtree. Children first come from the container
        /// dispatch and are then adjusted for charts, fixed page reports and single-section modes.
        /// Name and image are overridden for pages, bodies, headers and footers, and protected
        /// items are hidden before the node is created.
        /// </summary>
        private ExplorerItemBase WrapComponent(IReportComponent component)
        {
            IEnumerable<IExplorerItem> children = NoItems;
            if(component is IReportComponentContainer componentContainer)
            {
                children = WrapComponentContainerContent(componentContainer);
            }

            var reportItem = component as ReportItem;
            var typeImage = reportItem != null ? EnsureImage(GetTypeImage(reportItem, TypeResolver)) : null;
            // The name falls back in order to the site name, then to "(null) " plus the type name
            // for non-report items, then to the report item's name.
            var name = component.Site != null ? component.Site.Name : reportItem == null ? "(null) " + component.GetType() : reportItem.Name;

            if(component is Page)
            {
                // Pages are numbered from one by position: the third page in its parent has index
                // 2 and is shown as number 3 through PageNameFormat.
                var index = component.Parent.Components.Cast<IReportComponent>().IndexOf(component);
                name = string.Format(CommonResources.PageNameFormat, index + 1);
                typeImage = PageNodeImage;
            }

            // Chart children come from the chart designer and replace any container content.
            if(component is Core.ReportItems.Chart.Definition.Chart)
            {
                var dvCharDesigner = DesignerHost.GetDesigner(component) as DvChartDesigner;
                if(dvCharDesigner != null)
                    children = CreateDvChartSubtree(dvCharDesigner);
            }

            // A fixed page report collapses the report section, body and fixed page levels, so its
            // pages appear directly under the report. A missing body or fixed page leaves no
            // children, and with no section the children are left unchanged.
            if(component is Report && Utils.IsFplReport(component))
            {
                var page = children.FirstOrDefault(item => item.Tag is ReportSection);
                if(page != null)
                {
                    var body = page.Children.FirstOrDefault(item => item.Tag is Body);
                    if(body == null)
                    {
                        children = NoItems;
                    }
                    else
                    {
                        var fpl = body.Children.FirstOrDefault(item => item.Tag is FixedPage);
                        if(fpl == null)
                        {
                            children = NoItems;
                        }
                        else
                        {
                            children = fpl.Children;
                        }
                    }
                }
            }

            // Outside MultiSection and Dashboard modes, the first section child is replaced by its
            // own children; this applies to any component, not only the report.
            var reportDesigner = Utils.GetReportDefinitionDesigner(PageReport.Report);
            if(reportDesigner.Mode != DesignMode.MultiSection && reportDesigner.Mode != DesignMode.Dashboard)
            {
                var sec = children.FirstOrDefault(item => item.Tag is ReportSection);
                if(sec != null)
                {
                    children = sec.Children;
                }
            }

            if(component is Body)
            {
                typeImage = BodyNodeImage;
                name = CommonResources.BodyTitle;
            }

            if(component is PageHeaderFooter pageHeaderFooter)
            {
                // A PageHeaderFooter counts as a header only when it is its ReportSectionPage's
                // PageHeader; every other case, including a non-section parent, is labelled as a
                // footer.
                if(pageHeaderFooter.Parent is ReportSectionPage page && page.PageHeader == pageHeaderFooter)
                {
                    typeImage = PageHeaderNodeImage;
                    name = CommonResources.HeaderTitle;
                }
                else
                {
                    typeImage = PageFooterNodeImage;
                    name = CommonResources.FooterTitle;
                }
            }

            children = HideProtectedItems(children);

            ExplorerItemBase explorerItem = CreateExplorerItem(
                name,
                children.ToArray(),
                component,
                false,
                typeImage,
                true);
            explorerItem.AutoExpand = true;
            return explorerItem;
        }

        /// <summary>
        /// Lazily yields items, replacing each protected item by its own filtered descendants. For
        /// example, protected A with children [B protected with child C, D] yields C and then D. A
        /// chart child node is checked through its parent chart.
        /// </summary>
        private IEnumerable<IExplorerItem> HideProtectedItems(IEnumerable<IExplorerItem> items)
        {
            foreach(IExplorerItem item in items)
            {
                IReportComponent component = item.Tag as IReportComponent;
                bool isChart = false; // special case for the reportitemchild chart node
                if(component == null)
                {
                    if(item.Tag is IReportItemChild child)
                    {
                        if(child.Parent is Core.ReportItems.Chart.Definition.Chart)
                        {
                            component = child.Parent;
                            isChart = true;
                        }
                    }
                }
                if(component != null && IsComponentProtected(component))
                {
                    IEnumerable<IExplorerItem> children = HideProtectedItems(item.Children);
                    foreach(IExplorerItem child in children)
                    {
                        yield return child;
                    }
                }
                else
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Lazily wraps every report item of the glyph's container; the caller's ToArray forces the
        /// enumeration.
        /// </summary>
        private IEnumerable<IExplorerItem> ProcessGlyph(ContainerGlyph containerGlyph)
        {
            foreach(ReportItem item in containerGlyph.Container.ReportItems)
            {
                yield return WrapComponent(item);
            }
        }

        private bool IsComponentProtected(IReportComponent component)
        {
            return Utils.IsItemProtected(MasterContentService, component);
        }

        /// <summary>
        /// Returns null without a type resolver; EnsureImage then substitutes the generic custom
        /// image.
        /// </summary>
        protected virtual System.Drawing.Image GetTypeImage(ReportItem reportItem, TypeResolver typeResolver)
        {
            if(typeResolver == null)
            {
                return null;
            }
            return typeResolver.GetTypeImage(reportItem);
        }

        private static System.Drawing.Image EnsureImage(System.Drawing.Image image)
        {
            return image ?? ExplorerResources.custom;
        }

        private IExplorerItem CreateDraggableTreeNode(object tag, string name, System.Drawing.Image image)
        {
            // Creates a leaf node with no children, auto-expanded.
            var explorerItem = CreateExplorerItem(name, NoItems, tag, true, image, true);
            explorerItem.AutoExpand = true;
            return explorerItem;
        }

        /// <summary>
        /// True when the data sources root node itself is selected.
        /// </summary>
        private bool IsDataSourcesRootNodeSelected => SelectedItem == _dataSourcesRoot;

        private bool IsDataSourceNodeSelected => SelectedItem != null && SelectedItem.Tag is DataSource;

        /// <summary>
        /// True only when a node is selected and that node reports itself valid.
        /// </summary>
        private bool IsValid => SelectedItem != null && SelectedItem.Valid;

        private bool IsDataSetNodeSelected => SelectedItem != null && SelectedItem.Tag is DataSet;

        /// <summary>
        /// True when the selected node is a dataset that has at least one field.
        /// </summary>
        private bool IsValidDataRegionDataSetNodeSelected
        {
            get
            {
                var dataSet = SelectedItem?.Tag as DataSet;
                return dataSet != null && dataSet.Fields.Any();
            }
        }

        /// <summary>
        /// True when the embedded images root node itself is selected.
        /// </summary>
        private bool IsEmbeddedImagesRootNodeSelected => SelectedItem == _imagesRoot;

        /// <summary>
        /// True when the selected node holds an embedded image.
        /// </summary>
        private bool IsEmbeddedImageNodeSelected => SelectedItem != null && SelectedItem.Tag is EmbeddedImage;
    }
}
