/*
 * Keeps a report designer explorer tree in step with the designer: eight fixed root nodes (report
 * structure, document outline, data sources, parameters, slicers, embedded images, style sheets,
 * common values) are built once, then filled by CreateTree whenever the designer loads or clears a
 * report. Setting ReportDesigner subscribes to the designer's events and calls Rebuild, which
 * resolves the host's services, registers the tree as the DataWizardService, rebuilds nodes and
 * command routing, and restores selection. Selection runs both ways: the SelectedItem setter
 * pushes the node's value into the ISelectionService, switches tabs and expands outline children,
 * while clicks, keys, drag and context menus send work to designer services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using System.Drawing;
using System.ComponentModel.Design;
using System.ComponentModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class ReportExplorerTree : ExplorerTreeBase
	{
		#region private properties
		/// <summary>
		/// Root nodes created once in the constructor and never replaced; rebuilds change their
		/// children or tags, not the nodes themselves.
		/// </summary>
		private readonly ExplorerItem2 _structureRoot;
		private readonly ExplorerItem2 _outlineRoot;
		private readonly ExplorerItem2 _dataSourcesRoot;
		private readonly ExplorerItem2 _parametersRoot;
		private readonly ExplorerItem2 _slicersRoot;
		private readonly ExplorerItem2 _imagesRoot;
		private readonly ExplorerItem2 _styleSheetsRoot;
		private readonly ExplorerItem2 _commonValuesRoot;
		private Designer _reportDesigner;
		private bool _isDisposed;
		private bool _isFplReport;
		/// <summary>
		/// Sets the pixel size of every node icon: 16 at 96 DPI, scaled linearly, so 144 DPI gives
		/// 16 * 144 / 96 = 24. This overrides the field's default of 16, because field initializers
		/// run before the constructor body.
		/// </summary>
		private FixedPage _fixedPageToUpdate;
		private ExplorerCommandProcessor _commandProcessor;
		private Control _owner;
		private CredentialsCacheService _credentialsCacheService;
		#endregion
		public ReportExplorerTree(Control owner, CredentialsCacheService credentialsCacheService)
		{
			_owner = owner;
			_iconSize = (int)(16f * DpiScaling.GetDpiX(_owner) / 96f);
			_credentialsCacheService = credentialsCacheService;
			// Each root starts with no children and AutoExpand on; CreateTree below adds them
			// under Roots, so the roots must exist before that call.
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
		#region Overrideable UI Adapters

		private void RemoveExplorerItem()
		{
			// Stops here if the user cancels the prompt. Otherwise each check below is a separate
			// if, so every removal whose selection test holds is run in turn.
			if (DeletePromptDialog.CheckIfUserCancelledDeletion(_owner, new string[] { SelectedItem.Label })) return;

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

		public void EditExplorerItem()
		{
			// Data sources, data sets and embedded style sheets change the data subtree, so data
			// updates are held off while they are edited and the subtree is rebuilt afterwards.
			// The label is kept so the node can be found again after the rebuild.
			var isDataItemSelected = SelectedItem != null && (SelectedItem.Tag is DataSource || SelectedItem.Tag is DataSet || SelectedItem.Tag is EmbeddedStyleSheet);
			var dataItemLabel = string.Empty;
			if (isDataItemSelected)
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
				// The data source edit is wrapped in a component update; the finally block commits
				// or rolls it back according to LastTransactionCommitted, even if the smart panel
				// throws.
				var update = new DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(Report);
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
				var type = SelectedItem?.Parent?.Tag;
				OpenSmartPanel();
			}

			if (isDataItemSelected)
			{
				EnableDataUpdates();
				// The subtree is replaced only after updates are enabled again, so it reflects
				// edits made in the panel. If the rebuild cleared the selection, the first node in
				// breadth-first order whose label matches the old one is selected; with duplicate
				// labels, the first match wins.
				_dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
				if (SelectedItem == null)
				{
					SelectedItem = BreadthFirstFind(Roots, item => item.Label == dataItemLabel);
				}
			}
		}
		#endregion
		#region ReportExplorerTreeCompatibility

		/// <summary>
		/// Always returns true.
		/// </summary>
		internal bool CanUseLocalDataSources
		{
			get { return true; }
		}

		/// <summary>
		/// Each icon comes from the shared icon set at the size nearest _iconSize; the properties
		/// are virtual so a derived tree can supply other images.
		/// </summary>
		protected virtual System.Drawing.Image ReportNodeImage { get { return ExplorerIconSet.CmdReport.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image PageNodeImage { get { return ExplorerIconSet.CmdReport.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image DocumentOutlineNodeImage { get { return ExplorerIconSet.CmdReport.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image DataSourcesNodeImage { get { return ExplorerIconSet.CoreDataExplorerDataSource.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image ParametersNodeImage { get { return ExplorerIconSet.ReportSmartPanelParametersIconSmall.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image SlicersNodeImage { get { return ExplorerIconSet.ReportSmartPanelSlicersIconSmall.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image EmbededImagesNodeImage { get { return ExplorerIconSet.CmdEmbeddedImages.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image EmbededImageNodeImage { get { return ExplorerIconSet.CmdEmbeddedImages.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image EmbeddedStyleSheetsNodeImage { get { return ExplorerIconSet.EmbeddedStyleSheets.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image EmbeddedStyleSheetNodeImage { get { return ExplorerIconSet.EmbeddedStyleSheets.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image CommonValuesNodeImage { get { return ExplorerIconSet.ReportSmartPanelGeneralIconSmall.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image DataSetNodeImage { get { return ExplorerIconSet.dataset.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image DataSourceNodeImage { get { return ExplorerIconSet.CoreDataExplorerDataSource.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image FieldNodeImage { get { return ExplorerIconSet.ArFieldsNode.GetNearestImage(_iconSize); } }

		/// <summary>
		/// These section icons return null here.
		/// </summary>
		protected virtual System.Drawing.Bitmap BodyNodeImage { get { return null; } }
		protected virtual System.Drawing.Bitmap PageHeaderNodeImage { get { return null; } }
		protected virtual System.Drawing.Bitmap PageFooterNodeImage { get { return null; } }

		protected virtual System.Drawing.Image SharedDataSourceNodeImage { get { return ExplorerIconSet.SharedDataSource.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image SharedDataSourceInvalidNodeImage { get { return ExplorerIconSet.SharedDataSourceInvalid.GetNearestImage(_iconSize); } }

		protected virtual System.Drawing.Image DvChartAxisNodeImage { get { return ExplorerIconSet.DVChartAxisIcon.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image DvChartFooterNodeImage { get { return ExplorerIconSet.DVChartFooterIcon.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image DvChartHeaderNodeImage { get { return ExplorerIconSet.DVChartHeaderIcon.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image DvChartPlotNodeImage { get { return ExplorerIconSet.DVChartPlotIcon.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image DvChartLegendNodeImage { get { return ExplorerIconSet.DVChartLegendIcon.GetNearestImage(_iconSize); } }
		protected virtual System.Drawing.Image DvChartPlotAreaNodeImage { get { return ExplorerIconSet.DVChartPlotAreaIcon.GetNearestImage(_iconSize); } }
		#endregion

		internal IDesignerHost DesignerHost
		{
			get
			{
				return base.DesignerHost;
			}
		}

		internal Report Report
		{
			get
			{
				// The report is whatever the structure root carries as its tag; it is null until a
				// tree build sets a Report there, or if the tag is of another type.
				return _structureRoot.Tag as Report;
			}
		}

		public override IServiceProvider ServiceProvider { get; protected set; }

		internal IEnumerable<ExplorerItem> OutlineChildren
		{
			get
			{
				return _outlineRoot.Children;
			}
		}

		private CommandRouter CommandDispatcher { get; set; }

		/// <summary>
		/// Created lazily on first use; RebuildCommandDispatch sets the field back to null so the
		/// next use builds a fresh processor.
		/// </summary>
		private ICommandProcessor CommandProcessor => _commandProcessor ?? (_commandProcessor = new ExplorerCommandProcessor(this));

		public override ExplorerItem SelectedItem
		{
			get
			{
				return _selectedItem;
			}
			set
			{
				// Re-selecting the same node does nothing, which also stops selection-service
				// feedback from looping back into this setter.
				if (ReferenceEquals(_selectedItem, value))
					return;

				_selectedItem = value;
				var valueForSelectionService = GetValueForSelectionService(_selectedItem);
				// Only values shown in the designer are sent to the selection service. The flag is
				// raised around the call so handlers that check it can tell the change came from
				// this tree.
				if (SelectionService != null && !_ignoreDesignerSelectionChange && DesignerUtilities.GetDesignerVisible(valueForSelectionService as ReportItem))
				{
					_ignoreDesignerSelectionChange = true;
					var val = valueForSelectionService != null ? new[] { valueForSelectionService } : null;
					SelectionService.SetSelectedComponents(val);
					_ignoreDesignerSelectionChange = false;

					if (_selectedItem != null)
					{
						// _needSelectTab skips the tab switch once: when it is false, the switch
						// is skipped and the flag is set back to true for the next selection.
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

					// Both helpers return early unless the value is a page descriptor or a report
					// section, so at most one of them changes the outline.
					UpdatePageSelection(valueForSelectionService);
					UpdateReportSectionSelection(valueForSelectionService as ReportSection);

					if (_selectedItem != null)
					{
						RaiseSelectionChangedEvent();
					}
				}
			}
		}

		private void UpdatePageSelection(object valueToSelect)
		{
			if (valueToSelect == null)
				return;

			// Only fixed-page selections expand the outline; other values leave it as it is.
			var pageDescriptor = valueToSelect as PageDescriptor;
			if (pageDescriptor == null)
				return;

			var selectedPreviously = _selectedItem;

			// Every other outline node is collapsed to no children, and the selected node is then
			// filled with wrapped components of the page. This keeps only one page's contents
			// loaded at a time.
			_outlineRoot.Children
				.Where(i => !ReferenceEquals(i, _selectedItem))
				.ForEach(item => ((ExplorerItem2)item).Children = NoItems);

			if (selectedPreviously != null)
				UpdateDescendants((ExplorerItem2)selectedPreviously,
					pageDescriptor.Page.Components
					.OfType<IReportComponent>()
					.Select(a => WrapComponent(a))
					.ToArray());
		}

		private void UpdateReportSectionSelection(ReportSection reportSection)
		{
			if (null == reportSection)
				return;

			var selectedPreviously = _selectedItem;

			// Same approach as for pages: other outline nodes are emptied and the selected one
			// gets the wrapped section's children.
			_outlineRoot.Children
				.Where(i => !ReferenceEquals(i, _selectedItem))
				.ForEach(item => ((ExplorerItem2)item).Children = NoItems);

			if (selectedPreviously != null)
				UpdateDescendants((ExplorerItem2)selectedPreviously, WrapComponent(reportSection).Children.Cast<ExplorerItem2>());
		}

		private object GetValueForSelectionService(ExplorerItem selectedItem)
		{
			if (selectedItem == null)
				return null;

			var tag = selectedItem.Tag;
			if (tag == null)
				return null;

			// Types listed in UnselectableTypes are never passed to the selection service.
			if (UnselectableTypes.Any(type => type.IsInstanceOfType(tag)))
				return null;

			// For a fixed-page report, a Page tag is swapped for its page descriptor from the
			// fixed-page designer. The match is made against _selectedItem's tag, not the
			// argument's. If no descriptor matches, the raw tag is returned.
			if (tag is Page && TabPagesService != null)
			{
				var fplDesigner = Report.GetFplDesigner(DesignerHost);
				if (fplDesigner != null)
				{
					var pageDescriptor = fplDesigner.PageDescriptors
						.FirstOrDefault(descriptor => descriptor.Page.Equals(_selectedItem.Tag));
					if (pageDescriptor != null)
						return pageDescriptor;
				}

			}
			return tag;
		}
		protected internal override ExplorerItem2 FindElementByTag(object tagValue)
		{
			// Selection may hold a PageDescriptor while tree nodes carry the Page, so descriptors
			// are mapped to their page before the base search.
			return base.FindElementByTag(tagValue is PageDescriptor pageDescriptor ? pageDescriptor.Page : tagValue);
		}

		protected override void OnSelectedItemChanged()
		{
			// Runs the same outline and command updates as the setter, for changes that come
			// through the base class instead.
			var selectedValue = GetValueForSelectionService(_selectedItem);
			UpdatePageSelection(selectedValue);
			UpdateReportSectionSelection(selectedValue as ReportSection);
			UpdateCommandsState();
			base.OnSelectedItemChanged();
		}

		int GetPageIndex(Page page)
		{
			// Returns the position of the page among the fixed-page designer's descriptors,
			// compared by reference; -1 when there is no such designer or no match.
			var fplDesigner = Report.GetFplDesigner(DesignerHost);
			if (fplDesigner == null)
			{
				return -1;
			}

			for (var i = 0; i < fplDesigner.PageDescriptors.Count; i++)
			{
				if (ReferenceEquals(fplDesigner.PageDescriptors[i].Page, page))
				{
					return i;
				}
			}

			return -1;
		}

		public override void ProcessDoubleClick(ExplorerItem item) { }

		public override void ProcessMouseClick(ExplorerItem item)
		{
			if (item == null)
				return;

			SelectTab(item.Tag);
		}

		private void SelectTab(object tag)
		{
			// The Page case comes first, so a page tag selects its page tab instead of falling to
			// the component case. Components switch tabs only in non-fixed-page reports, by the
			// index of their section in ReportSections.
			if ((tag == null) || (TabPagesService == null)) return;

			switch (tag)
			{
				case Page page:
					{
						var index = GetPageIndex(page);
						TabPagesService.SelectTab(index);
						return;
					}

				case IComponent component:
					{
						if (!_isFplReport)
						{
							var section = component.GetReportSection();
							var index = Report.ReportSections.IndexOf(section);
							TabPagesService.SelectTab(index);
						}
						return;
					}
			}
		}
		public override void ProcessContextMenu(ExplorerItem item, Point screenMouseCoords)
		{
			// Data sets skip the component menu even when they are components. Any other component
			// whose menu is shown ends handling here.
			if (!(item.Tag is IDataSet) && TryShowComponentMenu(item.Tag as IComponent, screenMouseCoords))
				return;

			// The local functions are only evaluated when the earlier conditions fail, because ||
			// short-circuits, so the breadth-first searches run only as needed.
			bool IsSubnodeOfImage() => BreadthFirstFind(_imagesRoot.Children, item.Tag) != null;
			bool IsSubnodeOfParameter() => BreadthFirstFind(_parametersRoot.Children, item.Tag) != null;
			bool IsSubnodeOfSlicer() => BreadthFirstFind(_slicersRoot.Children, item.Tag) != null;
			bool IsSubnodeOfDataSource() => BreadthFirstFind(_dataSourcesRoot.Children, item.Tag) != null;
			bool IsSubnodeOfStyleSheet() => BreadthFirstFind(_styleSheetsRoot.Children, item.Tag) != null;

			// The data menu opens for the five data-related roots and anything under them;
			// structure, outline and common values nodes get no menu here. Command states are
			// refreshed first so menu items show the right enabled state.
			if (item == _imagesRoot ||
				item == _dataSourcesRoot ||
				item == _parametersRoot ||
				item == _styleSheetsRoot ||
				item == _slicersRoot ||
				IsSubnodeOfImage() ||
				IsSubnodeOfParameter() ||
				IsSubnodeOfSlicer() ||
				IsSubnodeOfDataSource() ||
				IsSubnodeOfStyleSheet())
			{
				UpdateCommandsState();
				var menuService = GetService<IMenuCommandService>("No MenuCommandService!");
				if (menuService != null)
				{
					menuService.ShowContextMenu(ExplorerCommands.DataExplorerMenuCommand, screenMouseCoords.X, screenMouseCoords.Y);
				}
			}
			// Resetting here means the next selection switches tabs again.
			_needSelectTab = true;
		}

		private void UpdateCommandsState()
		{
			var dispatch = CommandDispatcher;
			// Nothing to update before the first Rebuild has created the router.
			if (dispatch == null) return;
			dispatch.UpdateCommandState(menuCommand => CommandProcessor.GetCommandState(menuCommand));
		}

		internal bool IsSelectedItemFromMasterReport
		{
			get
			{
				// False with no selection, no master content service, or when the current report
				// is itself the master. Otherwise the tag is tried as each of five data types and
				// the result is true if any of those casts is owned by the master.
				if (_selectedItem == null)
					return false;

				var masterContent = GetService<IMasterContentService>("Unable to retrieve IMasterContentService");

				if ((masterContent == null) || masterContent.IsMaster)
					return false;

				return masterContent.GetOwner(SelectedItem.Tag as DataSet) == ItemOwners.Master ||
					masterContent.GetOwner(SelectedItem.Tag as DataSource) == ItemOwners.Master ||
					masterContent.GetOwner(SelectedItem.Tag as EmbeddedImage) == ItemOwners.Master ||
					masterContent.GetOwner(SelectedItem.Tag as ReportParameter) == ItemOwners.Master ||
					masterContent.GetOwner(SelectedItem.Tag as EmbeddedStyleSheet) == ItemOwners.Master;
			}
		}

		private bool TryShowComponentMenu(IComponent component, Point coords)
		{
			if ((component == null) || (ServiceProvider == null))
				return false;

			var host = GetService<IDesignerHost>("Unable to retrieve IDesignerHost");

			if (host == null)
				return false;

			var coreUiService = GetService<CoreUIService>("Failed to get CoreUIService");

			// A page menu is shown for the page's parent instead of the page.
			if (component is Page)
				component = ((Page)component).Parent;

			Guid uiContextGuid;
			// Chooses the menu's UI context: the component's own context if it provides one, else
			// by designer type (report, report section, or a report component's glyph), falling
			// back to the default context.
			if (component is UiContextProvider designer)
			{
				uiContextGuid = designer.UiContextGuid;
			}
			else
			{
				var innerDesigner = host.GetDesigner(component);
				if (innerDesigner is DdrDesigner.Designers.ReportDesigner)
				{
					uiContextGuid = CommandGroupIds.ReportUIContext;
				}
				else if (innerDesigner is DdrDesigner.Designers.ReportSections.ReportSectionDesigner)
				{
					uiContextGuid = CommandGroupIds.ReportSectionUIContext;
				}
				else
				{
					var reportComponentDesigner = innerDesigner as DdrDesigner.Designers.ReportComponentDesigner;
					uiContextGuid = reportComponentDesigner == null ? CommandGroupIds.DefaultUIContext : reportComponentDesigner.ControlGlyph.UIContext;
				}
			}

			// True only when the core UI service was found and shown the menu; the caller then
			// skips the data menu.
			if (coreUiService != null)
			{
				coreUiService.ShowContextMenu(component, uiContextGuid, coords);
				return true;
			}

			return false;
		}

		public override void ProcessKeyDown(Keys key)
		{
			if (key == Keys.Delete)
			{
				if (_selectedItem != null)
				{
					// Delete is forwarded to the report definition designer's command processor
					// only for report items and page headers or footers; other nodes ignore it.
					if (_selectedItem.Tag is ReportItem || _selectedItem.Tag is PageHeaderFooter)
					{
						(_selectedItem.Tag as IComponent)
							.GetReportDefinitionDesigner()
							.CommandProcessor.ProcessCmdKey(key);
					}
				}
			}
		}

		public override object GetItemDragnDropValue(ExplorerItem item)
		{
			var dataObjectService = GetService<ClipboardDataService>("Unable to retrieve IDataObjectService");
			// The drag payload is a navigator for the item's container holding a child navigator
			// for the item itself. For example, a report parameter is nested under
			// Report.ReportParameters, a schema field under its data set, and a data set under
			// itself. Anything else falls back to the report.
			object parent = Report;

			if (item.Tag is ReportParameter)
			{
				parent = Report.ReportParameters;
			}
			else if (item.Tag is EmbeddedImage || item.Tag is GrapeCity.ActiveReports.Rdl.Themes.Image)
			{
				parent = Report.EmbeddedImages;
			}
			else if (item.Tag is SchemaFieldImp)
			{
				parent = ((SchemaFieldImp)item.Tag).DataSet;
			}
			else if (item.Tag is DataSet)
			{
				parent = item.Tag;
			}

			var dataObjectNavigator = dataObjectService.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData, parent);

			dataObjectNavigator.Nodes.Add(dataObjectService.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData, item.Tag));

			return new DataObject(dataObjectNavigator);
		}

		public override Designer ReportDesigner
		{
			get
			{
				return _reportDesigner;
			}
			set
			{
				// The steps are ordered: unsubscribe from the old designer, clear queued actions
				// while the old report is still reachable, switch designers, subscribe, then
				// rebuild only when a designer is set. Command states are updated in every case,
				// including when the designer is cleared.
				if (ReferenceEquals(_reportDesigner, value))
					return;

				UnsubscribeDesignerEvents();
				// Clear before setting _reportDesigner to null
				// to prevent error due to empty _structureRoot.Tag.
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
			_reportDesigner.ReportCreated += ReportDesignerReportCreated;
		}

		private void ReportDesignerReportCreated(DataBindingWizard.Services.Caches.CacheClearMode cacheClearingMode,  Report report)
		{
			// None leaves the caches alone. All, or a missing report, clears every AI data region
			// cache; otherwise the entries for the report's data source are kept.
			if (cacheClearingMode == DataBindingWizard.Services.Caches.CacheClearMode.None)
			{
				return;
			}

			if (cacheClearingMode == DataBindingWizard.Services.Caches.CacheClearMode.All || report == null)
			{
				_reportDesigner.HostingServiceContainer.ClearAIDataRegionsCache();
			}
			else
			{
				_reportDesigner.HostingServiceContainer.ClearAIDataRegionsCacheExceptReportDataSource(report);
			}
		}

		private void UnsubscribeDesignerEvents()
		{
			if (_reportDesigner == null)
			{
				return;
			}

			_reportDesigner.LayoutChanged -= ReportDesignerLayoutChanged;
			_reportDesigner.DesignerHostUnload -= DesignerHostUnloadHandler;
			_reportDesigner.ReportCreated -= ReportDesignerReportCreated;
		}

		private void DesignerHostUnloadHandler(object sender, System.EventArgs e)
		{
			// On host unload the tree drops its event subscriptions and every service reference,
			// so it keeps no reference to the unloaded host.
			Demolish();
		}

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

		private void ReportDesignerLayoutChanged(object sender, LayoutChangedArgs e)
		{
			// Only a report load or clear rebuilds the tree; other layout changes are left to the
			// tree's own update handling.
			if (e.Type != LayoutChangeType.ReportClear && e.Type != LayoutChangeType.ReportLoad)
				return;
			Rebuild();
		}

		private void Rebuild()
		{
			// Without a host, or with a root component that is not a PageReport, the rebuild is
			// skipped and the old state is kept.
			var host = _reportDesigner.DesignerHost;
			if (host == null)
			{
				return;
			}

			var rootComponent = host.RootComponent as PageReport;
			if (rootComponent == null)
			{
				return;
			}

			var srvcs = GetService<IServiceContainer>(host, "Unable to retrieve IServiceProvider");

			// The tree registers itself as the DataWizardService, replacing any earlier
			// registration. An existing entry is removed first, since the standard
			// ServiceContainer throws when a service type is added twice.
			if (srvcs.GetService(typeof(DataWizardService)) != null)
			{
				srvcs.RemoveService(typeof(DataWizardService));
				srvcs.AddService(typeof(DataWizardService), this);
			}
			else
			{
				srvcs.AddService(typeof(DataWizardService), this);
			}

			// The services must be set before SubscribeEvents and CreateTree, which work through
			// them.
			ServiceProvider = srvcs;

			NotificationService = GetService<CoreNotificationService>("Unable to retrieve CoreNotificationService");
			MasterContentService = GetService<IMasterContentService>("Unable to retrieve IMasterContentService");
			SelectionService = GetService<ISelectionService>("Unable to retrieve ICoreSelectionTrackService");
			TabPagesService = ServiceProvider.GetService(typeof(ITabPagesService)) as ITabPagesService;
			UndoService = GetService<UndoService>("Unable to retrieve UndoService");
			TypeResolver = GlobalServices.Instance.GetService(typeof(ToolboxItemProvider)) as ToolboxItemProvider;
			SubscribeEvents();
			UpdateReportDefinitionProperty();

			Roots = CreateTree();
			RebuildCommandDispatch();
			EnableDataUpdates();
			Refresh();

			// If the selected object has no node in the new tree, the report is selected instead.
			// _selectedItem is then set directly, bypassing the setter, so no selection is pushed
			// back to the service.
			if (FindElementByTag(SelectionService.PrimarySelection) == null)
			{
				// select report if old selected obj not in DE
				SelectionService.SetSelectedComponents(new[] { Report }, SelectionTypes.Replace);
			}

			_selectedItem = FindElementByTag(SelectionService.PrimarySelection);
		}

		private void RebuildCommandDispatch()
		{
			if (CommandDispatcher != null)
			{
				// The old router is disposed before a new one is built on the menu command
				// service, which routes each menu command to the current command processor.
				CommandDispatcher.Dispose();
			}

			_commandProcessor = null;
			CommandDispatcher = new CommandRouter(GetService<IMenuCommandService>("Unable to retrieve MenuCommandService"),
				menuCommand => CommandProcessor.ProcessMenuCommand(menuCommand));
		}

		private void UpdateReportDefinitionProperty()
		{
			// _isFplReport is updated only when a report is present; otherwise it keeps its
			// previous value.
			PageReport = DesignerHost.RootComponent as PageReport;

			if (PageReport != null)
			{
				if (PageReport.Report != null)
				{
					_isFplReport = PageReport.Report.IsFplReport();
				}
			}
		}

		private T GetService<T>(string errorMessage) where T : class
		{
			return GetService<T>(ServiceProvider, errorMessage);
		}

		private static T GetService<T>(IServiceProvider serviceProvider, string errorMessage) where T : class
		{
			// With no provider, or a service not of type T, the result is null, so callers must
			// null-check.
			if (serviceProvider == null)
			{
				return default(T);
			}

			var result = serviceProvider.GetService(typeof(T)) as T;
			return result;
		}

		public ReportDocData DocData { get; set; }

		public ToolboxItemProvider TypeResolver { get; set; }

		public CoreNotificationService NotificationService { get; set; }

		public IMasterContentService MasterContentService { get; set; }

		internal int FOR_TESTS_ONLY_DataSetWrappingCount;

        private int _iconSize = 16;
		private bool _needSelectTab = true;
		private readonly Dictionary<string, bool> _isSharedDataSetAccessible = new();
	}
}
