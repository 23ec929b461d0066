/*
 * Keeps the report explorer tree of a page report in step with the designer. Rebuild resolves the
 * host's services, registers this model as IReportExplorerModel, subscribes to component,
 * selection, tab, transaction and undo events, and builds the tree through CreateTree. Component
 * add and remove events either edit the tree at once or, while a designer transaction or batch
 * mode is active, queue keyed actions through EnqueueUpdateAction. FlushActions runs those queued
 * actions when the host closes a transaction. Tree nodes are never mutated in place: each edit
 * assigns a new Children sequence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using ar8 = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using Image = System.Drawing.Image;
using ITheme = GrapeCity.ActiveReports.Rdl.Themes.ITheme;


namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	internal partial class DdrExplorerModel : ExplorerModelBase
	{
		/// <summary>
		/// Returns without doing anything unless there is a designer host whose root component is a
		/// PageReport. The order matters: ServiceProvider must be set before the one-argument
		/// GetService calls, which read it, and UpdateReportDefinitionProperty must set PageReport
		/// before CreateTree reads PageReport.Report.
		/// </summary>
		private void Rebuild()
		{
			IDesignerHost host = _reportDesigner.DesignerHost;
			if (host == null)
			{
				return;
			}

			if (!(host.RootComponent is PageReport))
			{
				return;
			}

			IServiceContainer serviceProvider = GetService<IServiceContainer>(host, "Unable to retrieve IServiceProvider");

			// An existing registration is removed first, so this instance ends up as the
			// registered model whether or not one was registered before.
			if (serviceProvider.GetService(typeof(IReportExplorerModel)) != null)
			{
				serviceProvider.RemoveService(typeof(IReportExplorerModel));
				serviceProvider.AddService(typeof(IReportExplorerModel), this);
			}
			else
			{
				serviceProvider.AddService(typeof(IReportExplorerModel), this);
			}

			ServiceProvider = serviceProvider;

			NotificationService = GetService<CoreNotificationService>("Unable to retrieve CoreNotificationService");
			MasterContentService = GetService<IMasterContentService>("Unable to retrieve IMasterContentService");
			SelectionService = GetService<ISelectionService>("Unable to retrieve ICoreSelectionTrackService");
			// Unlike the other services, this one is fetched without the debug assert, so it may
			// be null; every use of it is null-checked.
			TabPagesService = ServiceProvider.GetService(typeof(ITabPagesService)) as ITabPagesService;

			UndoService = GetService<UndoService>("Unable to retrieve UndoService");
			// The type resolver comes from the global services rather than from the host's
			// container.
			TypeResolver = GlobalServices.Instance.GetService(typeof(TypeResolver)) as TypeResolver;
			SubscribeEvents();
			UpdateReportDefinitionProperty();
			Roots = CreateTree();

			RebuildCommandDispatch();
			EnableDataUpdates();

			Refresh();

			// If the designer's current selection has no node in this tree, the report itself is
			// selected instead, before _selectedItem is read back from the selection.
			if (FindElementByTag(SelectionService.PrimarySelection) == null) // primary selection is none of ours.
			{
				SelectionService.SetSelectedComponents(new object[] { Report }, SelectionTypes.Replace);
			}

			_selectedItem = FindElementByTag(SelectionService.PrimarySelection);
		}

		/// <summary>
		/// Disposes the previous dispatcher, so calling this again on a later Rebuild does not
		/// leave two dispatchers attached to the menu command service.
		/// </summary>
		private void RebuildCommandDispatch()
		{
			if (CommandDispatcher != null)
			{
				CommandDispatcher.Dispose();
			}

			_commandProcessor = null;

			// The lambda reads CommandProcessor each time a menu command arrives, not when the
			// dispatcher is built, which is why clearing _commandProcessor beforehand is enough.
			CommandDispatcher = new ReportExplorerCommandDispatcher(
				GetService<IMenuCommandService>("Unable to retrieve MenuCommandService"),
				menuCommand => CommandProcessor.ProcessMenuCommand(menuCommand));
		}

		/// <summary>
		/// When there is no report definition, _isFplReport keeps whatever value it had before.
		/// </summary>
		private void UpdateReportDefinitionProperty()
		{
			PageReport = DesignerHost.RootComponent as PageReport;
			if (PageReport != null && PageReport.Report != null)
			{
				_isFplReport = Utils.IsFplReport(PageReport.Report);
			}
		}

		private T GetService<T>(string errorMessage) where T : class
		{
			return GetService<T>(ServiceProvider, errorMessage);
		}

		/// <summary>
		/// Returns null when there is no provider, and also when the service is missing or has
		/// another type, because of the "as" cast. The assert only fires in debug builds; release
		/// callers simply receive null.
		/// </summary>
		private static T GetService<T>(IServiceProvider serviceProvider, string errorMessage) where T : class
		{
			if (serviceProvider == null)
			{
				return null;
			}

			T ret = serviceProvider.GetService(typeof(T)) as T;
			Debug.Assert(ret != null, errorMessage);
			return ret;
		}

		#region Services

		public IDocData DocData { get; set; }

		public TypeResolver TypeResolver { get; set; }

		public CoreNotificationService NotificationService { get; set; }

		public IMasterContentService MasterContentService { get; set; }

		public ITabPagesService TabPagesService { get; set; }
		
		public UndoService UndoService { get; set; }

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
			{
				SelectionService.SelectionChanged += ComponentSelectionChanged;
			}

			if (DesignerHost != null)
			{
				DesignerHost.TransactionClosed += HostTransactionClosedHandler;
			}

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

		/// <summary>
		/// Only clicks raised by a ReportSectionTabController whose index names an existing section
		/// are handled. That section becomes the active one and is selected in the section
		/// designer, replacing the current selection.
		/// </summary>
		private void TabPagesServiceOnTabClicked(object sender, EventArgs a)
		{
			if (sender is ReportSectionTabController controller && PageReport.Report.ReportSections.Count > controller.SelectedTabIndex
				&& controller.SelectedTabIndex < PageReport.Report.ReportSections.Count)
			{
				ReportDefinitionDesigner reportDesigner = Utils.GetReportDefinitionDesigner(PageReport.Report);
				reportDesigner.ActiveSectionIndex = controller.SelectedTabIndex;
				reportDesigner.ReportDesigner.SelectionService.SetSelectedComponents(new object[]{ reportDesigner.CurrentReportSection }, SelectionTypes.Replace);
			}
		}

		/// <summary>
		/// Reacts only while a transaction is running. It then moves the tree selection to the
		/// fixed page designer's active page, if there is a designer.
		/// </summary>
		private void SelectedTabIndexChangedHandler(object sender, EventArgs e)
		{
			if (IsTransactionRunning)
			{
				FixedPageDesigner fixedPageDesigner = Utils.GetFplDesigner(PageReport.Report, DesignerHost);
				if (fixedPageDesigner == null)
				{
					return;
				}

				SelectActivePageDescriptor(fixedPageDesigner.ActivePageDescriptor);
			}
		}

		internal void TestSelectActivePageDescriptor(PageDescriptor pageDescriptor)
		{
			SelectActivePageDescriptor(pageDescriptor);
		}

		/// <summary>
		/// A null descriptor, or a page with no node under the outline root, leaves the selection
		/// unchanged. _ignoreDesignerSelectionChange is set only while the selection is assigned
		/// and the event is raised, and is cleared afterwards.
		/// </summary>
		private void SelectActivePageDescriptor(PageDescriptor pageDescriptor)
		{
			if (pageDescriptor == null)
			{
				return;
			}

			var selectedItem = BreadthFirstFind(_outlineRoot.Children, pageDescriptor.Page);
			if (selectedItem == null)
			{
				return;
			}

			_ignoreDesignerSelectionChange = true;
			SelectedItem = selectedItem;
			RaiseSelectionChangedEvent();
			_ignoreDesignerSelectionChange = false;
		}

		/// <summary>
		/// Records whether the transaction committed, and only then applies the queued tree
		/// updates.
		/// </summary>
		private void HostTransactionClosedHandler(object sender, DesignerTransactionCloseEventArgs e)
		{
			LastTransactionCommitted = e.TransactionCommitted;

			FlushActions();
		}

		private bool LastTransactionCommitted { get; set; }

		/// <summary>
		/// Removing the Report from the host, and any removal during a fixed page undo, leaves the
		/// tree untouched.
		/// </summary>
		private void OnComponentRemovedHandler(object sender, ComponentEventArgs e)
		{
			if (sender is IDesignerHost && e.Component is Report || IsFixedPageUndoInProgress())
			{
				return;
			}

			IComponent component = e.Component;

			bool isPageHeaderFooterRemoved = sender is IDesignerHost && e.Component is PageHeaderFooter;

			// In queued mode the checks run in this order: header/footer, fixed page content, then
			// section membership. A ReportSection is queued for generic removal but does not
			// return, so it also goes through the section lookup below.
			if (IsTransactionRunning || _batchMode)
			{
				if (isPageHeaderFooterRemoved)
				{
					EnqueueSectionRemoval(component as PageHeaderFooter);
					return;
				}

				//Check if deleting fixedpage
				if (Utils.IsFplReport(component))
				{
					EnqueuePageUpdate(component);
					return;
				}

				if (component is ReportSection)
				{
					EnqueueGenericRemove(component);
				}

				// to find the section for the component then examine its explorer items instead
				var section = Utils.GetSection(component);

				// For example, an item removed from a section that already has a node queues an
				// update keyed by the section's name, and that update re-wraps the whole section.
				// Anything else gets a generic removal keyed by component.ToString().
				if (section != null && FindElementByTag(section) != null)
				{
					// component is a part of existing section in explorer so update the section later
					EnqueueSectionUpdate(component);
					return;
				}

				EnqueueGenericRemove(component);
			}
			else
			{
				// First check if the component is a header/footer.
				// This will lead to a quicker exit in cases where we call
				// breadthFirstFind at the root.
				var treeNode = isPageHeaderFooterRemoved ? _outlineRoot : BreadthFirstFind(_structureRoot.Children, sender);

				if (treeNode != null)
				{
					treeNode.Children = treeNode.Children.Where(child => child.Tag != e.Component).ToList().AsReadOnly();
				}
			}
		}

		private void OnComponentAddedHandler(object sender, ComponentEventArgs e)
		{
			if (IsFixedPageUndoInProgress())
			{
				return;
			}

			// Fixed page additions are ignored here; their pages are handled through UpdatePage.
			if (e.Component is FixedPage)
			{
				return;
			}

			// section add triggered from undo is applied immediately (to avoid partially complete trees)

			if (sender is IDesignerHost)
			{
				// A section added through the host is inserted at once, so a section re-added by
				// undo never appears in a partly built tree.
				if (e.Component is ReportSection section)
				{
					ReportSectionAdd(section);
				}

				// Any other host-sent component stops here, including a section that was just
				// inserted; only a BandedList custom report item continues.
				if ((e.Component as CustomReportItem)?.Type != "BandedList")
				{
					return;
				}
			}

			if (e.Component is ReportItem reportItem)
			{
				// Items placed in a table cell or a tablix get no node of their own here.
				if (reportItem.Parent is TableCell || reportItem.Parent is Tablix)
				{
					return;
				}
			}

			var component = e.Component;

			// Both branches apply the same decision order: fixed page content updates the page, an
			// item inside a section that has a node updates that section, and anything else is
			// appended under its parent's node.
			if (IsTransactionRunning || _batchMode)
			{
				if (Utils.IsFplReport(e.Component))
				{
					EnqueuePageUpdate(e.Component);
					return;
				}

				// to find the section for the component then examine it's explorer items instead
				var section = Utils.GetSection(component);
				if (section != null && FindElementByTag(section) != null)
				{
					// component is a part of existing section in explorer so update the section later
					EnqueueSectionUpdate(component);
					return;
				}

				// if we don't have a current explorer item (ie; Band, Cell, etc)
				// we enqueue a regular add
				EnqueueGenericAdd(sender, component as ReportItem);
			}
			else
			{
				if (Utils.IsFplReport(e.Component))
				{
					UpdatePage(e.Component);
					return;
				}

				// to find the section for the component then examine it's explorer items instead
				var section = Utils.GetSection(component);
				if (section != null && FindElementByTag(section) != null)
				{
					// component is a part of existing section in explorer so update the section
					UpdateSection(section);
					return;
				}

				// if we don't have a current explorer item (ie; Band, Cell, etc)
				// we do a regular add
				GenericAdd(sender, component as ReportItem);
			}
		}

		/// <summary>
		/// The queue key joins the text of the parent and of the child.
		/// </summary>
		private void EnqueueGenericAdd(object parent, ReportItem child)
		{
			EnqueueUpdateAction(parent.ToString() + child,
				() => GenericAdd(parent, child));
		}

		/// <summary>
		/// A null child or a parent without a node adds nothing. Otherwise the node's children are
		/// copied, the wrapped child is appended, and the node gets a new read-only list.
		/// </summary>
		private void GenericAdd(object parent, ReportItem child)
		{
			if (child == null)
			{
				return;
			}

			var node = FindElementByTag(parent);
			if (node == null)
			{
				return;
			}
			
			// For the body of a fixed page report, TransactionGuard swaps the node for its parent,
			// so the child is appended there.
			node = TransactionGuard(node, parent);

			if (node != null)
			{
				List<IExplorerItem> childrenList = new List<IExplorerItem>(node.Children);
				childrenList.Add(WrapComponent(child));
				node.Children = childrenList.AsReadOnly();
			}
		}

		/// <summary>
		/// The item is looked up when the action is queued, not when it runs; if it has no node at
		/// that moment, nothing is queued. When the action runs, the parent's children are filtered
		/// by tag.
		/// </summary>
		private void EnqueueGenericRemove(IComponent component)
		{
			var explItem = FindElementByTag(component);
			if (explItem == null)
			{
				return;
			}

			EnqueueUpdateAction(
				component.ToString(),
				() =>
					{
						if (explItem.Parent is ExplorerItemBase i)
						{
							i.Children = explItem.Parent.Children.Where(item => item.Tag != component);
						}
					});
		}

		/// <summary>
		/// The key is the page's index, for example "Page1" for the second page. Changes to
		/// different items on the same page therefore share one key.
		/// </summary>
		private void EnqueuePageUpdate(IComponent component)
		{
			//Ignore events from fplReport itself
			if (component is ReportComponent && ((ReportComponent)component).Parent is Page)
			{
				return;
			}

			var curPage = Utils.GetPage(component);
			if (curPage == null)
			{
				return;
			}

			var fplNode = curPage.Parent as FixedPage;
			if (fplNode == null)
			{
				return;
			}

			var key = string.Format("Page{0}", fplNode.Pages.IndexOf(curPage as Page));


			EnqueueUpdateAction(key, () => UpdatePage(component), checkBatchMode: true, childNodeExist: true);
		}

		/// <summary>
		/// Only the page currently active in the fixed page designer is refreshed. A freshly
		/// wrapped copy of the page supplies the new descendants, which UpdateDescendants applies
		/// to the existing page node.
		/// </summary>
		private void UpdatePage(IComponent component)
		{
			var page = Utils.GetPage(component);

			var fplNode = page.Parent as FixedPage;
			if (fplNode == null)
			{
				return;
			}

			var fplDesigner = DesignerHost.GetDesigner(fplNode) as FixedPageDesigner;

			//Ignore notifications from non-active pages in the FplDesigner.
			if (fplDesigner == null || fplDesigner.ActivePage != page)
			{
				return;
			}

			var pageNode = BreadthFirstFind(_structureRoot.Children, page);

			if (pageNode != null)
			{
				UpdateDescendants(pageNode, WrapComponent(page).Children.Cast<ExplorerItemBase>());
			}
		}

		/// <summary>
		/// The section is inserted at the same index it has in Report.ReportSections, which keeps
		/// the outline in the report's section order.
		/// </summary>
		private void ReportSectionAdd(ReportSection reportSection)
		{
			var index = Report.ReportSections.IndexOf(reportSection);
			var wrap = WrapComponent(reportSection);
			var list = _outlineRoot.Children.ToList();
			list.Insert(index, wrap);
			_outlineRoot.Children = list;
		}

		/// <summary>
		/// The key is the section name, so several changes to the same section during one
		/// transaction share one key.
		/// </summary>
		private void EnqueueSectionUpdate(IComponent component)
		{
			var section = Utils.GetSection(component);

			EnqueueUpdateAction(
				Utils.GetSectionName(section),
				() => UpdateSection(section), checkBatchMode: true, childNodeExist: true);
		}

		/// <summary>
		/// The section node's children are replaced wholesale by the children of a newly wrapped
		/// section.
		/// </summary>
		private void UpdateSection(IReportComponent section)
		{
			var pageNode = BreadthFirstFind(_structureRoot.Children, section);
			if (pageNode != null)
			{
				pageNode.Children = WrapComponent(section).Children;
			}
		}

		/// <summary>
		/// When the action runs, the node to edit is the one tagged with the header/footer's
		/// grandparent, or the outline root if that grandparent has no node.
		/// </summary>
		private void EnqueueSectionRemoval(PageHeaderFooter section)
		{
			EnqueueUpdateAction(Utils.GetSectionName(section), () =>
													{
														var parent = FindElementByTag(section.Parent.Parent) ?? _outlineRoot;
														parent.Children = parent.Children.Where(child => child.Tag != section).ToList().AsReadOnly();
													});
		}

		/// <summary>
		/// Returns the node unchanged unless the sender is the Body of a fixed page report. In that
		/// case the node is removed from its parent's children and the parent is returned, so the
		/// caller's add lands on the parent. A node without an ExplorerItemBase parent is returned
		/// as is.
		/// </summary>
		private static ExplorerItemBase TransactionGuard(ExplorerItemBase node, object sender)
		{
			if (node == null)
			{
				return null;
			}

			// if we're processing a notification for a non-active page
			// fallback to an "update" as the body is the only one of these
			// always present in the tree.

			Body body = sender as Body;

			if ((body == null) || !Utils.IsFplReport(body))
			{
				return node;
			}

			ExplorerItemBase parent = node.Parent as ExplorerItemBase;
			if (parent == null)
			{
				return node;
			}

			parent.Children = parent.Children.Where(n => n != node);

			return parent;
		}

		/// <summary>
		/// Detaches the same handlers that SubscribeEvents attached. It relies on the service
		/// properties still holding the instances that were subscribed.
		/// </summary>
		private void UnsubscribeEvents()
		{
			if (NotificationService != null)
			{
				NotificationService.ComponentRename -= ComponentRenameHandler;
				NotificationService.ComponentAdded -= OnComponentAddedHandler;
				NotificationService.ComponentRemoved -= OnComponentRemovedHandler;
				NotificationService.ComponentChanged -= OnComponentChangedHandler;
			}

			if (SelectionService != null)
			{
				SelectionService.SelectionChanged -= ComponentSelectionChanged;
			}

			if (DesignerHost != null)
			{
				DesignerHost.TransactionClosed -= HostTransactionClosedHandler;
			}

			if (TabPagesService != null)
			{
				TabPagesService.SelectedTabIndexChanged -= SelectedTabIndexChangedHandler;
				TabPagesService.TabClicked -= TabPagesServiceOnTabClicked;
			}

			if (UndoService != null)
			{
				UndoService.Undoing -= UndoingHandler;
				UndoService.Undone -= UndoneHandler;
				UndoService.UndoListChanged -= UndoListChangedHandler;
			}
		}
		#endregion

		private PageReport PageReport {get;set;}

		/// <summary>
		/// With no host, or with contents hidden, the tree is empty. The outline, images and style
		/// sheets nodes are always included. Data sources, parameters, slicers and common values
		/// appear only when their flag is set; the null placeholders for hidden nodes are filtered
		/// out, and the remaining nodes keep the order listed.
		/// </summary>
		private IEnumerable<IExplorerItem> CreateTree()
		{
			if (DesignerHost == null || !ContentsVisible)
			{
				return NoItems;
			}

			_structureRoot.Tag = PageReport.Report;
 			_outlineRoot.Children = WrapComponent(PageReport.Report).Children;		

			_imagesRoot.Children = CreateEmbeddedImagesSubtree(PageReport.Report);

			_styleSheetsRoot.Children = CreateEmbeddedStyleSheetsSubtree(PageReport.Report);

			RebuildDataSourcesSubtree();

			_commonValuesRoot.Children = CreateCommonValuesSubtree();

			_parametersRoot.Children = CreateParametersSubtree();
			_slicersRoot.Children = CreateSlicersSubtree();
			_structureRoot.Children = new[]
			{
				_outlineRoot,
				VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields) ? _dataSourcesRoot : null,
				VisibleNodes.HasFlag(ReportExplorerNodes.Parameters) ? _parametersRoot : null,
				SlicersNodeVisible ? _slicersRoot :null,
				_imagesRoot,
				_styleSheetsRoot,
				VisibleNodes.HasFlag(ReportExplorerNodes.CommonValues) ? _commonValuesRoot : null
				
			}.Where(x => x != null).ToArray();

			return new[] { _structureRoot };
		}
		internal void RebuildDataSourcesSubtree()
		{
			_dataSourcesRoot.Children = CreateDataSourcesSubtree(PageReport.Report);
		}
		/// <summary>
		/// Parses the expression fields resource with DTDs prohibited and no resolver. Each child
		/// of the Globals node's "nodes" element becomes a draggable item named by its caption
		/// attribute. Its expression is "=" followed by the text of the item's value element, so a
		/// value of Now() gives =Now(). An item with no value element gets an empty expression.
		/// </summary>
		private IEnumerable<IExplorerItem> CreateCommonValuesSubtree()
		{
			// Have to manually parse the expression document here
			// because otherwise we wind up with a circular dependency
			// between report and expressions dlls.
			XmlDocument doc = new XmlDocument();

			using (var reader = System.Xml.XmlReader.Create(new StringReader(GrapeCity.ActiveReports.Design.Resources.CommonResources.ExpressionFields), new System.Xml.XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
			{
				doc.Load(reader);
			}

			return doc.DocumentElement.SelectSingleNode("expressionNode[@name='Globals']").SelectSingleNode("nodes")
				.Cast<XmlNode>()
				.Select(node => new { node, globalName = node.Attributes["caption"].Value })
				.Select(a => new { a, value = a.node.SelectSingleNode("value") })
				.Select(a => new { a, globalValue = a.value == null? ExpressionInfo.FromString(string.Empty) : ExpressionInfo.FromString("=" + a.value.InnerText) } )
				.Select(a => CreateDraggableTreeNode(a.globalValue, a.a.a.globalName, CommonValuesNodeImage.MakeTransparentCopy())).ToList().AsReadOnly();
		}
		/// <summary>
		/// Theme images are listed before the report's embedded images and get the theme image
		/// icon. Union drops any item equal to one already listed.
		/// </summary>
		private IEnumerable<IExplorerItem> CreateEmbeddedImagesSubtree(Report report)
		{
			
			var themeImages = GetService<ITheme>("Expected to have access to the Theme service")
				.Theme.Images.Select(img => CreateExplorerItem(img.Name, NoItems, img, true, Resources.CommonResources.ThemeImage.ToBitmap(), true));

			var embeddedImages = report.EmbeddedImages.Select(img =>  CreateExplorerItem(img.Name, NoItems, img, true, EmbededImageNodeImage, true));

			return themeImages.Cast<IExplorerItem>().Union(embeddedImages).ToList().AsReadOnly();
		}
		/// <summary>
		/// Each style sheet node is set to expand automatically.
		/// </summary>
		private IEnumerable<IExplorerItem> CreateEmbeddedStyleSheetsSubtree(Report report)
		{
			return report.EmbeddedStyleSheets.Select(styleSheet =>
				{
					var node = CreateExplorerItem(styleSheet.Name, NoItems, styleSheet, false, EmbeddedStyleSheetNodeImage, true);
					node.AutoExpand = true;
					return node;
				})
				.Cast<IExplorerItem>().ToList().AsReadOnly();
		}

		private IEnumerable<IExplorerItem> CreateDataSourcesSubtree(Report report)
		{
			return report.DataSources
				.Cast<DataSource>()
				.Select(item => WrapDataSource(item))
				.ToList()
				.AsReadOnly();
		}

		private IExplorerItem WrapDataSource(DataSource dataSource)
		{
			string reference = dataSource.DataSourceReference;
			DataSource shared = LoadSharedDataSource(ServiceProvider, reference, out string _);
			// A data source with no reference counts as valid. A reference is valid only if the
			// shared data source loads and has a non-empty name. The enabled argument below is
			// still true when a shared source loads but has no name; only the icon marks it
			// invalid.
			bool referenceValid = string.IsNullOrEmpty(reference) || !string.IsNullOrEmpty(shared?.Name);

			Image image = string.IsNullOrEmpty(reference) ? DataSourceNodeImage
				: referenceValid ? SharedDataSourceNodeImage : SharedDataSourceInvalidNodeImage;

			// Data sets are matched to this source by the data source name in their query, and
			// they are taken from the Report property rather than from the report passed to
			// CreateDataSourcesSubtree.
			var dataSets = Report.DataSets.Cast<ar8.IDataSet>().Where(ds => ds.Query.DataSourceName == dataSource.Name);
			var node = CreateExplorerItem(dataSource.Name, WrapDataSets(dataSource, dataSets), dataSource, false, image, referenceValid || shared != null);
			node.AutoExpand = true;
			return node;
		}
	}
}
