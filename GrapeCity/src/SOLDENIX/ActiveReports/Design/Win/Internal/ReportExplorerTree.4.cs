/*
 * Builds and updates the report explorer's tree nodes from the page report model. WrapComponent
 * turns each report component into an ExplorerNode and recurses through the
 * WrapComponentContainerContent overloads. Those overloads choose a node's children by container
 * type or by the component's designer. The rename and header/footer handlers patch existing nodes
 * instead of rebuilding the tree. The Is…Selected properties compare SelectedItem with the root
 * node fields or test its tag type. The data source operations wrap their model edits in nested
 * ComponentUpdate scopes on Report, and AddDataSource commits or rolls back according to
 * LastTransactionCommitted once OpenSmartPanel returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ReportExplorerTree : ExplorerModelBase
    {
        /// <summary>
        /// Adds a node for a newly assigned page header or footer, but only when no node is tagged
        /// with it yet. The node goes under the node tagged with the header/footer's grandparent,
        /// or under _outlineRoot when that grandparent has no node. Member names other than
        /// PageHeader and PageFooter add nothing.
        /// </summary>
        private void HandleHeaderFooter(ComponentChangedEventArgs e)
        {
            GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter headerFooter = e.NewValue as PageHeaderFooter;
            if (FindElementByTag(headerFooter) == null)
            {
                ExplorerNode parentNode = FindElementByTag(headerFooter.Parent.Parent) ?? _outlineRoot;
                if (string.Equals(e.Member.Name, "PageHeader"))
                {
                    // A header is put first among the parent's children and a footer last, the
                    // same header, body, footer order that WrapReportSectionContent produces.
                    ITreeViewItem[] children = (new ExplorerNode[]
                    {
                        WrapComponent(headerFooter)
                    }).Concat<ITreeViewItem>(parentNode.Children).ToArray<ITreeViewItem>();
                    parentNode.Children = children;
                }
                if (string.Equals(e.Member.Name, "PageFooter"))
                {
                    ITreeViewItem[] children = parentNode.Children.Concat<ITreeViewItem>(new ExplorerNode[]
                    {
                        WrapComponent(e.NewValue as IReportComponent)
                    }).ToArray<ITreeViewItem>();
                    parentNode.Children = children;
                }
            }
        }

        /// <summary>
        /// Searches every root breadth-first for the node tagged with the renamed component. Only
        /// its label changes and its children are left as they are. When no node is found, the
        /// rename is ignored.
        /// </summary>
        private void ComponentRenameHandler(object sender, ComponentRenameEventArgs e)
        {
            ExplorerNode node = BreadthFirstFind(Roots, e.Component);
            if (node != null)
            {
                node.Label = e.NewName;
            }
        }

        /// <summary>
        /// Children of a custom report item come from its designer, not from the model. A composite
        /// designer contributes the items under each of its container glyphs, flattened in glyph
        /// order. A ContentPlaceHolderDesigner contributes the item's ReportItems. Any other
        /// designer, or a missing DesignerHost, gives no children.
        /// </summary>
        private IEnumerable<ITreeViewItem> WrapComponentContainerContent(GrapeCity.ActiveReports.PageReportModel.CustomReportItem item)
        {
            if (DesignerHost != null)
            {
                GrapeCity.ActiveReports.Design.DdrDesigner.Designers.CompositeReportItemDesignerBase compositeDesigner = (DesignerHost.GetDesigner(item)) as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.CompositeReportItemDesignerBase;
                GrapeCity.ActiveReports.Design.DdrDesigner.Designers.CompositeReportItemDesignerBase designer = compositeDesigner;
                // A FixedPageDesigner is excluded from the glyph path, so a fixed page falls
                // through to the later checks.
                if (compositeDesigner != null && !(designer is FixedPageDesigner))
                {
                    return designer.ContainerGlyphs.OfType<ContainerGlyph>().SelectMany((ContainerGlyph glyph) =>
                    {
                        return ProcessGlyph(glyph);
                    }).ToList<ITreeViewItem>();
                }
            }
            if (DesignerHost != null && DesignerHost.GetDesigner(item) is ContentPlaceHolderDesigner)
            {
                return (
                    from child in item.ReportItems.Cast<IReportComponent>() select WrapComponent(child)).ToArray<ExplorerNode>();
            }
            return ExplorerModelBase.NoItems;
        }

        /// <summary>
        /// The path is chosen by the region's designer type, not its model type, so a Matrix or
        /// Table whose designer is a TablixDesigner is read through the tablix model's cells. On
        /// both paths, empty cells and report items without a Site are skipped.
        /// </summary>
        private IEnumerable<ITreeViewItem> WrapGridContent(GrapeCity.ActiveReports.PageReportModel.DataRegion region)
        {
            if (region == null)
            {
                return ExplorerModelBase.NoItems;
            }
            IDesigner designer = DesignerHost.GetDesigner(region);
            TablixDesigner tablixDesigner = (designer as TablixDesigner);
            if (tablixDesigner != null)
            {
                return (
                    from item in (from cell in tablixDesigner.ReportItem.GetCells()
                                  select cell.ReportItem).Where((GrapeCity.ActiveReports.PageReportModel.ReportItem cellItem) =>
    {
        return cellItem != null && cellItem.Site != null;
    })
                    select WrapComponent(item)).ToArray<ExplorerNode>();
            }
            IGridDesigner gridDesigner = (designer as IGridDesigner);
            if (gridDesigner == null)
            {
                return ExplorerModelBase.NoItems;
            }
            // In the generic grid path, a cell whose designer's component is not a ReportItem
            // gives null, and that null is then dropped by the item filter.
            return (
                from item in (from cell in gridDesigner.Cells
                              where cell != null
                              select (cell.Designer.Component as GrapeCity.ActiveReports.PageReportModel.ReportItem))
                where item != null && item.Site != null
                select WrapComponent(item)).ToArray<ExplorerNode>();
        }

        /// <summary>
        /// Reads the cells straight from the model without asking a designer, and drops only empty
        /// cells. Unlike WrapGridContent, it keeps items that have no Site.
        /// </summary>
        private IEnumerable<ITreeViewItem> WrapTablixContent(GrapeCity.ActiveReports.PageReportModel.Tablix tablix)
        {
            if (tablix == null)
            {
                return ExplorerModelBase.NoItems;
            }
            return (
                from item in (from cell in tablix.GetCells()
                              select cell.ReportItem).Where((GrapeCity.ActiveReports.PageReportModel.ReportItem cellItem) =>
    {
        return cellItem != null;
    })
                select WrapComponent(item)).ToArray<ExplorerNode>();
        }

        /// <summary>
        /// When the page's parent is edited by a FixedPageDesigner, only the active page lists its
        /// components, and every other page becomes a leaf. Without such a designer, every page
        /// expands.
        /// </summary>
        private IEnumerable<ITreeViewItem> WrapComponentContainerContent(GrapeCity.ActiveReports.PageReportModel.Page page)
        {
            FixedPageDesigner designer = (DesignerHost.GetDesigner(page.Parent)) as FixedPageDesigner;
            if (designer != null)
            {
                if (designer.ActivePage != page)
                {
                    return ExplorerModelBase.NoItems;
                }
            }
            return WrapGenericComponentContainerContent(page);
        }

        /// <summary>
        /// Wraps each component in collection order, and each of them recurses through
        /// WrapComponent into its own children.
        /// </summary>
        private IEnumerable<ITreeViewItem> WrapGenericComponentContainerContent(IReportComponentContainer container)
        {
            return (
                from component in container.Components.Cast<IReportComponent>() select WrapComponent(component)).ToArray<ExplorerNode>();
        }

        /// <summary>
        /// Only the section that the report definition designer has as current gets children; the
        /// others appear as leaves. Children come in header, body, footer order, and a missing
        /// header or footer is left out. For example, a section with only a footer gives [Body,
        /// footer].
        /// </summary>
        private IEnumerable<ITreeViewItem> WrapReportSectionContent(ReportSection section)
        {
            if (ReportDesignHelpers.GetReportDefinitionDesigner(PageReport.Report).CurrentReportSection != section)
            {
                return ExplorerModelBase.NoItems;
            }
            List<IReportComponent> components = new List<IReportComponent>();
            if (section.Page.PageHeader != null)
            {
                components.Add(section.Page.PageHeader);
            }
            components.Add(section.Body);
            if (section.Page.PageFooter != null)
            {
                components.Add(section.Page.PageFooter);
            }
            return (
                from component in components select WrapComponent(component)).ToArray<ExplorerNode>();
        }

        /// <summary>
        /// The first matching type check wins, so the order of these casts decides which expansion
        /// a container gets. Anything that matches none of them falls back to listing its
        /// Components.
        /// </summary>
        private IEnumerable<ITreeViewItem> WrapComponentContainerContent(IReportComponentContainer container)
        {
            Tablix tablix = container as Tablix;
            if (tablix != null)
            {
                return WrapTablixContent(tablix);
            }
            Matrix matrix = container as Matrix;
            if (matrix != null)
            {
                return WrapGridContent(matrix);
            }
            Table table = container as Table;
            if (table != null)
            {
                return WrapGridContent(table);
            }
            GrapeCity.ActiveReports.PageReportModel.CustomReportItem customItem = container as GrapeCity.ActiveReports.PageReportModel.CustomReportItem;
            if (customItem != null)
            {
                return WrapComponentContainerContent(customItem);
            }
            GrapeCity.ActiveReports.PageReportModel.Page page = container as GrapeCity.ActiveReports.PageReportModel.Page;
            if (page != null)
            {
                return WrapComponentContainerContent(page);
            }
            ReportSection section = (container as ReportSection);
            if (section != null)
            {
                return WrapReportSectionContent(section);
            }
            return WrapGenericComponentContainerContent(container);
        }

        /// <summary>
        /// Children are built first by recursion, then some cases replace them, and the label and
        /// image are fixed last. The label is the Site name when the component is sited, otherwise
        /// the ReportItem name, otherwise "(null) " plus the type name. Protected items are
        /// filtered out just before the node is created.
        /// </summary>
        private ExplorerNode WrapComponent(IReportComponent component)
        {
            IEnumerable<ITreeViewItem> children = ExplorerModelBase.NoItems;
            IReportComponentContainer container = (component as GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer);
            if (container != null)
            {
                children = WrapComponentContainerContent(container);
            }
            GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem = component as GrapeCity.ActiveReports.PageReportModel.ReportItem;
            System.Drawing.Image image = reportItem != null ? EnsureImage(GetTypeImage(reportItem, TypeResolver)) : null;
            string label = ((component.Site) != null) ? component.Site.Name : ((reportItem) == null) ? "(null) " + component.GetType() : reportItem.Name;
            if (component is GrapeCity.ActiveReports.PageReportModel.Page)
            {
                // Pages are labelled by their 1-based position among the parent's components. For
                // example, the third page has index 2 and is formatted with 3.
                int pageIndex = EnumerableExtensions3.IndexOf(component.Parent.Components.Cast<IReportComponent>(), component);
                label = string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.PageNameFormat, pageIndex + 1);
                image = PageNodeImage;
            }
            if (component is GrapeCity.ActiveReports.PageReportModel.DV.Chart)
            {
                DvChartDesigner chartDesigner = (DesignerHost.GetDesigner(component)) as DvChartDesigner;
                if (chartDesigner != null)
                {
                    // A chart's model children are discarded and replaced by the subtree that its
                    // DvChartDesigner describes.
                    children = CreateDvChartSubtree(chartDesigner);
                }
            }
            // For an FPL report, the section, body and fixed page levels are skipped, so the fixed
            // page's children appear right under the report. If the body node or the fixed page
            // node is missing, the report gets no children. If there is no section node, the
            // children stay as they are.
            if (component is GrapeCity.ActiveReports.PageReportModel.Report && ReportDesignHelpers.IsFplReport(component))
            {
                ITreeViewItem sectionNode = (
                    from child in children
                    where child.Tag is GrapeCity.ActiveReports.PageReportModel.ReportSection
                    select child).FirstOrDefault<ITreeViewItem>();
                if (sectionNode != null)
                {
                    ITreeViewItem bodyNode = (
                        from child in sectionNode.Children
                        where child.Tag is GrapeCity.ActiveReports.PageReportModel.Body
                        select child).FirstOrDefault<ITreeViewItem>();
                    if (bodyNode == null)
                    {
                        children = ExplorerModelBase.NoItems;
                    }
                    else
                    {
                        ITreeViewItem fixedPageNode = (
                            from child in bodyNode.Children
                            where child.Tag is GrapeCity.ActiveReports.PageReportModel.FixedPage
                            select child).FirstOrDefault<ITreeViewItem>();
                        if (fixedPageNode == null)
                        {
                            children = ExplorerModelBase.NoItems;
                        }
                        else
                        {
                            children = fixedPageNode.Children;
                        }
                    }
                }
            }
            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner designer = ReportDesignHelpers.GetReportDefinitionDesigner(PageReport.Report);
            // Outside multi-section and dashboard modes, the first child tagged with a
            // ReportSection is replaced by that section's own children. This check runs for every
            // component wrapped, not only for the report.
            if (designer.Mode != DesignMode.MultiSection && designer.Mode != DesignMode.Dashboard)
            {
                ITreeViewItem sectionNode = (
                    from child in children
                    where child.Tag is GrapeCity.ActiveReports.PageReportModel.ReportSection
                    select child).FirstOrDefault<ITreeViewItem>();
                if (sectionNode != null)
                {
                    children = sectionNode.Children;
                }
            }
            if (component is GrapeCity.ActiveReports.PageReportModel.Body)
            {
                image = BodyNodeImage;
                label = "Body";
            }
            GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter headerFooter = component as GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter;
            if (headerFooter != null)
            {
                // A header or footer counts as the header only when it is the same object as its
                // parent page's PageHeader. Anything else is labelled as the footer.
                if (((headerFooter.Parent as GrapeCity.ActiveReports.PageReportModel.ReportSectionPage).PageHeader) == headerFooter)
                {
                    image = PageHeaderNodeImage;
                    label = GrapeCity.ActiveReports.Design.Resources.CommonResources.HeaderTitle;
                }
                else
                {
                    image = PageFooterNodeImage;
                    label = GrapeCity.ActiveReports.Design.Resources.CommonResources.FooterTitle;
                }
            }
            children = HideProtectedItems(children);
            // ToArray forces the lazy protected-item filter here, so the node's children are fixed
            // at creation.
            ExplorerNode node = CreateExplorerItem(label, children.ToArray<ITreeViewItem>(), component, false, image, true);
            node.AutoExpand = true;
            return node;
        }

        /// <summary>
        /// Returns a lazy enumerable. No filtering happens until it is enumerated, which
        /// WrapComponent does at once with ToArray.
        /// </summary>
        private IEnumerable<ITreeViewItem> HideProtectedItems(IEnumerable<ITreeViewItem> items)
        {
            ReportExplorerTree.HideProtectedItemsIterator iterator = new ReportExplorerTree.HideProtectedItemsIterator(-2);
            iterator.Owner = this;
            iterator.Items = items;
            return iterator;
        }

        /// <summary>
        /// Returns a lazy enumerable of the items under one container glyph. The SelectMany and
        /// ToList in the custom-item overload enumerate it.
        /// </summary>
        private IEnumerable<ITreeViewItem> ProcessGlyph(ContainerGlyph glyph)
        {
            ReportExplorerTree.ContainerItemsEnumerable iterator = new ReportExplorerTree.ContainerItemsEnumerable(-2);
            iterator.Owner = this;
            iterator.Glyph = glyph;
            return iterator;
        }

        /// <summary>
        /// Protection is judged through the MasterContentService.
        /// </summary>
        private bool IsComponentProtected(GrapeCity.ActiveReports.PageReportModel.IReportComponent component)
        {
            return ReportDesignHelpers.IsItemProtected(MasterContentService, component);
        }

        /// <summary>
        /// Returns null when there is no resolver or the resolver has no image. Otherwise it
        /// returns a copy with magenta made transparent. The method is virtual, so subclasses can
        /// supply other icons.
        /// </summary>
        protected virtual System.Drawing.Image GetTypeImage(GrapeCity.ActiveReports.PageReportModel.ReportItem item, ReportItemToolboxProvider2 resolver)
        {
            if (resolver == null)
            {
                return null;
            }
            System.Drawing.Image image = resolver.GetTypeImage(item);
            if (image != null)
            {
                image = ImageHelper2.MakeTransparentCopy(image, System.Drawing.Color.Magenta);
            }
            return image;
        }

        /// <summary>
        /// Replaces a missing icon with a transparent copy of the custom resource image. Because of
        /// this, every ReportItem node gets some image, while other components get one only through
        /// the page, body, header or footer cases.
        /// </summary>
        private static System.Drawing.Image EnsureImage(System.Drawing.Image image)
        {
            if (image != null)
            {
                return (image);
            }
            return ImageHelper2.MakeTransparentCopy(GrapeCity.ActiveReports.Design.Resources.CommonResources.custom);
        }

        private ITreeViewItem CreateDraggableTreeNode(object tag, string label, System.Drawing.Image image)
        {
            // Creates a leaf node. It passes true where WrapComponent passes false for the same
            // argument.
            ExplorerNode node = CreateExplorerItem(label, ExplorerModelBase.NoItems, tag, true, image, true);
            node.AutoExpand = true;
            return node;
        }

        private bool IsDataSourcesRootNodeSelected
        {
            get
            {
                // The cast to object makes this a reference-identity comparison with the root
                // node.
                return (object)SelectedItem == _dataSourcesRoot;
            }
        }

        private bool IsDataSourceNodeSelected
        {
            get
            {
                // The type test on the tag also matches any subclass of DataSource.
                return SelectedItem != null && SelectedItem.Tag is GrapeCity.ActiveReports.PageReportModel.DataSource;
            }
        }

        private bool IsValid
        {
            get
            {
                return SelectedItem != null && SelectedItem.Valid;
            }
        }

        private bool IsDataSetNodeSelected
        {
            get
            {
                return SelectedItem != null && SelectedItem.Tag is GrapeCity.ActiveReports.PageReportModel.DataSet;
            }
        }

        private bool IsEmbeddedImagesRootNodeSelected
        {
            get
            {
                return (object)SelectedItem == _imagesRoot;
            }
        }

        private bool IsEmbeddedImageNodeSelected
        {
            get
            {
                return SelectedItem != null && SelectedItem.Tag is GrapeCity.ActiveReports.PageReportModel.EmbeddedImage;
            }
        }

        private bool IsReportParametersRootNodeSelected
        {
            get
            {
                return (object)SelectedItem == _parametersRoot;
            }
        }

        private bool IsReportParameterNodeSelected
        {
            get
            {
                return SelectedItem != null && SelectedItem.Tag is GrapeCity.ActiveReports.PageReportModel.ReportParameter;
            }
        }

        private bool IsReportSlicersRootNodeSelected
        {
            get
            {
                return (object)SelectedItem == _slicersRoot;
            }
        }

        private bool IsReportSlicerNodeSelected
        {
            get
            {
                ITreeViewItem selected = SelectedItem;
                return selected != null && selected.Tag is GrapeCity.ActiveReports.PageReportModel.ReportSlicer;
            }
        }

        private bool IsEmbeddedStyleSheetsRootNodeSelected
        {
            get
            {
                return (object)SelectedItem == _styleSheetsRoot;
            }
        }

        private bool IsEmbeddedStyleSheetNodeSelected
        {
            get
            {
                return SelectedItem != null && SelectedItem.Tag is GrapeCity.ActiveReports.PageReportModel.EmbeddedStyleSheet;
            }
        }

        private static string GetUniqueKey(string first, string second)
        {
            // Joins two strings with "~" after escaping each one: "/" becomes "//", then "~"
            // becomes "/~". The "/" escape runs first so the slash added for "~" is not doubled
            // again. For example, ("a/b","c~d") gives "a//b~c/~d", and ("a~","b") gives "a/~~b",
            // which differs from ("a","~b") giving "a~/~b".
            return first.Replace("/", "//").Replace("~", "/~") + "~" + second.Replace("/", "//").Replace("~", "/~");
        }

        private void OpenSmartPanel()
        {
            // Shows the designer action UI with a wizard provider built on this tree.
            // AddDataSource calls this between disabling and re-enabling data updates.
            this.GetService<GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService>("Unable to retrieve DesignerActionUIService").ShowUI(new ReportExplorerTree.ExplorerWizardProvider(this));
        }

        protected override void OnContentsVisibilityChanged()
        {
            // The event is raised first, then the whole tree is rebuilt from scratch and redrawn.
            RaiseContentsVisibleChangedEvent();
            Roots = CreateTree();
            Refresh();
        }

        protected override void OnNodesVisibilityChanged()
        {
            // While contents are hidden the structure root is left alone;
            // OnContentsVisibilityChanged rebuilds it when they return.
            if (!ContentsVisible)
            {
                return;
            }
            // The three optional roots are removed first, so showing the same root again never
            // duplicates it.
            _structureRoot.Children = _structureRoot.Children.Where((ITreeViewItem item) => !ReportExplorerTree.RootTag.Parameters.Equals(item.Tag)).ToArray<ITreeViewItem>();
            _structureRoot.Children = _structureRoot.Children.Where((ITreeViewItem item) => !ReportExplorerTree.RootTag.DataSources.Equals(item.Tag)).ToArray<ITreeViewItem>();
            _structureRoot.Children = _structureRoot.Children.Where((ITreeViewItem item) => !ReportExplorerTree.RootTag.CommonValues.Equals(item.Tag)).ToArray<ITreeViewItem>();
            // Every insertion targets index 2, so a later insertion lands ahead of an earlier one.
            // With all three visible, the order from index 2 is CommonValues, DataSources,
            // Parameters.
            if (VisibleNodes.HasFlag(ReportExplorerNodes.Parameters))
            {
                _structureRoot.Children = EnumerableExtensions2.InsertOrAppend<ITreeViewItem>(_structureRoot.Children, _parametersRoot, 2).ToArray<ITreeViewItem>();
            }
            if (VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields))
            {
                _structureRoot.Children = EnumerableExtensions2.InsertOrAppend<ITreeViewItem>(_structureRoot.Children, _dataSourcesRoot, 2).ToArray<ITreeViewItem>();
            }
            if (VisibleNodes.HasFlag(ReportExplorerNodes.CommonValues))
            {
                _structureRoot.Children = EnumerableExtensions2.InsertOrAppend<ITreeViewItem>(_structureRoot.Children, _commonValuesRoot, 2).ToArray<ITreeViewItem>();
            }
            Refresh();
        }

        public override void Dispose()
        {
            // The flag is set before teardown, so a repeated or reentrant Dispose call returns at
            // once.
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

        private CredentialsCacheService CredentialsCacheService
        {
            get
            {
                // Each access looks the service up again; nothing is cached in this class.
                return this.GetService<CredentialsCacheService>("Unable to retrieve cache credentials service");
            }
        }

        private DataSourceSchemaCache SchemaCacheService
        {
            get
            {
                return this.GetService<DataSourceSchemaCache>("Unable to retrieve schema cache service");
            }
        }

        private SchemaProvider SchemaProvider
        {
            get
            {
                return this.GetService<SchemaProvider>("Failed to obtain IDataSourceSchemaProvider");
            }
        }

        internal static PropertyDescriptor DataSetsDescriptor
        {
            get
            {
                // The descriptor is looked up by property name on each access. It scopes a
                // ComponentUpdate to the report's DataSets property.
                return TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.PageReportModel.Report))["DataSets"];
            }
        }

        internal static PropertyDescriptor DataSourcesDescriptor
        {
            get
            {
                return TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.PageReportModel.Report))["DataSources"];
            }
        }

        /// <summary>
        /// Finds the data source behind the selection by walking up the tree. A DataSource node is
        /// used directly, a DataSet node uses its parent, and a data field node uses its
        /// grandparent. Any other tag, or no selection, gives null. The casts assume those parent
        /// nodes are tagged with the data source.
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
            if (_selectedItem.Tag is ReportExplorerTree.DataFieldTag)
            {
                return (DataSource)_selectedItem.Parent.Parent.Tag;
            }
            return null;
        }

        private bool IsServerDataSource(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
        {
            if (dataSource != null)
            {
                if (!string.IsNullOrEmpty(dataSource.DataSourceReference))
                {
                    return dataSource.DataSourceReference.StartsWith("server://");
                }
            }
            return false;
        }

        internal void RemoveDataSource()
        {
            // Does nothing unless data source editing is enabled in EnabledNodes, or when the
            // selection does not resolve to a data source.
            if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
            {
                return;
            }
            DataSource dataSource = GetSelectedDataSource();
            if (dataSource == null)
            {
                return;
            }
            using (new ComponentUpdate(Report))
            {
                using (ComponentUpdate dataSetsUpdate = new ComponentUpdate(Report, DataSetsDescriptor))
                {
                    // Data sets that refer to the source by name are removed before the source
                    // itself, all inside the outer report update. ToList takes a snapshot first,
                    // because RemoveDataSet changes the collection while it is being walked.
                    foreach (IDataSet dataSet in (
                        from candidate in Report.DataSets
                        where candidate.DataSourceName == dataSource.Name
                        select candidate).ToList<IDataSet>())
                    {
                        RemoveDataSet(dataSet, dataSetsUpdate);
                    }
                }
                using (new ComponentUpdate(Report, DataSourcesDescriptor))
                {
                    // Only the first data source with a matching name is removed, because of the
                    // break.
                    for (int index = 0; index < Report.DataSources.Count; index++)
                    {
                        if (Report.DataSources[index].Name == dataSource.Name)
                        {
                            Report.DataSources.RemoveAt(index);
                            break;
                        }
                    }
                }
            }
            // Cached credentials are cleared only after every update scope has been disposed.
            CredentialsCacheService.ClearCredentials(dataSource);
        }

        /// <summary>
        /// Sets the reference on the first data source whose name matches the selected one. The
        /// returns inside the using blocks still dispose both update scopes.
        /// </summary>
        internal void UpdateDataSourceReference(string reference)
        {
            if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
            {
                return;
            }
            GrapeCity.ActiveReports.PageReportModel.DataSource dataSource = GetSelectedDataSource();
            if (dataSource == null)
            {
                return;
            }
            using (new ComponentUpdate(Report))
            {
                using (new ComponentUpdate(Report, DataSourcesDescriptor))
                {
                    for (int index = 0; index < Report.DataSources.Count; index++)
                    {
                        if (Report.DataSources[index].Name == dataSource.Name)
                        {
                            Report.DataSources[index].DataSourceReference = reference;
                            return;
                        }
                    }
                    return;
                }
            }
        }

        internal void RunDataWizard()
        {
            // The data set count is recorded first, so the method can tell whether adding the
            // source already created a data set. For example, if there are 2 before and still 2
            // after, AddDataSet runs for the new source.
            int dataSetCount = Report.DataSets.Count;
            GrapeCity.ActiveReports.PageReportModel.DataSource dataSource = AddDataSource();
            if (dataSource != null && dataSetCount == Report.DataSets.Count)
            {
                AddDataSet(dataSource);
            }
        }

        /// <summary>
        /// Adds a source with a default name and the default provider, selects its node, and opens
        /// the smart panel while data updates are disabled. The two outer update scopes stay open
        /// across the panel and are committed or rolled back in the finally block. On rollback, it
        /// returns null.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.DataSource AddDataSource()
        {
            if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
            {
                return null;
            }
            GrapeCity.ActiveReports.PageReportModel.DataSource dataSource = new GrapeCity.ActiveReports.PageReportModel.DataSource
            {
                Name = GetDefaultDataSourceName(Report)
            };
            dataSource.ConnectionProperties.DataProvider = DataSourceService.GetDefaultDataProvider(ServiceProvider);
            // These updates are not in using blocks, so the finally block must end each of them
            // with Commit or Rollback.
            ComponentUpdate reportUpdate = new ComponentUpdate(Report);
            ComponentUpdate dataSourcesUpdate = new ComponentUpdate(Report, DataSourcesDescriptor);
            // The previous selection's tag is captured before the selection moves to the new node,
            // so it can be restored on rollback.
            object previousTag = (SelectedItem == null) ? null : SelectedItem.Tag;
            try
            {
                using (new ComponentUpdate(Report, DataSourcesDescriptor))
                {
                    Report.DataSources.Add(dataSource);
                }
                // The subtree is rebuilt so the new source has a node that can be found and
                // selected before the panel opens.
                _dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
                ExplorerNode node = BreadthFirstFind(_dataSourcesRoot.Children, dataSource);
                SelectedItem = node;
                DisableDataUpdates();
                OpenSmartPanel();
            }
            finally
            {
                EnableDataUpdates();
                if (LastTransactionCommitted)
                {
                    dataSourcesUpdate.Commit();
                    reportUpdate.Commit();
                    // After commit, the node is found again by tag, because the subtree may have
                    // been rebuilt while the panel was open.
                    SelectedItem = BreadthFirstFind(_dataSourcesRoot.Children, dataSource);
                }
                else
                {
                    dataSourcesUpdate.Rollback();
                    reportUpdate.Rollback();
                    // After rollback, the subtree is rebuilt without the source. The selection
                    // goes back to the node tagged with the previous tag, or to the data sources
                    // root if that node no longer exists.
                    _dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
                    ExplorerNode previousNode = BreadthFirstFind(Roots, previousTag);
                    if (previousNode == null)
                    {
                        previousNode = _dataSourcesRoot;
                    }
                    SelectedItem = previousNode;
                    dataSource = null;
                }
            }
            return dataSource;
        }
    }
}
