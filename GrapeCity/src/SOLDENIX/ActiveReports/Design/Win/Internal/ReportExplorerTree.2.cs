/*
 * Keeps the report explorer's tree in step with the designer by subscribing to the notification,
 * selection, transaction, tab and undo services and turning component add and remove events into
 * edits of tree nodes. While a designer transaction or batch mode is active, edits are queued
 * through EnqueueUpdateAction under a string key; when the host's transaction closes, the commit
 * flag is recorded and FlushActions is called. Outside a transaction the same edits are applied at
 * once. CreateTree builds the whole tree from the report: fixed root nodes (outline, data sources,
 * parameters, slicers, images, style sheets, common values) are filled and the visible ones are
 * hung under _structureRoot. Node child lists are replaced with new collections rather than edited
 * in place.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ReportExplorerTree : ExplorerModelBase
    {
		/// <summary>
		/// Each service is optional and a null one is skipped; UnsubscribeEvents detaches the same
		/// handlers, so a handler added here must also be removed there.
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

		private void TabPagesServiceOnTabClicked(object sender, EventArgs e)
		{
			// Clicking a section tab makes that section active on the report definition designer
			// and replaces the designer selection with the current section; an index at or past
			// the section count does nothing.
			if (sender is ReportSectionTabController control && PageReport.Report.ReportSections.Count > control.SelectedTabIndex)
			{
				if (control.SelectedTabIndex >= PageReport.Report.ReportSections.Count)
					return;
				var designer = ReportDesignHelpers.GetReportDefinitionDesigner(PageReport.Report);
				designer.ActiveSectionIndex = control.SelectedTabIndex;
				designer.ReportDesigner.SelectionService.SetSelectedComponents(new object[] { designer.CurrentReportSection }, SelectionTypes.Replace);
			}
		}

		private void SelectedTabIndexChangedHandler(object sender, EventArgs e)
		{
			// Tab changes are acted on only while a transaction runs, and only when a fixed-page
			// designer exists; the active page is then selected in the explorer.
			if (IsTransactionRunning)
			{
				var designer = ReportDesignHelpers.GetFplDesigner(PageReport.Report, DesignerHost);
				if (designer == null)
					return;
				SelectActivePageDescriptor(designer.ActivePageDescriptor);
			}
		}

		/// <summary>
		/// Exposes the private selection step so it can be called directly from tests.
		/// </summary>
		internal void TestSelectActivePageDescriptor(PageDescriptor pageDescriptor)
		{
			SelectActivePageDescriptor(pageDescriptor);
		}

		private void SelectActivePageDescriptor(PageDescriptor pageDescriptor)
		{
			if (pageDescriptor == null)
				return;
			// Page nodes are found by breadth-first search under the outline root, matching the
			// node whose tag is the descriptor's Page; no match leaves the selection unchanged.
			var treeNode = ExplorerModelBase.BreadthFirstFind(_outlineRoot.Children, pageDescriptor.Page);
			if (treeNode == null)
				return;

			// The flag is raised only while this selection change is made and reported, so code
			// that checks it can tell the change came from the explorer.
			_ignoreDesignerSelectionChange = true;
			SelectedItem = treeNode;
			RaiseSelectionChangedEvent();
			_ignoreDesignerSelectionChange = false;
		}

		private void HostTransactionClosedHandler(object sender, DesignerTransactionCloseEventArgs e)
		{
			// The commit result is stored before FlushActions so it is current while the queued
			// actions run.
			LastTransactionCommitted = e.TransactionCommitted;
			FlushActions();
		}

		private bool LastTransactionCommitted { get; set; }

		private void OnComponentRemovedHandler(object o, ComponentEventArgs e)
		{
			// Removing the Report itself from the host is ignored, as are removals during a
			// fixed-page undo.
			var designerHost = o as IDesignerHost;
			if (designerHost != null && e.Component is Report)
				return;

			if (IsFixedPageUndoInProgress())
				return;

			var component = e.Component;
			// True only for a page header or footer removed at the host level; these nodes hang
			// under the outline root or a section node rather than under their component's parent.
			var section = o is IDesignerHost && e.Component is PageHeaderFooter;

			// Queued path: headers and footers queue a removal, fixed-page components queue a page
			// refresh, a ReportSection queues its own removal, and other components refresh their
			// section when that section has a node or else queue a plain removal.
			if (IsTransactionRunning || _batchMode)
			{
				if (section)
					EnqueueSectionRemoval(e.Component as PageHeaderFooter);
				else if (ReportDesignHelpers.IsFplReport(component))
					EnqueuePageUpdate(component);
				else
				{
					if (component is ReportSection)
						EnqueueGenericRemove(component);
					var reportSection = ReportDesignHelpers.GetSection(component);
					if (reportSection != null && FindElementByTag(reportSection) != null)
						EnqueueSectionUpdate(component);
					else
						EnqueueGenericRemove(component);
				}
				return;
			}

			// Immediate path: the removed component's node is filtered out of the outline root for
			// headers and footers, or out of the node tagged with the sender otherwise.
			var item = section ? _outlineRoot : ExplorerModelBase.BreadthFirstFind(_structureRoot.Children, o);
			if (item != null)
				item.Children = item.Children.Where(x => x.Tag != e.Component).ToList().AsReadOnly();
		}

		private void OnComponentAddedHandler(object o, ComponentEventArgs e)
		{
			if (IsFixedPageUndoInProgress())
				return;

			// Fixed pages are not added here; their nodes come from page refreshes instead.
			if (e.Component is FixedPage)
				return;

			// At the host level a new ReportSection is inserted into the outline, and of all
			// host-level adds only a BandedList custom report item goes on to the steps below.
			if (o is IDesignerHost)
			{
				if (e.Component is ReportSection reportSection)
					ReportSectionAdd(reportSection);
				if ((e.Component as CustomReportItem)?.Type != "BandedList")
					return;
			}

			if (e.Component is ReportItem explorerItem)
			{
				// Items placed inside a table cell or a Tablix get no node of their own.
				if (explorerItem.Parent is TableCell || explorerItem.Parent is Tablix)
					return;
			}

			var component = e.Component;

			// Same split as removal: fixed-page components refresh their page, items in a section
			// that has a node refresh that section, and anything else is appended under its
			// parent's node.
			if (IsTransactionRunning || _batchMode)
			{
				if (ReportDesignHelpers.IsFplReport(e.Component))
					EnqueuePageUpdate(e.Component);
				else
				{
					var reportSection = ReportDesignHelpers.GetSection(component);
					if (reportSection != null && FindElementByTag(reportSection) != null)
						EnqueueSectionUpdate(component);
					else
						EnqueueGenericAdd(o, component as ReportItem);
				}
				return;
			}

			if (ReportDesignHelpers.IsFplReport(e.Component))
				UpdatePage(e.Component);
			else
			{
				var section = ReportDesignHelpers.GetSection(component);
				if (section != null && FindElementByTag(section) != null)
					UpdateSection(section);
				else
					GenericAdd(o, component as ReportItem);
			}
		}

		private void EnqueueGenericAdd(object parent, ReportItem child)
		{
			if (child == null)
				return;
			// The key joins the string forms of parent and child, so the queued action is tied to
			// that pair.
			EnqueueUpdateAction(parent.ToString() + child.ToString(), () => GenericAdd(parent, child));
		}

		private void GenericAdd(object parent, ReportItem child)
		{
			if (child == null)
				return;
			// Nothing is added when the parent has no node; the child wrapper is appended after
			// the existing children.
			var parentNode = FindElementByTag(parent);
			if (parentNode == null)
				return;
			// For a fixed-page Body, the body's node is dropped from its page node and the child
			// is appended to the page node instead; for example a page node holding [Body] ends up
			// holding [newItem].
			parentNode = TransactionGuard(parentNode, parent);
			if (parentNode != null)
			{
				var childCollection = new List<ITreeViewItem>(parentNode.Children);
				childCollection.Add(WrapComponent(child));
				parentNode.Children = childCollection.AsReadOnly();
			}
		}

		private void EnqueueGenericRemove(IComponent component)
		{
			var explorerItem = FindElementByTag(component);
			if (explorerItem == null)
				return;
			// The parent node is captured when the removal is queued, so GenericRemove gets the
			// parent the node had then, even if the tree changes before the flush.
			var savedParent = explorerItem.Parent;
			EnqueueUpdateAction(component.ToString(), () => GenericRemove(component, savedParent));
		}

		private void EnqueuePageUpdate(IComponent component)
		{
			// Components placed directly on a Page are skipped here.
			if (component is ReportComponent reportComponent && reportComponent.Parent is Page)
				return;

			var page = ReportDesignHelpers.GetPage(component);
			if (page == null)
				return;
			var fixedPage = page.Parent as FixedPage;
			if (fixedPage == null)
				return;
			// The key is built from the page's position in the fixed page, so the third page gives
			// "Page2" and several changes on one page share a key.
			var name = string.Format("Page{0}", fixedPage.Pages.IndexOf(page as Page));
			EnqueueUpdateAction(name, () => UpdatePage(component), isIndexOf: true, checkForParentRemoval: true);
		}

		private void UpdatePage(IComponent component)
		{
			var page = ReportDesignHelpers.GetPage(component);
			var fpg = page.Parent as FixedPage;
			if (fpg == null)
				return;
			var designer = DesignerHost.GetDesigner(fpg) as FixedPageDesigner;
			// Only the page the fixed-page designer is showing is refreshed; changes on other
			// pages leave their nodes as they are.
			if (designer == null || designer.ActivePage != page)
				return;

			var node = ExplorerModelBase.BreadthFirstFind(_structureRoot.Children, page);
			if (node != null)
				UpdateDescendants(node, WrapComponent(page).Children.Cast<ExplorerNode>());
		}

		private void ReportSectionAdd(ReportSection reportSection)
		{
			// The node goes in at the section's index in Report.ReportSections; for example a new
			// section at index 1 with outline [A, C] gives [A, new, C].
			var index = Report.ReportSections.IndexOf(reportSection);
			var treeNode = WrapComponent(reportSection);
			var childCollection = _outlineRoot.Children.ToList();
			childCollection.Insert(index, treeNode);
			_outlineRoot.Children = childCollection;
		}

		private void EnqueueSectionUpdate(IComponent component)
		{
			// The key is the section's name, and the refresh rewraps the whole section rather than
			// a single item.
			var section = ReportDesignHelpers.GetSection(component);
			EnqueueUpdateAction(ReportDesignHelpers.GetSectionName(section), () => UpdateSection(section), isIndexOf: true, checkForParentRemoval: true);
		}

		private void UpdateSection(ReportComponent section)
		{
			var node = ExplorerModelBase.BreadthFirstFind(_structureRoot.Children, section);
			// The section node keeps its identity; only its children are replaced with those of a
			// freshly wrapped section.
			if (node != null)
				node.Children = WrapComponent(section).Children;
		}

		private void EnqueueSectionRemoval(PageHeaderFooter section)
		{
			EnqueueUpdateAction(ReportDesignHelpers.GetSectionName(section), () =>
			{
				// The node lookup runs when the action runs, not when it is queued; if the
				// section's grandparent has no node, the outline root is filtered instead.
				var sectionParent = FindElementByTag(section.Parent.Parent) ?? _outlineRoot;
				sectionParent.Children = sectionParent.Children.Where(x => x.Tag != section).ToList().AsReadOnly();
			});
		}

		/// <summary>
		/// Leaves the node unchanged unless the parent instance is a fixed-page Body with a parent
		/// node; then the body node is taken out of that parent and the parent is returned as the
		/// new insertion point.
		/// </summary>
		private static ExplorerNode TransactionGuard(ExplorerNode node, object parentInstance)
		{
			if (node == null)
				return null;
			var body = parentInstance as Body;
			if (body == null || !ReportDesignHelpers.IsFplReport(body))
				return node;
			var pageRoot = node.Parent as ExplorerNode;
			if (pageRoot == null)
				return node;

			pageRoot.Children = pageRoot.Children.Where(x => x != node);
			return pageRoot;
		}


		/// <summary>
		/// Detaches every handler attached by SubscribeEvents, with the same null checks.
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
		private GrapeCity.ActiveReports.PageReport PageReport { get; set; }

		private IEnumerable<ITreeViewItem> CreateTree()
		{
			// Without a designer host, or while contents are hidden, the tree is empty.
			if (DesignerHost == null || !ContentsVisible)
				return NoItems;

			// Every subtree is rebuilt from the report before the root's child list is assembled.
			_structureRoot.Tag = PageReport.Report;
			_outlineRoot.Children = WrapComponent(PageReport.Report).Children;
			_imagesRoot.Children = CreateEmbeddedImagesSubtree(PageReport.Report);
			_styleSheetsRoot.Children = CreateEmbeddedStyleSheetsSubtree(PageReport.Report);
			RebuildDataSourcesSubtree();
			_commonValuesRoot.Children = CreateCommonValuesSubtree();
			_parametersRoot.Children = CreateParametersSubtree();
			_slicersRoot.Children = CreateSlicersSubtree();

			// The order of the roots is fixed; data sources, parameters and common values depend
			// on VisibleNodes flags, slicers on SlicersNodeVisible, and nulls are dropped, while
			// outline, images and style sheets are always present.
			_structureRoot.Children = new[]
				{
					_outlineRoot,
					VisibleNodes.HasFlag(GrapeCity.ActiveReports.Design.ReportExplorerNodes.DataSourceAndFields) ?  _dataSourcesRoot : null,
					VisibleNodes.HasFlag(GrapeCity.ActiveReports.Design.ReportExplorerNodes.Parameters) ?  _parametersRoot : null,
					SlicersNodeVisible ? _slicersRoot : null,
					_imagesRoot,
					_styleSheetsRoot,
					VisibleNodes.HasFlag(GrapeCity.ActiveReports.Design.ReportExplorerNodes.CommonValues) ? _commonValuesRoot : null
				}
				.Where(a => a != null).ToArray();

			return new ITreeViewItem[] { _structureRoot };
		}

		/// <summary>
		/// Internal so the data source nodes can be rebuilt alone without rebuilding the rest of
		/// the tree.
		/// </summary>
		internal void RebuildDataSourcesSubtree()
        {
			_dataSourcesRoot.Children = CreateDataSourcesSubtree(PageReport.Report);
		}



		private IEnumerable<ITreeViewItem> CreateCommonValuesSubtree()
		{
			// The globals list comes from the ExpressionFields XML resource: each entry under the
			// Globals expressionNode supplies a caption and an optional value.
			var globals = new XmlDocument();
			using (var reader = new XmlTextReader(new StringReader(CommonResources.ExpressionFields)))
				globals.Load(reader);

			// A value text X becomes the expression "=X", and an entry without a value gets an
			// empty expression; each becomes a draggable node named by its caption.
			return globals.DocumentElement.SelectSingleNode("expressionNode[@name='Globals']").SelectSingleNode("nodes").Cast<XmlNode>()
				.Select(a => new { node = a, caption = a.Attributes["caption"].Value })
				.Select(a => new { node = a, value = a.node.SelectSingleNode("value") })
				.Select(a => new
				{
					globalValue = a.value == null ? ExpressionInfo.FromString(string.Empty) : ExpressionInfo.FromString("=" + a.value.InnerText),
					globalName = a.node.caption
				})
				.Select(a => CreateDraggableTreeNode(a.globalValue, a.globalName, CommonValuesNodeImage.MakeTransparentCopy()))
				.ToList();
		}

		private IEnumerable<ITreeViewItem> CreateEmbeddedImagesSubtree(Report report)
		{
			// The theme service is required; theme images are listed first, followed by the
			// report's embedded images.
			var themeImages = GetService<ITheme>("Expected to have access to the Theme service")
				.Theme.Images.Select(image => CreateExplorerItem(image.Name, NoItems, image, true, CommonResources.ThemeImage.ToBitmap(), true));
			var userImages = report.EmbeddedImages.Select(image => CreateExplorerItem(image.Name, NoItems, image, true, EmbededImageNodeImage, true));
			var allImages = themeImages.Union(userImages);
			return allImages.Cast<ITreeViewItem>().ToList().AsReadOnly();
		}

		private IEnumerable<ITreeViewItem> CreateEmbeddedStyleSheetsSubtree(Report report)
		{
			return report.EmbeddedStyleSheets.Select(sheet =>
			{
				// Style sheet nodes carry no children and are set to expand automatically.
				var item = CreateExplorerItem(sheet.Name, NoItems, sheet, false, EmbeddedStyleSheetNodeImage, true);
				item.AutoExpand = true;
				return item;
			}).Cast<ITreeViewItem>().ToList().AsReadOnly();
		}

		private IEnumerable<ITreeViewItem> CreateDataSourcesSubtree(Report report)
		{
			// One node is made per data source, in report order, each holding its data sets.
			return report.DataSources.Cast<DataSource>().Select(dataSource => (ITreeViewItem)WrapDataSource(dataSource)).ToList().AsReadOnly();
		}

		private ITreeViewItem WrapDataSource(DataSource dataSource)
		{
			var reference = dataSource.DataSourceReference;
			// A source with no reference gets the plain image; a reference that resolves to a
			// named shared source gets the shared image; any other reference gets the invalid
			// image.
			var sharedDataSource = LoadSharedDataSource(ServiceProvider, reference, out var _);
			var finded = string.IsNullOrEmpty(reference) || !string.IsNullOrEmpty(sharedDataSource?.Name);
			var imageSource = string.IsNullOrEmpty(reference) ? DataSourceNodeImage : finded ? SharedDataSourceNodeImage : SharedDataSourceInvalidNodeImage;
			// The children are the data sets whose query names this data source.
			var lowdataSets = Report.DataSets.Cast<IDataSet>()
				.Where(ds => ds.Query.DataSourceName == dataSource.Name);
			var item = CreateExplorerItem(
				dataSource.Name,
				WrapDataSets(dataSource, lowdataSets),
				dataSource,
				false,
				imageSource.MakeTransparentCopy(),
				finded || sharedDataSource != null);
			item.AutoExpand = true;
			return item;
		}

		private IEnumerable<ITreeViewItem> WrapDataSets(DataSource parent, IEnumerable<IDataSet> dataSets)
		{
			return dataSets.Select(ds => WrapDataSet(parent, ds)).ToList().AsReadOnly();
		}

		/// <summary>
		/// Chart parts are listed in a fixed order: header, plot area, plots, global legend,
		/// footer; parts the designer lacks are skipped.
		/// </summary>
		private IEnumerable<ITreeViewItem> CreateDvChartSubtree(DvChartDesigner designer)
		{
			var result = new List<ITreeViewItem>();

			if (designer.Header != null)
				result.Add(WrapHeaderFooterFromDvChart(designer.Header, CommonResources.DvChartHeader, DvChartHeaderNodeImage));

			if (designer.PlotArea != null)
				result.Add(WrapPlotAreaFromDvChart(designer.PlotArea));

			var plots = designer.Plots.ToList();
			if (plots?.Any() == true)
				result.AddRange(WrapPlotCollectionFromDvChart(plots));

			if (designer.GlobalLegend != null)
				result.Add(WrapGlobalLegendFromDvChart(designer.GlobalLegend));

			if (designer.Footer != null)
				result.Add(WrapHeaderFooterFromDvChart(designer.Footer, CommonResources.DvChartFooter, DvChartFooterNodeImage));

			return result.AsReadOnly();
		}

		private ITreeViewItem WrapHeaderFooterFromDvChart(HeaderFooterDesigner designer, string caption, System.Drawing.Image image)
		{
			return CreateExplorerItem(caption, NoItems, designer, false, image, true);
		}

		private ITreeViewItem WrapPlotAreaFromDvChart(PlotAreaDesigner designer)
		{
			// The plot area's children are its axes followed by its legends.
			var result = new List<ITreeViewItem>();

			var axes = designer.Axes.ToList();
			if (axes != null && axes.Any())
				result.AddRange(WrapAxisCollectionFromDvChart(axes));

			var legends = designer.Legends.ToList();
			if (legends != null && legends.Any())
				result.AddRange(WrapLegendCollectionFromDvChart(legends));

			var plotAreaResult = CreateExplorerItem(CommonResources.DvChartPlotArea, result, designer, true, DvChartPlotAreaNodeImage, true);
			// The plot area expands automatically only when it has at least one axis or legend.
			plotAreaResult.AutoExpand = result.Any();
			return plotAreaResult;
		}

		private IEnumerable<ITreeViewItem> WrapAxisCollectionFromDvChart(IEnumerable<AxisDesigner> collection)
		{
			return collection.Cast<AxisDesigner>().Select(designer => WrapAxisFromDvChart(designer))
				.ToList().AsReadOnly();
		}

		private ITreeViewItem WrapAxisFromDvChart(AxisDesigner designer)
		{
			// Axis nodes are captioned by the axis designer's display name and have no children.
			return CreateExplorerItem(designer.GetDisplayName(), NoItems, designer, false, DvChartAxisNodeImage, true);
		}
	}
}
