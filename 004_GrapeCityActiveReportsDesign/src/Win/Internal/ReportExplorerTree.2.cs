/*
 * Keeps a report explorer tree in step with the report designer. SubscribeEvents hooks component
 * add, remove, change and rename, selection, transaction-close, tab and undo events, and
 * UnsubscribeEvents detaches the same handlers. While a designer transaction runs or batch mode is
 * on, the add and remove handlers queue keyed update actions instead of editing nodes. The
 * transaction-closed handler records the commit result and flushes that queue; outside a
 * transaction, node children are rewritten at once. CreateTree builds the structure root with its
 * outline, data source, parameter, slicer, image, style sheet and common value subtrees, and the
 * DvChart helpers build nodes for a chart's header, plot area, axes and footer.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.PageReportModel;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.Enterprise.Data.Expressions;
using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
using GrapeCity.ActiveReports.Design.Resources;
using System.Xml;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using HeaderFooterDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.HeaderFooterDesigner;
	internal partial class ReportExplorerTree : ExplorerTreeBase
	{
		/// <summary>
		/// Optional; when null, SubscribeEvents and UnsubscribeEvents skip the tab click and tab
		/// index handlers.
		/// </summary>
		public ITabPagesService TabPagesService { get; set; }

		/// <summary>
		/// Optional; when null, no undo handlers are attached or detached.
		/// </summary>
		public UndoService UndoService { get; set; }

		/// <summary>
		/// Each service is null-checked separately, so any subset of services can be present.
		/// UnsubscribeEvents must detach exactly these handlers, or the services keep referencing
		/// this tree and keep invoking its handlers.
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
		/// Handles a click on a report-section tab. When the clicked index names an existing
		/// section, such as index 1 with three sections, that section becomes the active section
		/// and the sole selected component. An index at or past the section count is ignored.
		/// </summary>
		private void TabPagesServiceOnTabClicked(object sender, EventArgs a)
		{
			if (!(sender is ReportSectionTabController tabs)) return;

			if (PageReport.Report.ReportSections.Count > tabs.SelectedTabIndex)
			{
				if (tabs.SelectedTabIndex < PageReport.Report.ReportSections.Count) // FlowLayout page also has AddNew button
				{
					var designer = PageReport.Report.GetReportDefinitionDesigner();
					designer.ActiveSectionIndex = tabs.SelectedTabIndex;
					designer.ReportDesigner.SelectionService.SetSelectedComponents(
						new object[] { designer.CurrentReportSection }, SelectionTypes.Replace);
				}
			}
		}

		/// <summary>
		/// The active page of the fixed-page designer is mirrored into the tree only while a
		/// designer transaction is running. If no such designer is found, nothing happens.
		/// </summary>
		private void SelectedTabIndexChangedHandler(object sender, EventArgs e)
		{
			if (IsTransactionRunning)
			{
				var designer = PageReport.Report.GetFplDesigner(DesignerHost);
				if (designer == null) return;

				SelectActivePageDescriptor(designer.ActivePageDescriptor);
			}
		}

		internal void TestSelectActivePageDescriptor(PageDescriptor pageDescriptor)
		{
			SelectActivePageDescriptor(pageDescriptor);
		}

		/// <summary>
		/// Searches the outline breadth first for the node of the descriptor's page and makes it
		/// the tree selection. A null descriptor or a page without a node leaves the selection
		/// unchanged.
		/// </summary>
		private void SelectActivePageDescriptor(PageDescriptor pageDescriptor)
		{
			if (pageDescriptor == null) return;
			var node = BreadthFirstFind(_outlineRoot.Children, pageDescriptor.Page);
			if (node == null) return;

			// The flag stays set only while SelectedItem is assigned and the selection event is
			// raised, marking this change as driven by the designer; it is cleared right after.
			_ignoreDesignerSelectionChange = true;

			SelectedItem = node;
			RaiseSelectionChangedEvent();

			_ignoreDesignerSelectionChange = false;
		}

		/// <summary>
		/// The commit result is stored before flushing because queued actions run by FlushActions
		/// can read and overwrite it. The removal action sets it to true when the parent node is
		/// already gone.
		/// </summary>
		private void HostTransactionClosedHandler(object sender, DesignerTransactionCloseEventArgs e)
		{
			LastTransactionCommitted = e.TransactionCommitted;
			FlushActions();
		}

		private bool LastTransactionCommitted { get; set; }

		/// <summary>
		/// Removal takes one of three paths. It is ignored when the host removes the report itself
		/// or a fixed-page undo is in progress. It is queued while a transaction or batch mode is
		/// active. Otherwise it is applied at once by dropping the child whose tag is the removed
		/// component.
		/// </summary>
		private void OnComponentRemovedHandler(object sender, ComponentEventArgs e)
		{
			if (sender is IDesignerHost && e.Component is Report || IsFixedPageUndoInProgress()) return; // ReportExplorer was destroyed (e.g. FastBlue was closed)

			var component = e.Component;
			// Only a page header or footer removed by the host itself counts here. Its node is
			// looked up under the outline root rather than under the sender's node.
			var isPageHeaderFooter = sender is IDesignerHost && e.Component is PageHeaderFooter;

			if (IsTransactionRunning || _batchMode)
			{
				if (isPageHeaderFooter)
					EnqueueSectionRemoval(component as PageHeaderFooter);
				else if (component.IsFplReport())
					EnqueuePageUpdate(component);
				else
				{
					// A removed report section is queued for generic removal before the section
					// lookup below runs.
					if (component is ReportSection) EnqueueGenericRemove(component);

					// If the component belongs to a section that already has a node, the whole
					// section is refreshed later. Otherwise the component's own node is queued for
					// removal.
					var section = component.GetSection();
					if (section != null && FindElementByTag(section) != null)
						EnqueueSectionUpdate(component);
					else
						EnqueueGenericRemove(component);
				}
				return;
			}

			// On the immediate path, the parent is the node found for the event sender among the
			// structure root's descendants, or the outline root for a header or footer.
			var item = isPageHeaderFooter ? _outlineRoot : BreadthFirstFind(_structureRoot.Children, sender);
			if (item == null) return;

			// The children list is replaced by a filtered read-only copy. A parent without a
			// matching child simply receives an equal list.
			item.Children = item.Children.
				Where(child => child.Tag != e.Component).
				ToList().AsReadOnly();
		}

		/// <summary>
		/// Adds follow the same queued-or-immediate split as removals. Fixed pages, host-level
		/// additions other than a banded-list custom item, and items inside table cells or tablixes
		/// get no node here.
		/// </summary>
		private void OnComponentAddedHandler(object sender, ComponentEventArgs e)
		{
			if (IsFixedPageUndoInProgress()) return;
			if (e.Component is FixedPage) return;

			if (sender is IDesignerHost)
			{
				// A report section added by the host is inserted into the outline at once. The
				// method then returns, because only a custom item of type BandedList gets past the
				// next check.
				if (e.Component is ReportSection section) ReportSectionAdd(section);
				if ((e.Component as CustomReportItem)?.Type != "BandedList") return;
			}

			if (e.Component is ReportItem reportItem && (reportItem.Parent is TableCell || reportItem.Parent is Tablix))
				return; // дочерние элементы таблицы

			var component = e.Component;
			if (IsTransactionRunning || _batchMode)
			{
				if (component.IsFplReport())
					EnqueuePageUpdate(component);
				else
				{
					var section = component.GetSection();
					if (section != null && FindElementByTag(section) != null)
						EnqueueSectionUpdate(component);
					else
						EnqueueGenericAdd(sender, component as ReportItem);
				}
				return;
			}

			// On the immediate path, a fixed-page report item refreshes its page, and a component
			// in a section that has a node refreshes that section. Anything else is appended under
			// its parent's node.
			if (component.IsFplReport())
				UpdatePage(component);
			else
			{
				var section = component.GetSection();
				if (section != null && FindElementByTag(section) != null)
					UpdateSection(section);
				else
					GenericAdd(sender, component as ReportItem);
			}
		}

		/// <summary>
		/// The key joins the ToString values of parent and child, so the same pair always yields
		/// the same key. A null child adds nothing to the key, and GenericAdd later ignores it.
		/// </summary>
		private void EnqueueGenericAdd(object parent, ReportItem child)
		{
			EnqueueUpdateAction(parent.ToString() + child?.ToString(), () => GenericAdd(parent, child));
		}

		/// <summary>
		/// Appends a wrapped child to the node tagged with the parent. When the parent is the body
		/// of a fixed-page report, TransactionGuard redirects the append to the page node.
		/// </summary>
		private void GenericAdd(object parent, ReportItem child)
		{
			if (child == null) return;

			var node = FindElementByTag(parent);
			if (node == null) return;
			node = TransactionGuard(node, parent);
			if (node != null)
			{
				// A new list is built from the current children, so the read-only collection
				// assigned earlier is never modified in place.
				var children = new List<ExplorerItem>(node.Children);
				children.Add(WrapComponent(child));
				node.Children = children.AsReadOnly();
			}
		}

		/// <summary>
		/// The node is looked up both now and when the action runs. explItem keeps the parent the
		/// node had at enqueue time, which is restored if the later parent is no longer a valid
		/// node.
		/// </summary>
		private void EnqueueGenericRemove(IComponent component)
		{
			var explItem = FindElementByTag(component);
			if (explItem == null) return;

			EnqueueUpdateAction(component.ToString(), () =>
			{
				var item = FindElementByTag(component);
				if (item == null) return; // nothing to remove
				if (IsTransactionRunning)
				{
					var p = item.Parent;
					if (!IsValidNode(p))
					{
						// Parent node removed, there is no need to update it.
						// Thus transaction is successful.
						item.Parent = explItem.Parent; // Scheduled update needs of parent of element to be removed
						LastTransactionCommitted = true;
					}
				}
			});
		}

		/// <summary>
		/// Page updates are keyed by page position: the third page of a fixed page gives the key
		/// Page2. The override and merge flags are set, so later changes to the same page are
		/// queued under that key.
		/// </summary>
		private void EnqueuePageUpdate(IComponent component)
		{
			if (component is ReportComponent rc && rc.Parent is Page) return; // Design surface - single page mode
			var page = component.GetPage();
			if (page == null) return;
			var fixedPage = page.Parent as FixedPage;
			if (fixedPage == null) return;
			var name = $"Page{fixedPage.Pages.IndexOf(page as Page)}";
			EnqueueUpdateAction(name, () => UpdatePage(component), overrideByName: true, canMergeAdjacent: true);
		}

		/// <summary>
		/// Rebuilds a page node only when that page is the active page of its fixed-page designer;
		/// other pages are left as they are. A fresh wrap of the page supplies the children passed
		/// to UpdateDescendants.
		/// </summary>
		private void UpdatePage(IComponent component)
		{
			// called by OnComponentAdded/OnComponentRemoved delegate
			var page = component.GetPage();
			// A page whose parent is not a fixed page ends the update.
			var fixedPage = page.Parent as FixedPage;
			if (fixedPage == null) return;
			var designer = DesignerHost.GetDesigner(fixedPage) as FixedPageDesigner;
			if (designer == null || designer.ActivePage != page) return;
			var item = BreadthFirstFind(_structureRoot.Children, page);
			if (item != null) UpdateDescendants(item, WrapComponent(page).Children.Cast<ExplorerItem2>());
		}

		/// <summary>
		/// The node is inserted at the section's index in the report, so a section at index 1 goes
		/// between the first and second outline children. This relies on the outline holding one
		/// child per section, in report order.
		/// </summary>
		private void ReportSectionAdd(ReportSection reportSection)
		{
			var index = Report.ReportSections.IndexOf(reportSection);
			var node = WrapComponent(reportSection);

			var children = _outlineRoot.Children.ToList();
			children.Insert(index, node);
			_outlineRoot.Children = children;
		}

		/// <summary>
		/// Section refreshes are keyed by section name and use the same override and merge flags as
		/// page updates.
		/// </summary>
		private void EnqueueSectionUpdate(IComponent component)
		{
			var section = component.GetSection();
			EnqueueUpdateAction(section.GetSectionName(), () => UpdateSection(section), overrideByName: true, canMergeAdjacent: true);
		}

		/// <summary>
		/// Replaces the section node's children with those of a freshly wrapped section, rebuilding
		/// its whole subtree rather than patching the changed item.
		/// </summary>
		private void UpdateSection(IReportComponent section)
		{
			var item = BreadthFirstFind(_structureRoot.Children, section);
			if (item != null) item.Children = WrapComponent(section).Children;
		}

		/// <summary>
		/// The removal runs later, so its parent is looked up at that time. The parent is the node
		/// tagged with the section's grandparent component, or the outline root when no such node
		/// exists.
		/// </summary>
		private void EnqueueSectionRemoval(PageHeaderFooter section)
		{
			EnqueueUpdateAction(section.GetSectionName(), () =>
			{
				var item = FindElementByTag(((IReportComponent)section.Parent).Parent) ?? _outlineRoot;
				item.Children = item.Children.Where(child => child.Tag != section).ToList().AsReadOnly();
			});
		}

		/// <summary>
		/// For a body in a fixed-page report, children of the page node for which
		/// GetAddInDesignSurfaceReport returns non-null are dropped. The page node is then
		/// returned, so the caller appends to the page instead of the body node.
		/// </summary>
		private static ExplorerItem2 TransactionGuard(ExplorerItem2 node, object sender)
		{
			if (node == null) return null;
			var body = sender as Body;
			if (body == null || !body.IsFplReport()) return node; //Single Page Mode
			var page = node.Parent as ExplorerItem2;
			if (page == null) return node; //Design surface: for some reason, node.Parent is TreeView
			page.Children = page.Children.Where(n => GetAddInDesignSurfaceReport(n.Tag) == null);
			return page;
		}

		/// <summary>
		/// Detaches every handler attached in SubscribeEvents, using the same null checks.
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
				DesignerHost.TransactionClosed -= HostTransactionClosedHandler;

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

		private PageReport PageReport { get; set; }

		/// <summary>
		/// Returns no items when there is no designer host or the contents are hidden. Otherwise it
		/// fills each subtree root and returns the structure root as the only top-level item.
		/// </summary>
		private IEnumerable<ExplorerItem> CreateTree()
		{
			if (DesignerHost == null || !ContentsVisible) return NoItems;

			_structureRoot.Tag = PageReport.Report;
			_outlineRoot.Children = WrapComponent(PageReport.Report).Children;

			_imagesRoot.Children = CreateEmbeddedImagesSubtree(PageReport.Report);
			_styleSheetsRoot.Children = CreateEmbeddedStyleSheetsSubtree(PageReport.Report);
			RebuildDataSourcesSubtree();
			_commonValuesRoot.Children = CreateCommonValuesSubtree();
			_parametersRoot.Children = CreateParametersSubtree();
			_slicersRoot.Children = CreateSlicersSubtree();
			// Optional roots are chosen by visibility flags and the nulls are filtered out. The
			// outline, images and style sheets always appear, and every root keeps this fixed
			// order.
			_structureRoot.Children = new[] { _outlineRoot,
			VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields) ? _dataSourcesRoot : null,
			VisibleNodes.HasFlag(ReportExplorerNodes.Parameters) ? _parametersRoot : null,
			SlicersNodeVisible ? _slicersRoot : null,
			_imagesRoot, _styleSheetsRoot,
			VisibleNodes.HasFlag(ReportExplorerNodes.CommonValues) ? _commonValuesRoot : null }.Where(x => x != null).ToArray();

			return new[] { _structureRoot };
		}

		internal void RebuildDataSourcesSubtree()
		{
			_dataSourcesRoot.Children = CreateDataSourcesSubtree(PageReport.Report);
		}

		/// <summary>
		/// Builds one draggable node per child of the Globals expression node in the bundled
		/// expression list. The caption becomes the label. The text of the value element, prefixed
		/// with =, becomes the expression, or an empty expression when there is no value element.
		/// </summary>
		private IEnumerable<ExplorerItem> CreateCommonValuesSubtree()
		{
			var sourceExpressions = new XmlDocument();
			// DTD processing is prohibited and no resolver is set while the bundled XML is read.
			var settings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
			using (var reader = XmlReader.Create(new StringReader(CommonResources.ExpressionFields), settings))
				sourceExpressions.Load(reader);
			return sourceExpressions.DocumentElement
				 .SelectSingleNode("expressionNode[@name='Globals']")
				 .SelectSingleNode("nodes")
				 .Cast<XmlNode>()
				 .Select(node => new { node, globalName = node.Attributes["caption"].Value })
				 .Select(a => new { a, value = a.node.SelectSingleNode("value") })
				 .Select(a => new { a, globalValue = a.value == null ? ExpressionInfo.FromString(string.Empty) : ExpressionInfo.FromString("=" + a.value.InnerText) })
				 .Select(a => CreateDraggableTreeNode(a.globalValue, a.a.a.globalName, CommonValuesNodeImage.MakeTransparentCopy()))
				 .ToList();
		}

		/// <summary>
		/// Theme images come first, then embedded images. Union merges the two lists and skips any
		/// item equal to one already taken.
		/// </summary>
		private IEnumerable<ExplorerItem> CreateEmbeddedImagesSubtree(Report report)
		{
			var themeImages = GetService<ITheme>("Expected to have access to the Theme service")
				.Theme.Images.Select(img =>
					CreateExplorerItem(img.Name, NoItems, img, true, CommonResources.ThemeImage.ToBitmap()));

			var embeddedImages = report.EmbeddedImages
				.Select(img => CreateExplorerItem(img.Name, NoItems, img, true, EmbededImageNodeImage));

			return themeImages.Union(embeddedImages).Cast<ExplorerItem>().ToList().AsReadOnly();
		}

		private IEnumerable<ExplorerItem> CreateEmbeddedStyleSheetsSubtree(Report report)
		{
			return report.EmbeddedStyleSheets
				.Select(styleSheet =>
				{
					var node = CreateExplorerItem(styleSheet.Name, NoItems, styleSheet, false,
						EmbeddedStyleSheetNodeImage);
					node.AutoExpand = true;
					return node;
				})
				.Cast<ExplorerItem>()
				.ToList()
				.AsReadOnly();
		}

		private IEnumerable<ExplorerItem> CreateDataSourcesSubtree(Report report)
		{
			return report.DataSources.Cast<DataSource>()
				.Select(item => WrapDataSource(item))
				.Cast<ExplorerItem>()
				.ToList()
				.AsReadOnly();
		}

		/// <summary>
		/// A data source without a reference is local. With a reference, it is valid only if the
		/// shared source loads and has a non-empty name. The icon follows that split: local, shared
		/// or invalid shared. The node's valid flag also holds when a shared source loaded with an
		/// empty name.
		/// </summary>
		private ExplorerItem WrapDataSource(DataSource dataSource)
		{
			var reference = dataSource.DataSourceReference;
			var sharedDataSource = LoadSharedDataSource(ServiceProvider, reference, out _);
			var valid = string.IsNullOrEmpty(reference) || !string.IsNullOrEmpty(sharedDataSource?.Name);

			var img = string.IsNullOrEmpty(reference)
				? DataSourceNodeImage
				: valid
					? SharedDataSourceNodeImage
					: SharedDataSourceInvalidNodeImage;

			// Data sets are attached to this source by matching their query's data source name
			// against the source's name.
			var dataSets = Report.DataSets.Cast<IDataSet>().Where(ds => ds.Query.DataSourceName == dataSource.Name);

			var node = CreateExplorerItem(dataSource.Name, WrapDataSets(dataSource, dataSets), dataSource, valid: valid || sharedDataSource != null, image: img);
			node.AutoExpand = true; // notify user that the report contains some data from the start
			return node;
		}

		private IEnumerable<ExplorerItem> WrapDataSets(DataSource dataSource, IEnumerable<IDataSet> dataSets)
		{
			return dataSets.Select(item => WrapDataSet(dataSource, item))
				.Cast<ExplorerItem>()
				.ToList()
				.AsReadOnly();
		}

		#region DvChart
		/// <summary>
		/// Chart nodes are ordered header, plot area, plots, footer. Each part is added only when
		/// the designer exposes it.
		/// </summary>
		private IEnumerable<ExplorerItem> CreateDvChartSubtree(DvChartDesigner designer)
		{
			var nodes = new List<ExplorerItem>();

			// Header
			if (designer.Header != null) nodes.Add(WrapHeaderFooterFromDvChart(designer.Header, CommonResources.DvChartHeader, DvChartHeaderNodeImage));

			// PlotArea
			if (designer.PlotArea != null) nodes.Add(WrapPlotAreaFromDvChart(designer.PlotArea));

			// Plots
			var plotCollection = designer.Plots;
			if (plotCollection != null) nodes.AddRange(WrapPlotCollectionFromDvChart(plotCollection));

			// Footer
			if (designer.Footer != null) nodes.Add(WrapHeaderFooterFromDvChart(designer.Footer, CommonResources.DvChartFooter, DvChartFooterNodeImage));

			return nodes.ToList().AsReadOnly();
		}

		private ExplorerItem WrapHeaderFooterFromDvChart(HeaderFooterDesigner designer, string label, System.Drawing.Image image)
		{
			return CreateExplorerItem(label, NoItems, designer, false, image);
		}

		/// <summary>
		/// Axis nodes become the plot area's children, and the plot area auto-expands only when it
		/// has at least one axis.
		/// </summary>
		private ExplorerItem WrapPlotAreaFromDvChart(PlotAreaDesigner designer)
		{
			var children = new List<ExplorerItem>();

			// Axes
			var axesCollection = designer.Axes.ToList();
			if (axesCollection != null && axesCollection.Any()) children.AddRange(WrapAxisCollectionFromDvChart(axesCollection));

			var node = CreateExplorerItem(CommonResources.DvChartPlotArea, children, designer, true, DvChartPlotAreaNodeImage);
			node.AutoExpand = children.Any();
			return node;
		}

		/// <summary>
		/// The projection is lazy; the caller's AddRange enumerates it.
		/// </summary>
		private IEnumerable<ExplorerItem> WrapAxisCollectionFromDvChart(IEnumerable<AxisDesigner> designers)
		{
			return designers.Select(item => WrapAxisFromDvChart(item));
		}

		private ExplorerItem WrapAxisFromDvChart(AxisDesigner axis)
		{
			return CreateExplorerItem(axis.GetDisplayName(), NoItems, axis, false, DvChartAxisNodeImage);
		}

		/// <summary>
		/// Wraps each legend series designer as a leaf node labelled with its display name.
		/// </summary>
		private IEnumerable<ExplorerItem> WrapLegendCollectionFromDvChart(IEnumerable<LegendSeriesDesigner> designers)
		{
			return designers.Select(item => WrapLegendFromDvChart(item));
		}

		private ExplorerItem WrapLegendFromDvChart(LegendSeriesDesigner legend)
		{
			return CreateExplorerItem(legend.GetDisplayName(), NoItems, legend, false, DvChartLegendNodeImage);
		}
		#endregion
	}
}
