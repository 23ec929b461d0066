/*
 * Keeps a tree of report parts for page and RDL reports: the structure and document outline, data
 * sources, parameters, slicers, embedded images, style sheets and common values, each under its
 * own root node made in the constructor. It keeps tree selection and designer selection in step
 * through the designer host's ISelectionService, and switches designer tabs through
 * ITabPagesService. When a designer is attached, or a report is loaded or cleared, Rebuild does
 * its steps in order: it takes services from the host container, subscribes to their events,
 * rebuilds the tree and command dispatch, turns data updates on and restores the selected node.
 * Context menus, the Delete key, editing, removal and drag-and-drop data objects all work on the
 * selected node's Tag.
 */
using DvChartResources = GrapeCity.ActiveReports.Advanced.Win.Resources.DvChartResources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportSections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using ComponentCommand = GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommands;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ReportExplorer2 : ReportExplorerBase
    {
        /// <summary>
        /// Root of the report structure; the Report property reads this node's Tag, so Report is
        /// null until that Tag holds a Report.
        /// </summary>
        private readonly ExplorerNode _structureRoot;
        private readonly ExplorerNode _outlineRoot;
        private readonly ExplorerNode _dataSourcesRoot;
        private readonly ExplorerNode _parametersRoot;
        private readonly ExplorerNode _slicersRoot;
        private readonly ExplorerNode _imagesRoot;
        private readonly ExplorerNode _styleSheetsRoot;
        private readonly ExplorerNode _commonValuesRoot;
        private string _reportName;
        private Designer _reportDesigner;
        private bool _isDisposed;
        /// <summary>
        /// Set by UpdateReportDefinitionProperty on each Rebuild. While true, SelectTab only
        /// switches tabs for pages and ignores other components.
        /// </summary>
        private bool _isFplReport;
        private FixedPage _fixedPageToUpdate;
        /// <summary>
        /// Created lazily by the CommandProcessor property; RebuildCommandDispatch sets it back to
        /// null so the next use builds a fresh processor.
        /// </summary>
        private ReportCommandProcessor _commandProcessor;
        internal CredentialsCache2 _credentialsCacheService;
        internal int FOR_TESTS_ONLY_DataSetWrappingCount;

        /// <summary>
        /// When true, a selection change also switches the designer tab. When false, the setter
        /// skips that one switch and sets the flag back to true, so the suppression lasts for a
        /// single selection.
        /// </summary>
        private bool _needSelectTab = true;
        private readonly Dictionary<string, bool> _isSharedDataSetAccessible = new Dictionary<string, bool>();

        /// <summary>
        /// Builds every root with no children (NoItems) and AutoExpand on, then lets CreateTree put
        /// them together as Roots. Children are filled in later, once a designer is attached and
        /// Rebuild runs.
        /// </summary>
        public ReportExplorer2(CredentialsCache2 credentialsCache)
        {
            _credentialsCacheService = credentialsCache;
            _structureRoot = CreateExplorerItem(CommonResources.DdrReportExplorerReportNode, NoItems, RootTag.Structure, false, ReportNodeImage, true);
            _structureRoot.AutoExpand = true;
            _outlineRoot = CreateExplorerItem(CommonResources.DdrReportExplorerDocumentOutlineNode, NoItems, RootTag.Outline, false, DocumentOutlineNodeImage, true);
            _outlineRoot.AutoExpand = true;
            _dataSourcesRoot = CreateExplorerItem(CommonResources.DdrReportExplorerDataSourcesNode, NoItems, RootTag.DataSources, false, DataSourcesNodeImage, true);
            _dataSourcesRoot.AutoExpand = true;
            _parametersRoot = CreateExplorerItem(CommonResources.Parameters, NoItems, RootTag.Parameters, false, ParametersNodeImage, true);
            _parametersRoot.AutoExpand = true;
            _slicersRoot = CreateExplorerItem(CommonResources.Slicers, NoItems, RootTag.Slicers, false, SlicersNodeImage, true);
            _slicersRoot.AutoExpand = true;
            _imagesRoot = CreateExplorerItem(CommonResources.DdrReportExplorerEmbeddedImagesNode, NoItems, RootTag.Images, false, EmbededImagesNodeImage, true);
            _imagesRoot.AutoExpand = true;
            _styleSheetsRoot = CreateExplorerItem(CommonResources.DdrReportExplorerEmbeddedStyleSheetsNode, NoItems, RootTag.StyleSheets, false, EmbeddedStyleSheetsNodeImage, true);
            _styleSheetsRoot.AutoExpand = true;
            _commonValuesRoot = CreateExplorerItem(CommonResources.DdrReportExplorerCommonValuesNode, NoItems, RootTag.CommonValues, false, CommonValuesNodeImage, true);
            _commonValuesRoot.AutoExpand = true;
            Roots = CreateTree();
        }

        /// <summary>
        /// Needs a non-null SelectedItem, because its Label is read for the confirmation prompt. If
        /// the user cancels, nothing is removed. Each kind check is a separate if rather than an
        /// else-if, so every matching remover runs for the selected node.
        /// </summary>
        private void RemoveExplorerItem()
        {
            if (DeletePrompt.CheckIfUserCancelledDeletion(new[] { SelectedItem.Label }))
                return;

            if (IsEmbeddedImageNodeSelected)
                RemoveEmbeddedImage();
            if (IsReportParameterNodeSelected)
                RemoveReportParameter();
            if (IsDataSourceNodeSelected)
                RemoveDataSource();
            if (IsDataSetNodeSelected)
                RemoveDataSet(SelectedItem.Tag as IDataSet, null);
            if (IsEmbeddedStyleSheetNodeSelected)
                RemoveEmbeddedStyleSheet();
            if (IsReportSlicerNodeSelected)
                RemoveSlicer();
        }

        /// <summary>
        /// For data sources, data sets and embedded style sheets, data updates are turned off while
        /// the editor is open. Afterwards the data sources subtree is rebuilt and the selection is
        /// restored by label.
        /// </summary>
        public void EditExplorerItem()
        {
            // The label is captured before editing so the node can be found again after its
            // subtree has been replaced.
            bool isDataItem = SelectedItem != null
                && (SelectedItem.Tag is DataSource
                    || SelectedItem.Tag is DataSet
                    || SelectedItem.Tag is EmbeddedStyleSheet);

            string dataItemLabel = string.Empty;
            if (isDataItem)
            {
                dataItemLabel = SelectedItem.Label;
                DisableDataUpdates();
            }

            if (IsEmbeddedStyleSheetNodeSelected)
            {
                EditEmbeddedStyleSheet();
            }
            else if (SelectedItem != null && SelectedItem.Tag is DataSource)
            {
                // The ComponentUpdate is finished in finally, so it is committed or rolled back
                // even if the smart panel throws. Which one happens depends on whether the last
                // designer transaction was committed.
                var update = new ComponentUpdate(Report);
                try
                {
                    OpenSmartPanel();
                }
                finally
                {
                    if (LastTransactionCommitted)
                        update.Commit();
                    else
                        update.Rollback();
                }
            }
            else
            {
                OpenSmartPanel();
            }

            // Non-data items need no data refresh and skip re-enabling updates, since updates were
            // never disabled for them.
            if (!isDataItem)
                return;

            EnableDataUpdates();
            // The old data source nodes may no longer match the edited model, so the whole subtree
            // is replaced.
            _dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
            if (SelectedItem == null)
                SelectedItem = BreadthFirstFind(Roots, new Predicate<ITreeNode>(node => node.Label == dataItemLabel));
        }

        /// <summary>
        /// Always true here.
        /// </summary>
        internal bool CanUseLocalDataSources
        {
            get { return true; }
        }

        /// <summary>
        /// The node image properties are virtual so a derived explorer can use different icons.
        /// Each returns a shared resource bitmap.
        /// </summary>
        protected virtual Bitmap ReportNodeImage
        {
            get { return Images.CmdReport; }
        }

        protected virtual Bitmap PageNodeImage
        {
            get { return Images.NodeReportPage; }
        }

        protected virtual Bitmap DocumentOutlineNodeImage
        {
            get { return Images.NodeDocumentOutline; }
        }

        protected virtual Bitmap DataSourcesNodeImage
        {
            get { return Images.NodeDataSource; }
        }

        protected virtual Bitmap ParametersNodeImage
        {
            get { return global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.ReportSmartPanelParametersIconSmall; }
        }

        protected virtual Bitmap SlicersNodeImage
        {
            get { return global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.ReportSmartPanelSlicersIconSmall; }
        }

        protected virtual Bitmap EmbededImagesNodeImage
        {
            get { return Images.CmdEmbededImages; }
        }

        protected virtual Bitmap EmbededImageNodeImage
        {
            get { return FlatExplorerImages.NodeEmbededImage; }
        }

        protected virtual Bitmap EmbeddedStyleSheetsNodeImage
        {
            get { return FlatExplorerImages.NodeEmbeddedStyleSheets; }
        }

        protected virtual Bitmap EmbeddedStyleSheetNodeImage
        {
            get { return FlatExplorerImages.NodeEmbeddedStyleSheet; }
        }

        protected virtual Bitmap CommonValuesNodeImage
        {
            get { return global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.ReportSmartPanelGeneralIconSmall; }
        }

        protected virtual Bitmap DataSetNodeImage
        {
            get { return FlatExplorerImages.NodeDataSet; }
        }

        protected virtual Bitmap DataSourceNodeImage
        {
            get { return FlatExplorerImages.NodeDataSource; }
        }

        protected virtual Bitmap FieldNodeImage
        {
            get { return FlatExplorerImages.NodeField; }
        }

        /// <summary>
        /// Body, page header and page footer nodes get no image (null) unless a derived class
        /// overrides these.
        /// </summary>
        protected virtual Bitmap BodyNodeImage
        {
            get { return null; }
        }

        protected virtual Bitmap PageHeaderNodeImage
        {
            get { return null; }
        }

        protected virtual Bitmap PageFooterNodeImage
        {
            get { return null; }
        }

        protected virtual Bitmap SharedDataSourceNodeImage
        {
            get { return FlatExplorerImages.NodeSharedDataSource; }
        }

        protected virtual Bitmap SharedDataSourceInvalidNodeImage
        {
            get { return FlatExplorerImages.NodeSharedDataSourceInvalid; }
        }

        protected virtual Bitmap DvChartAxisNodeImage
        {
            get { return DvChartResources.DVChartAxisIcon; }
        }

        protected virtual Bitmap DvChartFooterNodeImage
        {
            get { return DvChartResources.DVChartFooterIcon; }
        }

        protected virtual Bitmap DvChartHeaderNodeImage
        {
            get { return DvChartResources.DVChartHeaderIcon; }
        }

        protected virtual Bitmap DvChartPlotNodeImage
        {
            get { return DvChartResources.DVChartPlotIcon; }
        }

        protected virtual Bitmap DvChartLegendNodeImage
        {
            get { return DvChartResources.DVChartLegendIcon; }
        }

        protected virtual Bitmap DvChartPlotAreaNodeImage
        {
            get { return DvChartResources.DVChartPlotAreaIcon; }
        }

        /// <summary>
        /// Set by Rebuild to the designer host's service container and cleared by Demolish. While
        /// it is null, the one-argument GetService returns null for every request.
        /// </summary>
        public override IServiceProvider ServiceProvider { get; protected set; }

        /// <summary>
        /// Null whenever the structure root's Tag is not a Report.
        /// </summary>
        internal Report Report
        {
            get { return _structureRoot.Tag as Report; }
        }

        internal IEnumerable<ITreeNode> OutlineChildren
        {
            get { return _outlineRoot.Children; }
        }

        /// <summary>
        /// Null until RebuildCommandDispatch runs; UpdateCommandsState does nothing while it is
        /// null.
        /// </summary>
        private CommandDispatcher2 CommandDispatcher { get; set; }

        private ICommandProcessor CommandProcessor
        {
            get { return _commandProcessor ?? (_commandProcessor = new ReportCommandProcessor(this)); }
        }

        /// <summary>
        /// The setter stores the node first. It pushes the selection to the designer only when a
        /// selection service exists, no designer-driven change is in progress, and the designer
        /// reports the item as visible. Otherwise the node is only stored and no tab switch,
        /// outline refresh or event follows.
        /// </summary>
        public override ITreeNode SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem == value)
                    return;

                _selectedItem = value;
                object selectionValue = GetValueForSelectionService(_selectedItem);
                if (SelectionService == null || _ignoreDesignerSelectionChange || !DesignerUtilities.GetDesignerVisible(selectionValue as ReportItem))
                    return;

                // The flag is raised around SetSelectedComponents so that selection notifications
                // caused by this call can tell the change came from the explorer. The check above
                // also uses it to avoid pushing back while the designer itself is driving
                // selection.
                _ignoreDesignerSelectionChange = true;
                // Nodes whose tag maps to no selectable value (for example root nodes) pass null
                // instead of a one-element array.
                object[] selection = selectionValue != null ? new[] { selectionValue } : null;
                SelectionService.SetSelectedComponents(selection);
                _ignoreDesignerSelectionChange = false;

                if (_selectedItem != null)
                {
                    // Tab switching runs before command state is updated, so command states are
                    // computed after the designer view has moved.
                    if (_needSelectTab)
                        SelectTab(_selectedItem.Tag);
                    else
                        _needSelectTab = true;
                    UpdateCommandsState();
                }

                // The outline refresh runs even when the node is null; each helper returns early
                // when its value does not fit.
                UpdatePageSelection(selectionValue);
                UpdateReportSectionSelection(selectionValue as ReportSection);
                // Listeners hear about the change only when a node is actually selected.
                if (_selectedItem != null)
                    RaiseSelectionChangedEvent();
            }
        }

        /// <summary>
        /// Only acts when the selected value is a page descriptor. Every other outline child is
        /// emptied, so only the selected page shows its components, and the selected node is filled
        /// with wrappers for that page's report components. The selected node must be an
        /// ExplorerNode because of the cast.
        /// </summary>
        private void UpdatePageSelection(object selectionValue)
        {
            if (selectionValue == null)
                return;

            var descriptor = selectionValue as PageDescriptor;
            if (descriptor == null)
                return;

            ITreeNode selected = _selectedItem;
            // Emptying the other pages first keeps one expanded page in the outline at a time.
            EnumerableExtensions2.ForEach(
                _outlineRoot.Children.Where(node => node != _selectedItem),
                node => ((ExplorerNode)node).Children = NoItems);

            if (selected != null)
            {
                UpdateDescendants((ExplorerNode)selected,
                    descriptor.Page.Components.OfType<IReportComponent>()
                        .Select(component => WrapComponent(component))
                        .ToArray());
            }
        }

        /// <summary>
        /// Same pattern as UpdatePageSelection, but for a report section: the children come from a
        /// fresh wrapper of the section rather than from page components.
        /// </summary>
        private void UpdateReportSectionSelection(ReportSection section)
        {
            if (section == null)
                return;

            ITreeNode selected = _selectedItem;
            EnumerableExtensions2.ForEach(
                _outlineRoot.Children.Where(node => node != _selectedItem),
                node => ((ExplorerNode)node).Children = NoItems);

            if (selected != null)
                UpdateDescendants((ExplorerNode)selected, WrapComponent(section).Children.Cast<ExplorerNode>());
        }

        /// <summary>
        /// Turns a tree node into what the designer's selection service should hold. A null node, a
        /// null tag or an unselectable type gives null. A Page gives its PageDescriptor from the
        /// fixed-page designer when one can be found. Any other tag is returned as is.
        /// </summary>
        private object GetValueForSelectionService(ITreeNode node)
        {
            if (node == null)
                return null;

            object tag = node.Tag;
            if (tag == null)
                return null;

            if (UnselectableTypes.Any(type => type.IsInstanceOfType(tag)))
                return null;

            if (tag is Page && TabPagesService != null)
            {
                FixedPageDesigner designer = DesignerUtilities.GetFplDesigner(Report, DesignerHost);
                if (designer != null)
                {
                    // The descriptor is matched against the current selection's tag; every caller
                    // in this class passes _selectedItem, so the two agree.
                    PageDescriptor descriptor = designer.PageDescriptors.FirstOrDefault(d => d.Page.Equals(_selectedItem.Tag));
                    if (descriptor != null)
                        return descriptor;
                }
            }
            return tag;
        }

        /// <summary>
        /// The reverse of GetValueForSelectionService: a PageDescriptor coming from the designer is
        /// turned back into its Page, so the page's tree node can be found.
        /// </summary>
        protected internal override ExplorerNode FindElementByTag(object tag)
        {
            var descriptor = tag as PageDescriptor;
            return base.FindElementByTag(descriptor != null ? descriptor.Page : tag);
        }

        /// <summary>
        /// Does the same outline and command refresh as the SelectedItem setter, but does not push
        /// anything back to the selection service.
        /// </summary>
        protected override void OnSelectedItemChanged()
        {
            object selectionValue = GetValueForSelectionService(_selectedItem);
            UpdatePageSelection(selectionValue);
            UpdateReportSectionSelection(selectionValue as ReportSection);
            UpdateCommandsState();
            base.OnSelectedItemChanged();
        }

        /// <summary>
        /// Finds the page's position among the fixed-page designer's descriptors by reference
        /// identity, not Equals. For example, a page held by the third descriptor gives 2. It
        /// returns -1 when there is no fixed-page designer or no descriptor holds that page.
        /// </summary>
        private int GetPageIndex(Page page)
        {
            FixedPageDesigner designer = DesignerUtilities.GetFplDesigner(Report, DesignerHost);
            if (designer == null)
                return -1;

            for (int i = 0; i < designer.PageDescriptors.Count; i++)
            {
                if (ReferenceEquals(designer.PageDescriptors[i].Page, page))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Double-clicking a node does nothing in this explorer.
        /// </summary>
        public override void ProcessDoubleClick(ITreeNode node)
        {
        }

        public override void ProcessMouseClick(ITreeNode node)
        {
            if (node == null)
                return;
            // A click switches the designer tab to the node's page or section even when the
            // selection does not change.
            SelectTab(node.Tag);
        }

        /// <summary>
        /// A page selects its own tab. In a report that is not fixed-page, any other component
        /// selects the tab of the report section that contains it; IndexOf gives -1 when that
        /// section is not in the report's list.
        /// </summary>
        private void SelectTab(object tag)
        {
            if (tag == null || TabPagesService == null)
                return;

            var page = tag as Page;
            if (page != null)
            {
                TabPagesService.SelectTab(GetPageIndex(page));
                return;
            }

            var component = tag as IComponent;
            if (component == null)
                return;

            if (!_isFplReport)
            {
                ReportSection section = DesignerUtilities.GetReportSection(component);
                int sectionIndex = Report.ReportSections.IndexOf(section);
                TabPagesService.SelectTab(sectionIndex);
            }
        }

        /// <summary>
        /// A component menu is tried first for every tag except data sets, so data sets always fall
        /// through to the data explorer menu. If a component menu was shown, the method returns
        /// before _needSelectTab is reset.
        /// </summary>
        public override void ProcessContextMenu(ITreeNode node, System.Drawing.Point location)
        {
            if (!(node.Tag is IDataSet) && TryShowComponentMenu(node.Tag as IComponent, location))
                return;

            // The data explorer menu is only for the data-related roots themselves or for nodes
            // whose tag can be found under one of them by breadth-first search.
            if (node == _imagesRoot || node == _dataSourcesRoot || node == _parametersRoot || node == _styleSheetsRoot || node == _slicersRoot
                || BreadthFirstFind(_imagesRoot.Children, node.Tag) != null
                || BreadthFirstFind(_parametersRoot.Children, node.Tag) != null
                || BreadthFirstFind(_slicersRoot.Children, node.Tag) != null
                || BreadthFirstFind(_dataSourcesRoot.Children, node.Tag) != null
                || BreadthFirstFind(_styleSheetsRoot.Children, node.Tag) != null)
            {
                // Command states are refreshed before the menu opens so its items reflect the node
                // that was right-clicked.
                UpdateCommandsState();
                IMenuCommandService menuService = GetService<IMenuCommandService>("No MenuCommandService!");
                if (menuService != null)
                    menuService.ShowContextMenu(ComponentCommand.DataExplorerMenuCommand, location.X, location.Y);
            }
            _needSelectTab = true;
        }

        /// <summary>
        /// Asks the command processor for the state of each command the dispatcher knows about; the
        /// processor is created on first use.
        /// </summary>
        private void UpdateCommandsState()
        {
            CommandDispatcher2 dispatcher = CommandDispatcher;
            if (dispatcher == null)
                return;

            dispatcher.UpdateCommandState(new Converter<CommandID, CommandState>(id => CommandProcessor.GetCommandState(id)));
        }

        /// <summary>
        /// True only inside a content report (a master-content service exists and the report is not
        /// the master) when the selected data set, data source, embedded image, parameter or style
        /// sheet is owned by the master. The as-casts give null for tags of any other type.
        /// </summary>
        internal bool IsSelectedItemFromMasterReport
        {
            get
            {
                if (_selectedItem == null)
                    return false;

                IMasterContentService masterService = GetService<IMasterContentService>("Unable to retrieve IMasterContentService");
                if (masterService == null || masterService.IsMaster)
                    return false;

                return masterService.GetOwner((IDataSet)(SelectedItem.Tag as DataSet)) == ItemOwners.Master
                    || masterService.GetOwner(SelectedItem.Tag as DataSource) == ItemOwners.Master
                    || masterService.GetOwner(SelectedItem.Tag as EmbeddedImage) == ItemOwners.Master
                    || masterService.GetOwner(SelectedItem.Tag as ReportParameter) == ItemOwners.Master
                    || masterService.GetOwner(SelectedItem.Tag as EmbeddedStyleSheet) == ItemOwners.Master;
            }
        }

        /// <summary>
        /// A Page is swapped for its Parent before the UI context is worked out, so pages get their
        /// parent's menu. The context comes from the component itself when it provides one;
        /// otherwise it follows the designer type, falling back to the glyph's context for
        /// component designers and to the default context.
        /// </summary>
        private bool TryShowComponentMenu(IComponent component, System.Drawing.Point location)
        {
            if (component == null || ServiceProvider == null)
                return false;

            IDesignerHost host = GetService<IDesignerHost>("Unable to retrieve IDesignerHost");
            if (host == null)
                return false;

            CoreUIService uiService = GetService<CoreUIService>("Failed to get CoreUIService");
            if (component is Page)
                component = ((Page)component).Parent;

            Guid uiContext;
            var contextProvider = component as IUiContextProvider;
            if (contextProvider != null)
            {
                uiContext = contextProvider.UiContextGuid;
            }
            else
            {
                IDesigner designer = host.GetDesigner(component);
                if (designer is DdrDesigner.Designers.ReportDesigner)
                {
                    uiContext = UIContexts.ReportUIContext;
                }
                else if (designer is ReportSectionDesigner)
                {
                    uiContext = UIContexts.ReportSectionUIContext;
                }
                else
                {
                    var componentDesigner = designer as DdrDesigner.Designers.ReportComponentDesigner;
                    uiContext = componentDesigner == null ? UIContexts.DefaultUIContext : componentDesigner.ControlGlyph.UIContext;
                }
            }

            // Reports success only when the core UI service exists and was asked to show the menu;
            // the caller then skips the data explorer menu.
            if (uiService != null)
            {
                uiService.ShowContextMenu(component, uiContext, location);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delete is passed on to the owning report definition designer only for report items and
        /// page headers or footers. Data nodes are removed through RemoveExplorerItem instead.
        /// </summary>
        public override void ProcessKeyDown(System.Windows.Forms.Keys key)
        {
            if (key == System.Windows.Forms.Keys.Delete && _selectedItem != null)
            {
                if (_selectedItem.Tag is ReportItem || _selectedItem.Tag is PageHeaderFooter)
                    DesignerUtilities.GetReportDefinitionDesigner(_selectedItem.Tag as IComponent).CommandProcessor.ProcessCmdKey(key);
            }
        }

        /// <summary>
        /// The navigator's parent category follows the tag type: the parameter collection for
        /// parameters, the embedded image collection for images, the wrapped DataSet for a
        /// DataSetWrapper, the DataSet itself for a DataSet, and the Report for anything else. The
        /// dragged node is added as a child navigator, and the pair is wrapped in a WinForms
        /// DataObject.
        /// </summary>
        public override object GetItemDragnDropValue(ITreeNode node)
        {
            IDataObjectNavigatorFactory factory = GetService<IDataObjectNavigatorFactory>("Unable to retrieve IDataObjectService");
            object parent = Report;
            if (node.Tag is ReportParameter)
                parent = Report.ReportParameters;
            else if (node.Tag is EmbeddedImage || node.Tag is GrapeCity.ActiveReports.Rdl.Themes.Image)
                parent = Report.EmbeddedImages;
            else if (node.Tag is DataSetWrapper)
                parent = ((DataSetWrapper)node.Tag).DataSet;
            else if (node.Tag is DataSet)
                parent = node.Tag;

            DataObjectNavigator navigator = factory.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData, parent);
            navigator.Nodes.Add(factory.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData, node.Tag));
            return new System.Windows.Forms.DataObject(navigator);
        }

        /// <summary>
        /// Handlers come off the old designer before the field changes, so the old designer stops
        /// calling this explorer. Queued update actions are cleared because they belong to the old
        /// report. Setting null skips Rebuild, but command states are still refreshed.
        /// </summary>
        public override Designer ReportDesigner
        {
            get { return _reportDesigner; }
            set
            {
                if (_reportDesigner == value)
                    return;

                UnsubscribeDesignerEvents();
                ClearUpdateActionsQueue();
                _reportDesigner = value;
                SubsrcibeDesignerEvents();
                if (_reportDesigner != null)
                    Rebuild();
                UpdateCommandsState();
            }
        }

        private void SubsrcibeDesignerEvents()
        {
            if (_reportDesigner == null)
                return;

            _reportDesigner.LayoutChanged += ReportDesignerLayoutChanged;
            _reportDesigner.DesignerHostUnload += DesignerHostUnloadHandler;
        }

        private void UnsubscribeDesignerEvents()
        {
            if (_reportDesigner == null)
                return;

            _reportDesigner.LayoutChanged -= ReportDesignerLayoutChanged;
            _reportDesigner.DesignerHostUnload -= DesignerHostUnloadHandler;
        }

        /// <summary>
        /// Runs when the designer's host unloads.
        /// </summary>
        private void DesignerHostUnloadHandler(object sender, EventArgs e)
        {
            Demolish();
        }

        /// <summary>
        /// UnsubscribeEvents runs before the service references are cleared, so it can still reach
        /// the services whose events were attached.
        /// </summary>
        private void Demolish()
        {
            UnsubscribeEvents();
            ServiceProvider = null;
            NotificationService = null;
            MasterContentService = null;
            SelectionService = null;
            TypeResolver = null;
            PageReport = null;
        }

        /// <summary>
        /// Only clearing or loading a report rebuilds the tree; every other layout change is
        /// ignored here.
        /// </summary>
        private void ReportDesignerLayoutChanged(object sender, LayoutChangedArgs e)
        {
            if (e.Type != LayoutChangeType.ReportClear && e.Type != LayoutChangeType.ReportLoad)
                return;
            Rebuild();
        }

        /// <summary>
        /// Does nothing unless the host's root component is a PageReport.
        /// </summary>
        private void Rebuild()
        {
            IDesignerHost host = _reportDesigner.DesignerHost;
            if (host == null)
                return;

            if (!(host.RootComponent is PageReport))
                return;

            IServiceContainer container = GetService<IServiceContainer>(host, "Unable to retrieve IServiceProvider");
            // An existing ITreeView registration is removed first, so this explorer replaces it
            // instead of clashing with it.
            if (container.GetService(typeof(ITreeView)) != null)
            {
                container.RemoveService(typeof(ITreeView));
                container.AddService(typeof(ITreeView), this);
            }
            else
            {
                container.AddService(typeof(ITreeView), this);
            }

            ServiceProvider = container;
            NotificationService = GetService<CoreNotificationService>("Unable to retrieve CoreNotificationService");
            MasterContentService = GetService<IMasterContentService>("Unable to retrieve IMasterContentService");
            SelectionService = GetService<ISelectionService>("Unable to retrieve ICoreSelectionTrackService");
            // Read straight from the provider; it may be null, and every user of TabPagesService
            // checks for that.
            TabPagesService = ServiceProvider.GetService(typeof(ITabPagesService)) as ITabPagesService;
            UndoService = GetService<UndoService>("Unable to retrieve UndoService");
            // The type resolver comes from the global services, not from the host container.
            TypeResolver = GlobalServices.Instance.GetService(typeof(DdrDesigner.Services.Infrastructure.TypeResolver)) as DdrDesigner.Services.Infrastructure.TypeResolver;

            // Events are subscribed after every service is assigned, because SubscribeEvents
            // checks each one for null. The report definition is read before CreateTree so
            // _isFplReport and PageReport match the new report.
            SubscribeEvents();
            UpdateReportDefinitionProperty();
            Roots = CreateTree();
            RebuildCommandDispatch();
            EnableDataUpdates();
            // Set through the field rather than the property, so restoring the node does not push
            // the selection back to the designer. It runs after CreateTree so the search covers
            // the new nodes.
            _selectedItem = FindElementByTag(SelectionService.PrimarySelection);
            Refresh();
        }

        /// <summary>
        /// The old dispatcher is disposed before a new one is bound to the current menu service.
        /// The lambda reads CommandProcessor each time it runs, so it always reaches the processor
        /// created after the reset.
        /// </summary>
        private void RebuildCommandDispatch()
        {
            if (CommandDispatcher != null)
                CommandDispatcher.Dispose();

            _commandProcessor = null;
            CommandDispatcher = new CommandDispatcher2(
                GetService<IMenuCommandService>("Unable to retrieve MenuCommandService"),
                new Action<CommandID>(id => CommandProcessor.ProcessMenuCommand(id, Array.Empty<object>())));
        }

        /// <summary>
        /// _isFplReport is left as it was when the host root is not a PageReport or has no Report.
        /// </summary>
        private void UpdateReportDefinitionProperty()
        {
            PageReport = DesignerHost.RootComponent as PageReport;
            if (PageReport != null && PageReport.Report != null)
                _isFplReport = DesignerUtilities.IsFplReport(PageReport.Report);
        }

        private T GetService<T>(string errorMessage) where T : class
        {
            return GetService<T>(ServiceProvider, errorMessage);
        }

        /// <summary>
        /// Returns null when the provider is null, when the service is absent, or when the
        /// registered object is not a T.
        /// </summary>
        private static T GetService<T>(IServiceProvider provider, string errorMessage) where T : class
        {
            if (provider == null)
                return default(T);

            return provider.GetService(typeof(T)) as T;
        }

        /// <summary>
        /// Follows the current report designer; null when no designer is attached.
        /// </summary>
        internal IDesignerHost DesignerHost
        {
            get
            {
                if (_reportDesigner != null)
                    return _reportDesigner.DesignerHost;
                return null;
            }
        }

        public ITextDocument DocData { get; set; }

        public DdrDesigner.Services.Infrastructure.TypeResolver TypeResolver { get; set; }

        public CoreNotificationService NotificationService { get; set; }

        public IMasterContentService MasterContentService { get; set; }

        public ITabPagesService TabPagesService { get; set; }

        public UndoService UndoService { get; set; }

        /// <summary>
        /// Subscribes only to services that are present, so a host without tab pages or undo
        /// support still works. Demolish calls UnsubscribeEvents to remove these handlers.
        /// </summary>
        private void SubscribeEvents()
        {
            if (NotificationService != null)
            {
                NotificationService.ComponentChanged += OnComponentChangedHandler;
                NotificationService.ComponentAdded += OnComponentAddedHandler;
                NotificationService.ComponentRemoved += OnComponentRemovedHandler;
                NotificationService.ComponentRename += ComponentRenameHandler;
            }
            if (SelectionService != null)
                SelectionService.SelectionChanged += ComponentSelectionChanged;
            if (DesignerHost != null)
                DesignerHost.TransactionClosed += HostTransactionClosedHandler;
            if (TabPagesService != null)
            {
                TabPagesService.SelectedTabIndexChanged += SelectedTabIndexChangedHandler;
                TabPagesService.TabClicked += TabPagesServiceOnTabClicked;
            }
            if (UndoService != null)
            {
                UndoService.Undoing += UndoingHandler;
                UndoService.Undone += UndoneHandler;
                UndoService.UndoListChanged += UndoListChangedHandler;
            }
        }
    }
}
