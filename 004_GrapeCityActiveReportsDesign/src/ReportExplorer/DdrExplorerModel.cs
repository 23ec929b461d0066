/*
 * Builds and maintains the tree model behind a report explorer panel: eight root nodes (structure,
 * document outline, data sources, parameters, slicers, embedded images, style sheets, common
 * values) are created once in the constructor, and their children are filled from the loaded
 * report. Setting SelectedItem maps the node's tag to a designer object (a fixed-page descriptor
 * for a Page), pushes it into the selection service, switches the designer tab, refills outline
 * children for the selected page or section and refreshes command states. Assigning ReportDesigner
 * moves event subscriptions to the new designer and calls Rebuild, and designer host unload drops
 * every service reference. Context menu, Delete key, drag-and-drop, edit and remove requests are
 * routed to designer services according to the node's tag type or the subtree that holds it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DataObjectNavigator = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator;
using Designers = GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using Image = GrapeCity.ActiveReports.Rdl.Themes.Image;
using SmartPanelIcons = GrapeCity.ActiveReports.Design.Resources.ExplorerIcons;
using Resx = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	internal partial class DdrExplorerModel : ExplorerModelBase
	{
		#region Fields

		/// <summary>
		/// Root nodes are fixed for the model's lifetime, while their Children are replaced as the
		/// report or selection changes; ProcessContextMenu relies on comparing items against these
		/// exact references.
		/// </summary>
		private readonly ExplorerItemBase _structureRoot;
		private readonly ExplorerItemBase _outlineRoot;
		private readonly ExplorerItemBase _dataSourcesRoot;
		private readonly ExplorerItemBase _parametersRoot;
		private readonly ExplorerItemBase _slicersRoot;
		private readonly ExplorerItemBase _imagesRoot;
		private readonly ExplorerItemBase _styleSheetsRoot;
		private readonly ExplorerItemBase _commonValuesRoot;

		/// <summary>
		/// Base icon size at 96 DPI; the constructor rescales it to the owner's DPI before any icon
		/// getter runs.
		/// </summary>
		private int _iconSize = 16;

		private Designer _reportDesigner;

		/// <summary>
		/// When false, the next selection change skips switching the designer tab once and then
		/// resets this to true.
		/// </summary>
		private bool _needSelectTab = true;

		private bool _isDisposed;
		private bool _isFplReport;

		private readonly Dictionary<string, bool> _isSharedDataSetAccessible = new Dictionary<string, bool>();
		private FixedPage _fixedPageToUpdate;
		private ReportExplorerCommandProcessor _commandProcessor;
		private Control _owner;
		private ICredentialsCacheService _credentialsCacheService;
		internal int FOR_TESTS_ONLY_DataSetWrappingCount;

		#endregion

		#region Constructors

		public DdrExplorerModel(Control owner, ICredentialsCacheService credentialsCacheService)
		{
			_owner = owner;
			// Scales the 16-pixel base by the horizontal DPI and truncates, e.g. 120 DPI gives 16
			// * 120 / 96 = 20 and 144 DPI gives 24.
			_iconSize = (int)(16f * Scaling.GetDpiX(_owner) / 96f);
			_credentialsCacheService = credentialsCacheService;

			// The Report property reads this root's Tag, so the loaded report is held on the
			// structure node.
			_structureRoot = CreateExplorerItem(
				Resx.DdrReportExplorerReportNode,
				NoItems,
				RootTag.Structure,
				false,
				ReportNodeImage);
			_structureRoot.AutoExpand = true;

			_outlineRoot = CreateExplorerItem(
				Resx.DdrReportExplorerDocumentOutlineNode,
				NoItems,
				RootTag.Outline,
				false,
				DocumentOutlineNodeImage);
			_outlineRoot.AutoExpand = true;

			_dataSourcesRoot = CreateExplorerItem(Resx.DdrReportExplorerDataSourcesNode,
				NoItems,
				RootTag.DataSources,
				false,
				DataSourcesNodeImage);
			_dataSourcesRoot.AutoExpand = true;

			_parametersRoot = CreateExplorerItem(
				Resx.Parameters,
				NoItems,
				RootTag.Parameters,
				false,
				ParametersNodeImage);
			_parametersRoot.AutoExpand = true;

			_slicersRoot = CreateExplorerItem(
				Resx.Slicers,
				NoItems,
				RootTag.Slicers,
				false,
				SlicersNodeImage);
			_slicersRoot.AutoExpand = true;

			_imagesRoot = CreateExplorerItem(
				Resx.DdrReportExplorerEmbeddedImagesNode,
				NoItems,
				RootTag.Images,
				false,
				EmbededImagesNodeImage);
			_imagesRoot.AutoExpand = true;

			_styleSheetsRoot = CreateExplorerItem(
				Resx.DdrReportExplorerEmbeddedStyleSheetsNode,
				NoItems,
				 RootTag.StyleSheets,
				false,
				EmbeddedStyleSheetsNodeImage);
			_styleSheetsRoot.AutoExpand = true;

			_commonValuesRoot = CreateExplorerItem(
				Resx.DdrReportExplorerCommonValuesNode,
				NoItems,
				 RootTag.CommonValues,
				false,
				CommonValuesNodeImage);
			_commonValuesRoot.AutoExpand = true;

			// Called last, once every root field has been assigned.
			Roots = CreateTree();
		}

		#endregion

		internal IDesignerHost DesignerHost => base.DesignerHost;

		private ReportExplorerCommandDispatcher CommandDispatcher { get; set; }

		/// <summary>
		/// Reads SelectedItem.Label for the confirmation prompt, so a selection must exist. The
		/// kind checks below are independent ifs rather than else-ifs, so every check that matches
		/// the selected node runs its removal.
		/// </summary>
		private void RemoveExplorerItem()
		{
			if (DeletePromptDialog.CheckIfUserCancelledDeletion(_owner, SelectedItem.Label))
			{
				return;
			}

			if (IsEmbeddedImageNodeSelected)
				RemoveEmbeddedImage();
			if (IsReportParameterNodeSelected)
				RemoveReportParameter();
			if (IsDataSourceNodeSelected)
				RemoveDataSource();
			if (IsDataSetNodeSelected)
				RemoveDataSet(SelectedItem.Tag as IDataSet);
			if (IsEmbeddedStyleSheetNodeSelected)
				RemoveEmbeddedStyleSheet();
			if (IsReportSlicerNodeSelected)
				RemoveSlicer();
		}

		#region Icons
		/// <summary>
		/// Each getter fetches the bitmap nearest to the DPI-scaled _iconSize on every call rather
		/// than caching it.
		/// </summary>
		protected virtual System.Drawing.Image ReportNodeImage => SmartPanelIcons.CmdReport.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image PageNodeImage => SmartPanelIcons.CmdReport.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image DocumentOutlineNodeImage => SmartPanelIcons.CmdReport.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image DataSourcesNodeImage => SmartPanelIcons.CoreDataExplorerDataSource.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image ParametersNodeImage => SmartPanelIcons.ReportSmartPanelParametersIconSmall.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image SlicersNodeImage => SmartPanelIcons.ReportSmartPanelSlicersIconSmall.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image EmbededImagesNodeImage => SmartPanelIcons.CmdEmbeddedImages.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image EmbededImageNodeImage => SmartPanelIcons.CmdEmbeddedImages.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image EmbeddedStyleSheetsNodeImage => SmartPanelIcons.EmbeddedStyleSheets.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image EmbeddedStyleSheetNodeImage => SmartPanelIcons.EmbeddedStyleSheets.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image CommonValuesNodeImage => SmartPanelIcons.ReportSmartPanelGeneralIconSmall.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image DataSetNodeImage => SmartPanelIcons.dataset.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image DataSourceNodeImage => SmartPanelIcons.CoreDataExplorerDataSource.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image FieldNodeImage => SmartPanelIcons.ArFieldsNode.GetNearestImage(_iconSize);
		/// <summary>
		/// Body, page header and page footer images return null here; subclasses can override them.
		/// </summary>
		protected virtual Bitmap BodyNodeImage => null;

		protected virtual Bitmap PageHeaderNodeImage => null;

		protected virtual Bitmap PageFooterNodeImage => null;
		protected virtual System.Drawing.Image SharedDataSourceNodeImage => SmartPanelIcons.SharedDataSource.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image SharedDataSourceInvalidNodeImage => SmartPanelIcons.SharedDataSourceInvalid.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image DvChartAxisNodeImage => SmartPanelIcons.DVChartAxisIcon.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image DvChartFooterNodeImage => SmartPanelIcons.DVChartFooterIcon.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image DvChartHeaderNodeImage => SmartPanelIcons.DVChartHeaderIcon.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image DvChartPlotNodeImage => SmartPanelIcons.DVChartPlotIcon.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image DvChartLegendNodeImage => SmartPanelIcons.DVChartLegendIcon.GetNearestImage(_iconSize);
		protected virtual System.Drawing.Image DvChartPlotAreaNodeImage => SmartPanelIcons.DVChartPlotAreaIcon.GetNearestImage(_iconSize);
		#endregion Icons

		/// <summary>
		/// Null until the structure root's Tag holds a Report, and many members below dereference
		/// it without a check.
		/// </summary>
		internal Report Report => _structureRoot.Tag as Report;

		internal IEnumerable<IExplorerItem> OutlineChildren => _outlineRoot.Children;

		/// <summary>
		/// Created lazily on first use and reused after that.
		/// </summary>
		private ICommandProcessor CommandProcessor => _commandProcessor ?? (_commandProcessor = new ReportExplorerCommandProcessor(this));

		public override IServiceProvider ServiceProvider { get; protected set; }

		public override IExplorerItem SelectedItem
		{
			get => _selectedItem;
			set
			{
				// Reassigning the same item does nothing, so no selection sync or event happens.
				if (_selectedItem == value) return;
				_selectedItem = value;

				var valueToSelect = GetValueForSelectionService(_selectedItem);
				// Returns early, skipping the tab switch, command refresh, outline update and
				// event, when there is no selection service, when a selection push is already in
				// progress, or when the designer does not show the item.
				if ((SelectionService == null) || _ignoreDesignerSelectionChange ||
					!Utils.GetDesignerVisible(valueToSelect as ReportItem))
				{
					return;
				}
				// The flag is held around the push, so a nested selection change made while
				// SetSelectedComponents runs stops at the check above instead of recursing. A null
				// value clears the designer selection.
				_ignoreDesignerSelectionChange = true;
				SelectionService.SetSelectedComponents(valueToSelect == null ? null : new[] { valueToSelect });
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

				// Both calls return at once unless the value is a page descriptor or a report
				// section, respectively.
				UpdatePageSelection(valueToSelect);
				UpdateReportSectionSelection(valueToSelect as ReportSection);

				// The event is raised only for a non-null selection.
				if (_selectedItem != null)
					RaiseSelectionChangedEvent();
			}
		}

		/// <summary>
		/// For a selected fixed page, empties the children of every other outline node and fills
		/// the selected node with wrapped components of that page. For example, selecting page 2
		/// clears page 1's expanded components and lists page 2's components under its node.
		/// </summary>
		private void UpdatePageSelection(object valueToSelect)
		{
			if (valueToSelect == null) return;
			if (!(valueToSelect is Designers.FixedPage.PageDescriptor pageDescriptor)) return;
			var originalSelection = _selectedItem;
			Helper.ForEach(_outlineRoot.Children.Where(i => i != _selectedItem), item => ((ExplorerItemBase)item).Children = NoItems);
			if (originalSelection != null)
			{
				UpdateDescendants((ExplorerItemBase)originalSelection, pageDescriptor.Page.Components.OfType<GrapeCity.ActiveReports.PageReportModel.IReportComponent>().Select(a => WrapComponent(a)).ToArray());
			}
		}

		/// <summary>
		/// Same pattern as UpdatePageSelection, but the selected node is filled with the children
		/// produced by wrapping the section itself.
		/// </summary>
		private void UpdateReportSectionSelection(ReportSection reportSection)
		{
			if (reportSection == null) return;
			var originalSelection = _selectedItem;
			Helper.ForEach(_outlineRoot.Children.Where(i => i != _selectedItem), item => ((ExplorerItemBase)item).Children = NoItems);
			if (originalSelection != null)
			{
				UpdateDescendants((ExplorerItemBase)originalSelection, WrapComponent(reportSection).Children.Cast<ExplorerItemBase>());
			}
		}

		/// <summary>
		/// Returns null for a missing item or tag or for an unselectable type. A Page is swapped
		/// for the fixed-page designer's descriptor whose Page equals the current selection's tag,
		/// because the designer selects descriptors rather than Page objects; when no descriptor
		/// matches, the Page itself is returned.
		/// </summary>
		private object GetValueForSelectionService(IExplorerItem selectedItem)
		{
			if (selectedItem == null) return null;
			var valueToSelect = selectedItem.Tag;
			if (valueToSelect == null) return null;
			// check for uncelectable types
			if (UnselectableTypes.Any(type => type.IsInstanceOfType(valueToSelect))) return null;
			if (valueToSelect is Page && TabPagesService != null)
			{
				var fplDdesigner = Utils.GetFplDesigner(Report, DesignerHost);
				if (fplDdesigner != null)
				{
					var pageDescriptor = fplDdesigner.PageDescriptors
						.FirstOrDefault(descriptor => descriptor.Page.Equals(_selectedItem.Tag));
					if (pageDescriptor != null) return pageDescriptor;
				}
			}
			return valueToSelect;
		}

		/// <summary>
		/// Unwraps a page descriptor to its Page, since explorer nodes are tagged with Page
		/// objects, not descriptors.
		/// </summary>
		protected internal override ExplorerItemBase FindElementByTag(object tagValue)
		{
			var pageDescriptor = tagValue as Designers.FixedPage.PageDescriptor;
			return base.FindElementByTag(pageDescriptor != null ? pageDescriptor.Page : tagValue);
		}

		/// <summary>
		/// Repeats the outline and command updates of the SelectedItem setter without touching the
		/// selection service.
		/// </summary>
		protected override void OnSelectedItemChanged()
		{
			var valueToSelect = GetValueForSelectionService(_selectedItem);
			UpdatePageSelection(valueToSelect);
			UpdateReportSectionSelection(valueToSelect as ReportSection);
			UpdateCommandsState();
			base.OnSelectedItemChanged();
		}

		/// <summary>
		/// Linear search by reference over the fixed-page designer's descriptors; returns -1 when
		/// there is no such designer or the page is absent.
		/// </summary>
		private int GetPageIndex(Page page)
		{
			Designers.FixedPage.FixedPageDesigner fixedPageDesigner = Utils.GetFplDesigner(Report, DesignerHost);
			if (fixedPageDesigner == null)
				return -1;
			for (int i = 0; i < fixedPageDesigner.PageDescriptors.Count; ++i)
			{
				if (fixedPageDesigner.PageDescriptors[i].Page == page)
					return i;
			}
			return -1;
		}

		public override void ProcessDoubleClick(IExplorerItem item)
		{
		}

		public override void ProcessMouseClick(IExplorerItem item)
		{
			if (item == null)
			{
				return;
			}
			SelectTab(item.Tag);
		}

		/// <summary>
		/// A Page selects its own tab. Any other component selects the tab of its report section,
		/// and only for non-fixed-page reports; IndexOf yields -1 when the section is not in the
		/// report.
		/// </summary>
		private void SelectTab(object tag)
		{
			if (tag == null || TabPagesService == null)
			{
				return;
			}
			if (tag is Page page)
			{
				int index = GetPageIndex(page);
				TabPagesService.SelectTab(index);
			}
			else if (tag is IComponent component)
			{
				if (!_isFplReport)
				{
					ReportSection reportSection = Utils.GetReportSection(component);
					int i = Report.ReportSections.IndexOf(reportSection);
					TabPagesService.SelectTab(i);
				}
			}
		}

		/// <summary>
		/// Data sets never get the component menu. Any other component tag tries that menu first,
		/// and on success returns before _needSelectTab is reset. Otherwise the data explorer menu
		/// is shown for the five data-related roots and for anything found beneath them. item must
		/// be non-null because its Tag is read at once.
		/// </summary>
		public override void ProcessContextMenu(IExplorerItem item, System.Drawing.Point screenMouseCoords)
		{
			if (!(item.Tag is IDataSet)
				&& TryShowComponentMenu(item.Tag as IComponent, screenMouseCoords))
			{
				return;
			}

			if (item == _imagesRoot
				|| item == _dataSourcesRoot
				|| item == _parametersRoot
				|| item == _styleSheetsRoot
				|| item == _slicersRoot
				|| BreadthFirstFind(_imagesRoot.Children, item.Tag) != null
				|| BreadthFirstFind(_parametersRoot.Children, item.Tag) != null
				|| BreadthFirstFind(_slicersRoot.Children, item.Tag) != null
				|| BreadthFirstFind(_dataSourcesRoot.Children, item.Tag) != null
				|| BreadthFirstFind(_styleSheetsRoot.Children, item.Tag) != null)
			{
				UpdateCommandsState();
				// Command states are refreshed before the menu opens so its entries reflect the
				// current selection.
				IMenuCommandService menuService = GetService<IMenuCommandService>("No MenuCommandService!");
				if (menuService != null)
					menuService.ShowContextMenu(DdrCommands.DataExplorerMenuCommand, screenMouseCoords.X,
						screenMouseCoords.Y);
			}
			_needSelectTab = true;
		}

		/// <summary>
		/// Does nothing until a dispatcher is assigned; otherwise each menu command's state is
		/// taken from the command processor.
		/// </summary>
		private void UpdateCommandsState()
		{
			var commandDispatcher = CommandDispatcher;
			if (commandDispatcher == null) return;
			// ReSharper disable once ConvertClosureToMethodGroup
			commandDispatcher.UpdateCommandState(menuCommand => CommandProcessor.GetCommandState(menuCommand));
		}

		/// <summary>
		/// False with no selection, with no master content service, or when the open report is
		/// itself a master. Otherwise it is true when the selected tag, cast as data set, data
		/// source, embedded image, parameter or embedded style sheet, is owned by the master
		/// report.
		/// </summary>
		internal bool IsSelectedItemFromMasterReport
		{
			get
			{
				if (_selectedItem == null) return false;
				var mcService = GetService<GrapeCity.ActiveReports.PageReportModel.IMasterContentService>("Unable to retrieve IMasterContentService");
				if (mcService == null || mcService.IsMaster) return false;
				return mcService.GetOwner(SelectedItem.Tag as GrapeCity.ActiveReports.PageReportModel.DataSet) == GrapeCity.ActiveReports.PageReportModel.ItemOwners.MasterReport
					|| mcService.GetOwner(SelectedItem.Tag as GrapeCity.ActiveReports.PageReportModel.DataSource) == GrapeCity.ActiveReports.PageReportModel.ItemOwners.MasterReport
					|| mcService.GetOwner(SelectedItem.Tag as GrapeCity.ActiveReports.PageReportModel.EmbeddedImage) == GrapeCity.ActiveReports.PageReportModel.ItemOwners.MasterReport
					|| mcService.GetOwner(SelectedItem.Tag as GrapeCity.ActiveReports.PageReportModel.ReportParameter) == GrapeCity.ActiveReports.PageReportModel.ItemOwners.MasterReport
					|| mcService.GetOwner(SelectedItem.Tag as GrapeCity.ActiveReports.PageReportModel.EmbeddedStyleSheet) == GrapeCity.ActiveReports.PageReportModel.ItemOwners.MasterReport;
			}
		}

		/// <summary>
		/// A Page is replaced by its parent before the UI context is chosen. The context comes from
		/// an IUiContextProvider if the component is one; otherwise it comes from the designer type
		/// (report, section, glyph-based component), falling back to the default context. Returns
		/// true only when CoreUIService was found and the menu was shown.
		/// </summary>
		private bool TryShowComponentMenu(IComponent component, System.Drawing.Point coords)
		{
			if (component == null) return false;
			if (ServiceProvider == null) return false;
			var host = GetService<IDesignerHost>("Unable to retrieve IDesignerHost");
			if (host == null) return false;
			var coreUIService = GetService<CoreUIService>("Failed to get CoreUIService");
			if (component is Page page)
			{
				component = page.Parent;
			}
			Guid uiContext;
			var uiContextProvider = component as IUiContextProvider;
			if (uiContextProvider != null)
			{
				uiContext = uiContextProvider.UiContextGuid;
			}
			else
			{
				var designer = host.GetDesigner(component);
				if (designer is Designers.ReportDesigner)
				{
					uiContext = CommandConstants.ReportUIContext;
				}
				else if (designer is Designers.ReportSections.ReportSectionDesigner)
				{
					uiContext = CommandConstants.ReportSectionUIContext;
				}
				else
				{
					var glyphedDesigner = designer as Designers.ReportComponentDesigner;
					uiContext = glyphedDesigner != null ? glyphedDesigner.ControlGlyph.UIContext : CommandConstants.DefaultUIContext;
				}
			}

			if (coreUIService != null)
			{
				coreUIService.ShowContextMenu(component, uiContext, coords);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only Delete is handled, and only for report items and page headers or footers; the key
		/// is forwarded to that component's report definition designer so deletion follows the
		/// designer's own path.
		/// </summary>
		public override void ProcessKeyDown(System.Windows.Forms.Keys key)
		{
			if (key == System.Windows.Forms.Keys.Delete)
			{
				if (_selectedItem != null)
				if ((_selectedItem.Tag is ReportItem) || (_selectedItem.Tag is PageHeaderFooter))
				{
					Utils.GetReportDefinitionDesigner(_selectedItem.Tag as IComponent).CommandProcessor.ProcessCmdKey(key);
				}
			}
		}

		/// <summary>
		/// The drag data is a navigator for the item nested under a navigator for its owner. The
		/// owner depends on the tag: a parameter uses Report.ReportParameters, an image uses
		/// Report.EmbeddedImages, a schema field uses its data set, a data set uses itself, and
		/// anything else uses the report.
		/// </summary>
		public override object GetItemDragnDropValue(IExplorerItem item)
		{
			var srv = GetService<IDataObjectService>("Unable to retrieve IDataObjectService");
			object navigatorOwner = Report;
			if (item.Tag is ReportParameter)
				navigatorOwner = Report.ReportParameters;
			else if (item.Tag is EmbeddedImage || item.Tag is Image)
				navigatorOwner = Report.EmbeddedImages;
			else if (item.Tag is SchemaFieldImp)
				navigatorOwner = ((SchemaFieldImp)item.Tag).DataSet;
			else if (item.Tag is DataSet)
				navigatorOwner = item.Tag;
			var data = srv.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData, navigatorOwner);
			data.Nodes.Add(srv.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData, item.Tag));
			return new DataObject(data);
		}

		public override Designer ReportDesigner
		{
			get => _reportDesigner;
			// Order matters: the old designer's events are detached and queued updates cleared
			// before the swap, so handlers never fire for a designer that is no longer current.
			// Rebuild runs only for a non-null designer, and command states are refreshed either
			// way.
			set
			{
				if (_reportDesigner == value) return;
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
			if (_reportDesigner == null) return;
			_reportDesigner.LayoutChanged += ReportDesignerLayoutChanged;
			_reportDesigner.DesignerHostUnload += DesignerHostUnloadHandler;
			_reportDesigner.ReportCreated += ReportDesignerReportCreated;
		}

		/// <summary>
		/// CacheClearMode.None keeps the caches. All, or a null report, clears every AI data region
		/// cache; any other mode keeps the entries for the given report's data source.
		/// </summary>
		[SuppressMessage("MicrosoftCodeAnalysisCorrectness", "RS1035:Do not use APIs banned for analyzers", Justification = "Designer plugin code")]
		private void ReportDesignerReportCreated(CacheClearMode cacheClearingMode,
			Report report)
		{
			if (cacheClearingMode == CacheClearMode.None)
				return;

			if (cacheClearingMode == CacheClearMode.All || report == null)
				_reportDesigner.HostingServiceContainer.ClearAIDataRegionsCache();
			else
				_reportDesigner.HostingServiceContainer.ClearAIDataRegionsCacheExceptReportDataSource(report);
		}

		private void UnsubscribeDesignerEvents()
		{
			if (_reportDesigner == null) return;
			_reportDesigner.LayoutChanged -= ReportDesignerLayoutChanged;
			_reportDesigner.DesignerHostUnload -= DesignerHostUnloadHandler;
			_reportDesigner.ReportCreated -= ReportDesignerReportCreated;
		}

		/// <summary>
		/// Host unload detaches events and nulls every service and report reference, so later calls
		/// see missing services.
		/// </summary>
		private void DesignerHostUnloadHandler(object sender, EventArgs e)
		{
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

		/// <summary>
		/// Only report clear and load rebuild the whole tree; other layout changes are ignored
		/// here.
		/// </summary>
		private void ReportDesignerLayoutChanged(object sender, LayoutChangedArgs e)
		{
			if (e.Type == LayoutChangeType.ReportClear || e.Type == LayoutChangeType.ReportLoad)
			{
				Rebuild();
			}
		}

		/// <summary>
		/// For data sources, data sets and style sheets, the label is saved and data updates are
		/// paused during the edit. Afterwards updates resume, the data sources subtree is
		/// recreated, and if the selection was lost the node is found again by the saved label,
		/// taking the first match if labels repeat.
		/// </summary>
		public void EditExplorerItem()
		{
			bool isNeedUpdate = SelectedItem != null &&
				(SelectedItem.Tag is DataSource || SelectedItem.Tag is DataSet || SelectedItem.Tag is EmbeddedStyleSheet);
			string dataItemLabel = string.Empty;
			if (isNeedUpdate)
			{
				dataItemLabel = SelectedItem.Label;
				DisableDataUpdates();
			}
			if (IsEmbeddedStyleSheetNodeSelected)
				EditEmbeddedStyleSheet();
			else if (SelectedItem != null && SelectedItem.Tag is DataSource)
			{
				// The data source edit is wrapped in a component update that commits only when the
				// smart panel's last transaction was committed and otherwise rolls the report
				// changes back; the finally block makes this run even if the panel throws.
				var update = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(Report);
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
				// This branch reads SelectedItem.Parent, so it needs a selected node that has a
				// parent.
				var parent = SelectedItem.Parent.Tag;

				OpenSmartPanel();
			}
			if (isNeedUpdate)
			{
				EnableDataUpdates();
				_dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
				if (SelectedItem == null)
				{
					SelectedItem = BreadthFirstFind(Roots, item => item.Label == dataItemLabel);
				}
			}
		}

		/// <summary>
		/// Always returns true.
		/// </summary>
		internal bool CanUseLocalDataSources
		{
			get { return true; }
		}

	}
}
