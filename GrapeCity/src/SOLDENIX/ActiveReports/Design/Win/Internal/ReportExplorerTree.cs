/*
 * Keeps an explorer tree model in step with a page report designer. It creates fixed root nodes
 * for the report structure, document outline, data sources, parameters, slicers, embedded images,
 * style sheets and common values, and rebuilds the tree when a designer is assigned or the
 * designer's layout reports a load or clear. Selecting a node pushes the node's tag into the
 * designer's selection service, or a page descriptor for fixed pages. It then switches the
 * designer tab, refreshes command state and fills outline children for the selected page or
 * section. Services are captured from the designer host in Rebuild and released when the host
 * unloads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportSections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using PageReport = GrapeCity.ActiveReports.PageReport;
	using Resources = GrapeCity.ActiveReports.Design.Resources;

	internal partial class ReportExplorerTree : ExplorerModelBase
	{
		/// <summary>
		/// Fixed root nodes created once in the constructor; their tags and children are filled
		/// elsewhere, and ProcessContextMenu compares clicked nodes against them by reference.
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
		private GrapeCity.ActiveReports.Design.Designer _reportDesigner;
		private bool _isDisposed;
        
        /// <summary>
        /// Set from the loaded report in UpdateReportDefinitionProperty; while true, SelectTab does
        /// not map components to report section tabs.
        /// </summary>
        private bool _isFplReport;
        private FixedPage _fixedPageToUpdate;
		/// <summary>
		/// Created lazily by the CommandProcessor property and reset to null in
		/// RebuildCommandDispatch, so the next access builds a fresh processor bound to this tree.
		/// </summary>
		private ExplorerCommandProcessor _commandProcessor;
		/// <summary>
		/// Routes menu command ids to CommandProcessor; it stays null until Rebuild runs, and until
		/// then UpdateCommandsState does nothing.
		/// </summary>
		private CommandDispatch CommandDispatcher { get; set; }
		private ICommandProcessor CommandProcessor => _commandProcessor ?? (_commandProcessor = new ExplorerCommandProcessor(this));

		public ReportExplorerTree()
		{
			// Each root starts with no children and AutoExpand set; Roots is built only after all
			// eight roots exist, so CreateTree has to run last.
			_structureRoot = CreateExplorerItem(Resources.CommonResources.DdrReportExplorerReportNode, NoItems, RootTag.Structure, false, ReportNodeImage, true);
			_structureRoot.AutoExpand = true;
			_outlineRoot = CreateExplorerItem(Resources.CommonResources.DdrReportExplorerDocumentOutlineNode, NoItems, RootTag.Outline, false, DocumentOutlineNodeImage, true);
			_outlineRoot.AutoExpand = true;
			_dataSourcesRoot = CreateExplorerItem(Resources.CommonResources.DdrReportExplorerDataSourcesNode, NoItems, RootTag.DataSources, false, DataSourcesNodeImage, true);
			_dataSourcesRoot.AutoExpand = true;
			_parametersRoot = CreateExplorerItem(Resources.CommonResources.Parameters, NoItems, RootTag.Parameters, false, ParametersNodeImage, true);
			_parametersRoot.AutoExpand = true;
			_slicersRoot = CreateExplorerItem(Resources.CommonResources.Slicers, NoItems, RootTag.Slicers, false, SlicersNodeImage, true);
			_slicersRoot.AutoExpand = true;
			_imagesRoot = CreateExplorerItem(Resources.CommonResources.DdrReportExplorerEmbeddedImagesNode, NoItems, RootTag.Images, false, EmbededImagesNodeImage, true);
			_imagesRoot.AutoExpand = true;
			_styleSheetsRoot = CreateExplorerItem(Resources.CommonResources.DdrReportExplorerEmbeddedStyleSheetsNode, NoItems, RootTag.StyleSheets, false, EmbeddedStyleSheetsNodeImage, true);
			_styleSheetsRoot.AutoExpand = true;
			_commonValuesRoot = CreateExplorerItem(Resources.CommonResources.DdrReportExplorerCommonValuesNode, NoItems, RootTag.CommonValues, false, CommonValuesNodeImage, true);
			_commonValuesRoot.AutoExpand = true;
			Roots = CreateTree();
		}

		/// <summary>
		/// Read from the structure root's tag, so it is null until the tree has been built for a
		/// loaded report.
		/// </summary>
		internal GrapeCity.ActiveReports.PageReportModel.Report Report => _structureRoot.Tag as GrapeCity.ActiveReports.PageReportModel.Report;
		internal IEnumerable<ITreeViewItem> OutlineChildren => _outlineRoot.Children;

		/// <summary>
		/// Asks for confirmation using the selected label, then runs each removal whose node test
		/// matches; the tests are separate ifs rather than else-if, so more than one removal can
		/// run when several tests hold.
		/// </summary>
		private void RemoveExplorerItem()
		{
			// Returning here leaves the report unchanged when the user cancels the prompt.
			if (DeletePrompt.CheckIfUserCancelledDeletion(new[] { SelectedItem.Label }))
			{
				return;
			}

			if (IsEmbeddedImageNodeSelected)
			{
				RemoveEmbeddedImage();
			}

			if (IsReportParameterNodeSelected)
			{
				RemoveReportParameter();
			}

			if (IsDataSourceNodeSelected)
			{
				RemoveDataSource();
			}

			if (IsDataSetNodeSelected)
			{
				RemoveDataSet(SelectedItem.Tag as IDataSet, null);
			}
			if (IsEmbeddedStyleSheetNodeSelected)
			{
				RemoveEmbeddedStyleSheet();
			}

			if (IsReportSlicerNodeSelected)
			{
				RemoveSlicer();
			}
		}

		/// <summary>
		/// For data sources, data sets and style sheets, data updates are suspended while the
		/// editor is open. Afterwards the data sources subtree is rebuilt and, if the selection was
		/// lost, a node is reselected by its old label.
		/// </summary>
		public void EditExplorerItem()
		{
			bool isDataItem = SelectedItem != null && (
				SelectedItem.Tag is DataSource ||
				SelectedItem.Tag is DataSet ||
				SelectedItem.Tag is EmbeddedStyleSheet);
			// The label is captured before editing because the rebuild below replaces the nodes;
			// with duplicate labels, BreadthFirstFind returns whichever match it reaches first.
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
				// NOTE: shared data sources require changes to the root component
				ComponentUpdate update = new ComponentUpdate(Report);

				// The finally block commits or rolls back the component update depending on
				// LastTransactionCommitted, so the root component is settled even if the panel
				// throws.
				try
				{
					OpenSmartPanel();
				}
				finally
				{
					if (LastTransactionCommitted)
					{
						update.Commit();
					}
					else
					{
						update.Rollback();
					}
				}
			}
			else
			{
				// Null when nothing is selected or the selected node has no parent.
				object parent = SelectedItem?.Parent?.Tag;
				OpenSmartPanel();
			}

			// Updates are re-enabled before the subtree is rebuilt, so the new nodes reflect the
			// edited report.
			if (isDataItem)
			{
				EnableDataUpdates();
				_dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
				if (SelectedItem == null)
				{
					SelectedItem = BreadthFirstFind(Roots, item => item.Label == dataItemLabel);
				}
			}

		}

		internal bool CanUseLocalDataSources => true;

        /// <summary>
        /// Images for each node kind; they are virtual so derived trees can replace them, and the
        /// body, page header and page footer images are null by default.
        /// </summary>
        protected virtual System.Drawing.Bitmap ReportNodeImage => Resources.Images.CmdReport;
        protected virtual System.Drawing.Bitmap PageNodeImage => Resources.Images.NodeReportPage;
        protected virtual System.Drawing.Bitmap DocumentOutlineNodeImage => Resources.Images.NodeDocumentOutline;
		protected virtual System.Drawing.Bitmap DataSourcesNodeImage => Resources.Images.NodeDataSource;
        protected virtual System.Drawing.Bitmap ParametersNodeImage => CommonResources.ReportSmartPanelParametersIconSmall;
        protected virtual System.Drawing.Bitmap SlicersNodeImage => CommonResources.ReportSmartPanelSlicersIconSmall;
        protected virtual System.Drawing.Bitmap EmbededImagesNodeImage => Resources.Images.CmdEmbededImages;
        protected virtual System.Drawing.Bitmap EmbededImageNodeImage => CommonResources.EmbeddedImage.ToBitmap();
        protected virtual System.Drawing.Bitmap EmbeddedStyleSheetsNodeImage => CommonResources.EmbeddedStyleSheets;
        protected virtual System.Drawing.Bitmap EmbeddedStyleSheetNodeImage => CommonResources.EmbeddedStyleSheet;
        protected virtual System.Drawing.Bitmap CommonValuesNodeImage => Resources.CommonResources.ReportSmartPanelGeneralIconSmall;
        protected virtual System.Drawing.Bitmap DataSetNodeImage => CommonResources.dataSet;
		protected virtual System.Drawing.Bitmap DataSourceNodeImage => CommonResources.CoreDataExplorerDataSource;
		protected virtual System.Drawing.Bitmap FieldNodeImage => CommonResources.field;
        protected virtual System.Drawing.Bitmap BodyNodeImage => null;
        protected virtual System.Drawing.Bitmap PageHeaderNodeImage => null;
        protected virtual System.Drawing.Bitmap PageFooterNodeImage => null;
        protected virtual System.Drawing.Bitmap SharedDataSourceNodeImage => CommonResources.SharedDataSource;
        protected virtual System.Drawing.Bitmap SharedDataSourceInvalidNodeImage => CommonResources.SharedDataSourceInvalid;
        protected virtual System.Drawing.Bitmap DvChartAxisNodeImage => CommonResources.DVChartAxisIcon;
        protected virtual System.Drawing.Bitmap DvChartFooterNodeImage => CommonResources.DVChartFooterIcon;
        protected virtual System.Drawing.Bitmap DvChartHeaderNodeImage => CommonResources.DVChartHeaderIcon;
        protected virtual System.Drawing.Bitmap DvChartPlotNodeImage => CommonResources.DVChartPlotIcon;
        protected virtual System.Drawing.Bitmap DvChartLegendNodeImage => CommonResources.DVChartLegendIcon;
        protected virtual System.Drawing.Bitmap DvChartPlotAreaNodeImage => CommonResources.DVChartPlotAreaIcon;
        /// <summary>
        /// When false, the next selection change skips SelectTab once and sets this back to true;
        /// ProcessContextMenu also resets it to true.
        /// </summary>
        private bool _needSelectTab = true;

        /// <summary>
        /// Maps a string key to whether a shared data set is accessible.
        /// </summary>
        private readonly Dictionary<string, bool> _isSharedDataSetAccessible =
		    new Dictionary<string, bool>();


		public override IServiceProvider ServiceProvider { get; protected set; }

		public override ITreeViewItem SelectedItem
		{
			get => _selectedItem;
		    set
		    {
		        // Reassigning the same node returns at once, so no selection push, tab switch or
		        // event happens for it.
		        if (ReferenceEquals(_selectedItem, value))
		            return;
	            _selectedItem = value;
				var valueToBeObservedBySelectionService = GetValueForSelectionService(_selectedItem);
	            // Nothing further happens when the selection service is missing, a
	            // designer-originated change is in progress, or GetDesignerVisible reports the
	            // resolved value as not visible; in those cases the tab, command state and outline
	            // are left as they were.
	            if (SelectionService == null || _ignoreDesignerSelectionChange ||
	                !ReportDesignHelpers.GetDesignerVisible(valueToBeObservedBySelectionService as ReportItem))
	            {
		            return;
	            }
	            // The flag is raised around SetSelectedComponents so the designer selection change
	            // it causes is ignored instead of feeding back into this setter.
	            _ignoreDesignerSelectionChange = true;
	            // A null value clears the designer selection; otherwise the single value is
	            // wrapped in a one-element array.
	            var pseudoCollection = valueToBeObservedBySelectionService == null
		            ? null
		            : new object[] { valueToBeObservedBySelectionService };
	            SelectionService.SetSelectedComponents(pseudoCollection);
	            _ignoreDesignerSelectionChange = false;
	            if (_selectedItem != null)
	            {
		            if (_needSelectTab)
		            {
			            SelectTab(_selectedItem.Tag);
		            }
		            else
		            {
			            _needSelectTab = true;
		            }
		            UpdateCommandsState();
	            }
				// Outline children change only for a PageDescriptor or a ReportSection; for other
				// values both methods return early.
				UpdatePageSelection(valueToBeObservedBySelectionService);
				UpdateReportSectionSelection(valueToBeObservedBySelectionService as ReportSection);
				if (_selectedItem != null) RaiseSelectionChangedEvent();
		    }
		}

		/// <summary>
		/// Empties the children of every other outline node, then fills the selected node with
		/// wrapped components of the selected fixed page, so only one outline entry holds page
		/// content at a time.
		/// </summary>
		private void UpdatePageSelection(object selection)
		{
			if (selection == null)
			{
				return;
			}

			if (!(selection is PageDescriptor page))
			{
				return;
			}

			ITreeViewItem lastSelected = _selectedItem;

			// Clearing runs before filling, and the selected node is excluded by reference so its
			// children are updated rather than discarded.
			EnumerableExtensions2.ForEach(_outlineRoot.Children.Where(i => !ReferenceEquals(i, _selectedItem)), i => ((ExplorerNode)i).Children = NoItems);

			if (lastSelected != null)
			{
				UpdateDescendants((ExplorerNode)lastSelected, page.Page.Components.OfType<IReportComponent>().Select(o => WrapComponent(o)).ToArray());
			}
		}

		/// <summary>
		/// Works like UpdatePageSelection, but fills the selected node with the section's page
		/// header, body and page footer in that order, skipping a header or footer that is null.
		/// </summary>
		private void UpdateReportSectionSelection(ReportSection section)
		{
			if (section == null)
			{
				return;
			}
			
			ITreeViewItem lastSelected = _selectedItem;

			EnumerableExtensions2.ForEach(_outlineRoot.Children.Where(i => !ReferenceEquals(i, _selectedItem)), i => ((ExplorerNode)i).Children = NoItems);
			
			if (lastSelected != null)
			{
				var components = new List<IReportComponent>();
				if (section.Page.PageHeader != null)
				{
					components.Add(section.Page.PageHeader);
				}
				components.Add(section.Body);
				if(section.Page.PageFooter != null)
				{
					components.Add(section.Page.PageFooter);
				}
				UpdateDescendants((ExplorerNode)lastSelected, components.Select(WrapComponent).ToArray());
			}
		}

		/// <summary>
		/// Maps a node to the object the selection service should see. It returns null for no item,
		/// no tag, or a tag of one of the UnselectableTypes. For a fixed page it returns the
		/// fixed-page designer's matching PageDescriptor. Otherwise it returns the tag itself.
		/// </summary>
		private object GetValueForSelectionService(ITreeViewItem item)
		{
			if (item == null)
			{
				return null;
			}

			object result = item.Tag;
			if (result == null)
			{
				return null;
			}

			if (UnselectableTypes.Any(type => type.IsInstanceOfType(result)))
			{
				return null;
			}

			if (result is GrapeCity.ActiveReports.PageReportModel.Page && TabPagesService != null)
			{
				FixedPageDesigner designer = ReportDesignHelpers.GetFplDesigner(Report, DesignerHost);
				if (designer != null)
				{
					// First throws if no descriptor holds a matching page.
					PageDescriptor pageDescriptor = designer.PageDescriptors.First(c => c.Page.Equals(_selectedItem.Tag));
					return pageDescriptor;
				}
			}
			return result;
		}

		/// <summary>
		/// Page descriptors are unwrapped to their Page, so a node tagged with a model page is
		/// found from either form.
		/// </summary>
		protected internal override ExplorerNode FindElementByTag(object tag)
		{
			return base.FindElementByTag(tag is PageDescriptor ? ((PageDescriptor)tag).Page : tag);
		}

		/// <summary>
		/// Refreshes outline children and command state from the current selection before the base
		/// class handles the change.
		/// </summary>
		protected override void OnSelectedItemChanged()
		{
            var valueToBeObservedBySelectionService = GetValueForSelectionService(_selectedItem);
            UpdatePageSelection(valueToBeObservedBySelectionService);
            UpdateReportSectionSelection(valueToBeObservedBySelectionService as ReportSection);
			UpdateCommandsState();
			base.OnSelectedItemChanged();
		}

		/// <summary>
		/// Returns the page's position among the fixed-page designer's descriptors, compared by
		/// reference. For example, a page held by the third descriptor gives 2. Returns -1 when
		/// there is no fixed-page designer or no match.
		/// </summary>
		private int GetPageIndex(GrapeCity.ActiveReports.PageReportModel.Page page)
		{
			FixedPageDesigner designer = ReportDesignHelpers.GetFplDesigner(Report, DesignerHost);
			if (designer == null)
			{
				return -1;
			}
			for (var i=0; i < designer.PageDescriptors.Count; i++)
			{
				if (ReferenceEquals(designer.PageDescriptors[i].Page, page))
				{
					return i;
				}
			}
			return -1;
		}

        public override void ProcessDoubleClick(ITreeViewItem item)
		{
			return;
		}

		/// <summary>
		/// A click on empty space arrives as null and does nothing; otherwise the tab for the
		/// node's tag is selected.
		/// </summary>
		public override void ProcessMouseClick(ITreeViewItem hitItem)
        {
			if (hitItem == null)
			{
				return;
            }
			SelectTab(hitItem.Tag);
        }

		/// <summary>
		/// A page selects the tab at its fixed-page index. Any other component, in non-fixed-page
		/// reports only, selects the tab at its report section's index. A -1 index from a failed
		/// lookup is passed on as is.
		/// </summary>
		private void SelectTab(object selectedObject)
		{
			if ((selectedObject == null) || (TabPagesService == null))
            {
                return;
            }
            switch (selectedObject)
			{
				case GrapeCity.ActiveReports.PageReportModel.Page page:
				{
					int index = GetPageIndex(page);
					TabPagesService.SelectTab(index);
					break;
				}
				// A Page is also an IComponent, so the page case must stay above this one to be
				// matched first.
				case IComponent component when !_isFplReport:
				{
					ReportSection designer = ReportDesignHelpers.GetReportSection(component);
					int index = Report.ReportSections.IndexOf(designer);
					TabPagesService.SelectTab(index);
					break;
				}
			}
		}

		/// <summary>
		/// For a tag that is not a data set, the component's designer menu is tried first. If none
		/// is shown, the five data roots and nodes found beneath them get the data explorer menu
		/// after command state is refreshed.
		/// </summary>
		public override void ProcessContextMenu(ITreeViewItem clickedItem, Point screenCoordinates)
		{
            if (!(clickedItem.Tag is IDataSet))
            {
                if (TryShowComponentMenu(clickedItem.Tag as IComponent, screenCoordinates))
                {
                    return;
                }
            }

            if ((ReferenceEquals(clickedItem, _imagesRoot) ||
                 ReferenceEquals(clickedItem, _dataSourcesRoot) ||
                 ReferenceEquals(clickedItem, _parametersRoot) ||
                 ReferenceEquals(clickedItem, _styleSheetsRoot) ||
                 ReferenceEquals(clickedItem, _slicersRoot) ||
                 BreadthFirstFind(_imagesRoot.Children, clickedItem.Tag) != null ||
                 BreadthFirstFind(_parametersRoot.Children, clickedItem.Tag) != null ||
                 BreadthFirstFind(_slicersRoot.Children, clickedItem.Tag) != null ||
                 BreadthFirstFind(_dataSourcesRoot.Children, clickedItem.Tag) != null ||
                 BreadthFirstFind(_styleSheetsRoot.Children, clickedItem.Tag) != null))
            {
                UpdateCommandsState();
                var menuCommandService = GetService<IMenuCommandService>("No MenuCommandService!");

                menuCommandService?.ShowContextMenu(ReportDesignerCommands.DataExplorerMenuCommand, screenCoordinates.X, screenCoordinates.Y);
            }
            _needSelectTab = true;
        }

		/// <summary>
		/// Asks the command processor for the state of each command id the dispatcher holds.
		/// </summary>
		private void UpdateCommandsState()
		{
			CommandDispatch dispatch = CommandDispatcher;
			if (null == dispatch)
            {
                return;
            }
			dispatch.UpdateCommandState(id => CommandProcessor.GetCommandState(id));
		}

		/// <summary>
		/// True when the selected tag is a data set, data source, embedded image, parameter or
		/// style sheet owned by the master report. False with no selection, no master content
		/// service, or when the current report is itself the master. Each cast yields null for
		/// other tag types, and that null is passed to GetOwner as is.
		/// </summary>
		internal bool IsSelectedItemFromMasterReport
		{
			get
			{
				if (_selectedItem == null)
				{
					return false;
				}
				var mc = GetService<IMasterContentService>("Unable to retrieve IMasterContentService");
				if (mc == null || mc.IsMaster)
				{
					return false;
				}
				return
					mc.GetOwner((IDataSet)(SelectedItem.Tag as DataSet)) == ItemOwners.Master ||
					mc.GetOwner(SelectedItem.Tag as DataSource) == ItemOwners.Master ||
					mc.GetOwner(SelectedItem.Tag as EmbeddedImage) == ItemOwners.Master ||
					mc.GetOwner(SelectedItem.Tag as ReportParameter) == ItemOwners.Master ||
					mc.GetOwner(SelectedItem.Tag as EmbeddedStyleSheet) == ItemOwners.Master;
			}
		}

		/// <summary>
		/// A page is replaced by its parent before the designer lookup. The UI context comes from
		/// the designer type: report, report section, DV chart part, a report component's glyph
		/// context, or else the default. Returns true only when both a designer and the UI service
		/// exist.
		/// </summary>
		private bool TryShowComponentMenu(IComponent component, Point location)
		{
			if ((component == null) || (ServiceProvider == null))
			{
				return false;
			}
			var dh = GetService<IDesignerHost>("Unable to retrieve IDesignerHost");
			if (dh == null)
			{
				return false;
			}
			
			CoreUIService uiService = GetService<CoreUIService>("Failed to get CoreUIService");
			if (component is GrapeCity.ActiveReports.PageReportModel.Page)
				component = ((GrapeCity.ActiveReports.PageReportModel.Page)component).Parent;
			IDesigner d = dh.GetDesigner(component);
			Guid context;
			if (d is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner)
			{
				context = UIContexts.ReportUIContext;
			}
			else if (d is ReportSectionDesigner)
			{
				context = UIContexts.ReportSectionUIContext;
			}
			else
			{
				var explorerUiContext = d as ReportComponentDesigner;
				context = (explorerUiContext != null) ? explorerUiContext.ControlGlyph.UIContext : UIContexts.DefaultUIContext;

				// This check runs after the glyph context is picked, so a chart part designer ends
				// with the chart context.
				if (d is DvChartPartDesigner)
					context = UIContexts.DvChartUIContext;
			}
			if ((uiService != null) && (d != null))
			{
				uiService.ShowContextMenu(component, context, location);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only Delete on a report item or page header/footer is handled, by forwarding the key to
		/// the owning report definition designer's command processor; other keys and tags are
		/// ignored.
		/// </summary>
		public override void ProcessKeyDown(Keys keyData)
		{
			if (keyData == Keys.Delete)
			{
				if (_selectedItem != null)
				{
					if (_selectedItem.Tag is ReportItem ||
					    _selectedItem.Tag is PageHeaderFooter)
					{
						ReportDesignHelpers.GetReportDefinitionDesigner(_selectedItem.Tag as IComponent).CommandProcessor.ProcessCmdKey(keyData);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Nests a navigator for the node's tag under a container navigator. The container is the
		/// parameter collection for parameters, the embedded image collection for images, the
		/// field's data set for fields, and the report for anything else.
		/// </summary>
		public override object GetItemDragnDropValue(ITreeViewItem item)
		{
		    var pds = GetService<DataObjectNavigatorService2>("Unable to retrieve IDataObjectService");
			var container = (object)Report;
			if (item.Tag is ReportParameter)
			{
				container = Report.ReportParameters;
			}
			else if (item.Tag is EmbeddedImage || item.Tag is GrapeCity.ActiveReports.Rdl.Themes.Image)
			{
				container = Report.EmbeddedImages;
			}
			else if (item.Tag is DataFieldTag fld)
			{
				container = fld.DataSet;
			}

		    var nav = pds.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData, container);
		    nav.Nodes.Add(pds.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData, item.Tag));
		    return new System.Windows.Forms.DataObject(nav);
		}

		/// <summary>
		/// Switching designers moves event handlers from the old designer to the new one and drops
		/// queued update actions. The tree is rebuilt only for a non-null designer, but command
		/// state is refreshed either way.
		/// </summary>
		public override GrapeCity.ActiveReports.Design.Designer ReportDesigner
		{
			get => _reportDesigner;
            set 
			{
                if (ReferenceEquals(_reportDesigner, value))
                {
                    return;
                }
                // Unsubscribing has to happen before the field is replaced, because both helpers
                // act on whatever _reportDesigner holds at call time.
                UnsubscribeDesignerEvents();
				ClearUpdateActionsQueue();
                _reportDesigner = value;
                SubsrcibeDesignerEvents();
				if (_reportDesigner != null)
				{
					Rebuild();
				}
				UpdateCommandsState();
			}
		}

		private void SubsrcibeDesignerEvents()
		{
			if (_reportDesigner == null)
			{
				return;
			}
			_reportDesigner.LayoutChanged += ReportDesignerLayoutChanged;
			_reportDesigner.DesignerHostUnload += DesignerHostUnloadHandler;
		}

		private void UnsubscribeDesignerEvents()
		{
			if (_reportDesigner == null)
			{
				return;
			}
			_reportDesigner.LayoutChanged -= ReportDesignerLayoutChanged;
			_reportDesigner.DesignerHostUnload -= DesignerHostUnloadHandler;
		}

		private void DesignerHostUnloadHandler(object sender, EventArgs e)
		{
			Demolish();
		}

        /// <summary>
        /// Runs when the designer host unloads. Once the services are nulled, GetService calls
        /// return null instead of reaching the unloaded host.
        /// </summary>
        private void Demolish()
        {
            // Unsubscribe first
            UnsubscribeEvents();

            // Then clear references
			ServiceProvider = null;
			NotificationService = null;
			MasterContentService = null;
			SelectionService = null;
			TypeResolver = null;
			PageReport = null;
        }

		/// <summary>
		/// Only a report load or clear rebuilds the tree.
		/// </summary>
		private void ReportDesignerLayoutChanged(object sender, LayoutChangedArgs e)
		{
			if (e.Type == LayoutChangeType.ReportClear || e.Type == LayoutChangeType.ReportLoad)
			{
				Rebuild();
			}
		}
		
		/// <summary>
		/// Does nothing unless the host's root component is a PageReport. Otherwise it registers
		/// this tree as the ITreeViewModel service, replacing any earlier registration, and
		/// captures the services. It then subscribes events, rebuilds the roots and the command
		/// dispatcher, and restores the selection from the selection service's primary selection.
		/// </summary>
		private void Rebuild()
		{
			IDesignerHost host = _reportDesigner.DesignerHost;
			if (host == null) return;
			if (host.RootComponent is PageReport == false) return;
			var container = GetService<IServiceContainer>(host, "Unable to retrieve IServiceProvider");
			// The existing entry is removed first because a service container rejects adding a
			// service type it already holds.
			if (container.GetService(typeof (ITreeViewModel)) != null)
			{
				container.RemoveService(typeof (ITreeViewModel));
				container.AddService(typeof (ITreeViewModel), this);
			}
			else
			{
				container.AddService(typeof (ITreeViewModel), this);
			}
			ServiceProvider = container;
			NotificationService = GetService<CoreNotificationService>("Unable to retrieve CoreNotificationService");
			MasterContentService = GetService<IMasterContentService>("Unable to retrieve IMasterContentService");
			SelectionService = GetService<ISelectionService>("Unable to retrieve ICoreSelectionTrackService");
			TabPagesService = ServiceProvider.GetService(typeof(ITabPagesService)) as ITabPagesService;
			UndoService = GetService<UndoService>("Unable to retrieve UndoService");
			TypeResolver = GlobalServices.Instance.GetService(typeof(ReportItemToolboxProvider2)) as ReportItemToolboxProvider2;
			
			SubscribeEvents();
            UpdateReportDefinitionProperty();

            Roots = CreateTree();
			RebuildCommandDispatch();
			EnableDataUpdates();
			// The field is set directly rather than through SelectedItem, so the designer's own
			// selection is not pushed back to it.
			_selectedItem = FindElementByTag(SelectionService.PrimarySelection);
			Refresh();
		}

        /// <summary>
        /// Disposes the old dispatcher and discards the cached processor, so the new dispatcher's
        /// commands reach a fresh ExplorerCommandProcessor.
        /// </summary>
        private void RebuildCommandDispatch()
        {
            if (CommandDispatcher != null)
            {
                CommandDispatcher.Dispose();
            }
            _commandProcessor = null;
            CommandDispatcher = new CommandDispatch(
                GetService<IMenuCommandService>("Unable to retrieve MenuCommandService"),
                id => CommandProcessor.ProcessMenuCommand(id));
        }
        /// <summary>
        /// _isFplReport keeps its previous value when the root is not a PageReport or has no
        /// Report.
        /// </summary>
        private void UpdateReportDefinitionProperty()
        {
            PageReport = DesignerHost.RootComponent as PageReport;
            if (PageReport != null)
            {
                if (PageReport.Report != null)
                {
                    _isFplReport = ReportDesignHelpers.IsFplReport(PageReport.Report);
                }
            }
        }
        /// <summary>
        /// Returns null when no service provider is set, such as before Rebuild or after Demolish;
        /// the assertion flags a missing service in debug builds only.
        /// </summary>
        private T GetService<T>(string reasonDescription) where T : class
		{
			return GetService<T>(ServiceProvider, reasonDescription);
		}
		private static T GetService<T>(IServiceProvider p, string reasonDescription) where T : class
		{
			if (p == null)
			{
				return default(T);
			}
			var service = p.GetService(typeof (T)) as T;
			System.Diagnostics.Debug.Assert(service != null);
			return service;
		}

		/// <summary>
		/// Null while no designer is assigned.
		/// </summary>
		internal IDesignerHost DesignerHost
		{
			get 
			{ 
				if (_reportDesigner != null)
				{
					return _reportDesigner.DesignerHost;
				}
				return null;
			}
		}

		public DocumentData DocData { get; set; }

		public ReportItemToolboxProvider2 TypeResolver { get; set; }

		public CoreNotificationService NotificationService { get; set; }

		public IMasterContentService MasterContentService { get; set; }

		public ITabPagesService TabPagesService { get; set; }

		public UndoService UndoService { get; set; }

        internal int FOR_TESTS_ONLY_DataSetWrappingCount;
    }
}
