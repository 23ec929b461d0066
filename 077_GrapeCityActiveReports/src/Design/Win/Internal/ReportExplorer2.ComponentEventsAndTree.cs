/*
 * Keeps the report explorer tree in step with the designer. Add, remove, tab and transaction-close
 * handlers either patch tree nodes at once or, while a designer transaction or batch mode is
 * running, queue update actions under a string key; HostTransactionClosedHandler then calls
 * FlushActions. CreateTree builds the root structure from PageReport.Report, and some roots are
 * hidden by visibility flags. Data set nodes start busy, and their fields are filled on a thread
 * pool worker, or on the calling thread when the work item is not queued. Chart designers are
 * wrapped as header, plot area with axes and legends, plots, then footer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Image = System.Drawing.Image;
	using HeaderFooterDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.HeaderFooterDesigner;
	internal partial class ReportExplorer2 : ReportExplorerBase
	{
		/// <summary>
		/// Makes the clicked tab's section active on the report definition designer and replaces
		/// the designer selection with that section. Senders other than a
		/// ReportSectionTabController are ignored.
		/// </summary>
		private void TabPagesServiceOnTabClicked(object sender, EventArgs e)
		{
			var controller = sender as ReportSectionTabController;

			if (controller == null)
				return;

			// The tab index must be below the section count: with 2 sections, index 2 returns
			// without changing anything.
			if (PageReport.Report.ReportSections.Count <= controller.SelectedTabIndex)
				return;

			if (controller.SelectedTabIndex >= PageReport.Report.ReportSections.Count)
				return;

			var reportDesigner = DesignerUtilities.GetReportDefinitionDesigner(PageReport.Report);
			reportDesigner.ActiveSectionIndex = controller.SelectedTabIndex;

			var designer = reportDesigner.ReportDesigner;
			designer.SelectionService.SetSelectedComponents(new object[] { reportDesigner.CurrentReportSection }, SelectionTypes.Replace);
		}

		/// <summary>
		/// Acts only while a designer transaction is running. It then moves the tree selection to
		/// the FPL designer's active page, if there is such a designer.
		/// </summary>
		void SelectedTabIndexChangedHandler(object sender, EventArgs args)
		{
			if (!IsTransactionRunning)
				return;

			var designer = DesignerUtilities.GetFplDesigner(PageReport.Report, DesignerHost);
			if (designer == null)
				return;

			SelectActivePageDescriptor(designer.ActivePageDescriptor);
		}

		internal void TestSelectActivePageDescriptor(PageDescriptor pageDescriptor)
		{
			SelectActivePageDescriptor(pageDescriptor);
		}

		/// <summary>
		/// Searches the outline breadth-first for the node tagged with the descriptor's page. The
		/// flag is set only around assigning SelectedItem and raising the event, so it marks this
		/// selection change as one started here.
		/// </summary>
		private void SelectActivePageDescriptor(PageDescriptor pageDescriptor)
		{
			if (pageDescriptor == null)
				return;

			var pageItem = BreadthFirstFind(_outlineRoot.Children, pageDescriptor.Page);

			if (pageItem == null)
				return;

			_ignoreDesignerSelectionChange = true;
			SelectedItem = pageItem;
			RaiseSelectionChangedEvent();
			_ignoreDesignerSelectionChange = false;
		}

		private void HostTransactionClosedHandler(object sender, DesignerTransactionCloseEventArgs e)
		{
			// The commit flag is stored before FlushActions runs, so it describes this transaction
			// during the flush.
			LastTransactionCommitted = e.TransactionCommitted;
			FlushActions();
		}

		private bool LastTransactionCommitted { get; set; }
		/// <summary>
		/// Removing the Report itself from the host is ignored, and so is anything removed during a
		/// fixed-page undo. During a transaction or batch, work is queued. Otherwise the child
		/// tagged with the component is dropped directly from the matching node.
		/// </summary>
		private void OnComponentRemovedHandler(object sender, ComponentEventArgs ce)
		{
			if (sender is IDesignerHost && ce.Component is Report)
				return;
			if (IsFixedPageUndoInProgress())
				return;

			var component = ce.Component;
			var pageHeaderFooterDelete = sender is IDesignerHost && ce.Component is PageHeaderFooter;
			if (IsTransactionRunning || _batchMode)
			{
				if (pageHeaderFooterDelete)
				{
					EnqueueSectionRemoval(component as PageHeaderFooter);
					return;
				}

				if (DesignerUtilities.IsFplReport(component))
				{
					EnqueuePageUpdate(component);
					return;
				}

				// A ReportSection gets a generic removal queued and still reaches the section
				// check below, so it may end up with two queued actions.
				if (component is ReportSection)
					EnqueueGenericRemove(component);
				var section = DesignerUtilities.GetSection(component);
				if (section != null && FindElementByTag(section) != null)
				{
					EnqueueSectionUpdate(component);
					return;
				}
				EnqueueGenericRemove(component);
				return;
			}

			// Page header/footer removals filter the outline root's children. Other removals
			// filter the children of the node tagged with the sender. Only direct children are
			// filtered.
			var outlineItem = pageHeaderFooterDelete ? _outlineRoot
				: BreadthFirstFind(_structureRoot.Children, sender);

			if (outlineItem != null)
				outlineItem.Children = outlineItem.Children.Where(c => c.Tag != ce.Component).ToList().AsReadOnly();
		}

		/// <summary>
		/// FixedPage additions and fixed-page undo are ignored. From the host, a ReportSection is
		/// inserted at once even inside a transaction. Any other host-added component stops at the
		/// BandedList check. Items under a TableCell or Tablix are never added.
		/// </summary>
		private void OnComponentAddedHandler(object sender, ComponentEventArgs ce)
		{
			if (IsFixedPageUndoInProgress())
				return;
			if (ce.Component is FixedPage)
				return;

			if (sender is IDesignerHost)
			{
				if (ce.Component is ReportSection reportSection)
					ReportSectionAdd(reportSection);

				// For anything that is not a CustomReportItem, the null-conditional gives null,
				// which differs from "BandedList", so the handler returns.
				if ((ce.Component as CustomReportItem)?.Type != "BandedList")
					return;
			}

			if (ce.Component is ReportItem reportItem)
			{
				// Prevents to escape adding new element to TableCell.
				if (reportItem.Parent is TableCell || reportItem.Parent is Tablix) // used to prevent adding to Tablix
					return;
			}

			var component = ce.Component;
			if (IsTransactionRunning || _batchMode)
			{
				if (DesignerUtilities.IsFplReport(ce.Component))
				{
					EnqueuePageUpdate(ce.Component);
					return;
				}
				var section = DesignerUtilities.GetSection(component);
				if (section != null && FindElementByTag(section) != null)
				{
					EnqueueSectionUpdate(component);
					return;
				}

				EnqueueGenericAdd(sender, component as ReportItem);
				return;
			}

			// This immediate path mirrors the queued branches above: FPL page refresh, then
			// section refresh, then generic add.
			if (DesignerUtilities.IsFplReport(ce.Component))
			{
				UpdatePage(ce.Component);
				return;
			}

			var section2 = DesignerUtilities.GetSection(component);
			if (section2 != null && FindElementByTag(section2) != null)
			{
				UpdateSection((ReportComponent)section2);
				return;
			}

			GenericAdd(sender, component as ReportItem);
		}

		/// <summary>
		/// A null or non-ReportItem component queues nothing. The key joins the sender's and
		/// component's ToString values.
		/// </summary>
		private void EnqueueGenericAdd(object sender, ReportItem component)
		{
			if (component == null)
				return;
			EnqueueUpdateAction(sender.ToString() + component.ToString(),
				() => GenericAdd(sender, component));
		}

		/// <summary>
		/// Finds the node tagged with the sender and lets TransactionGuard possibly redirect it to
		/// its parent. It then appends the wrapped component last. A new list is built and assigned
		/// as read-only, so the old Children collection is not mutated.
		/// </summary>
		private void GenericAdd(object sender, ReportItem component)
		{
			if (component == null)
				return;

			var parent = FindElementByTag(sender);
			if (parent == null)
				return;

			parent = TransactionGuard(parent, sender);

			if (parent == null)
				return;

			var parentChildrenCollection = new List<ITreeNode>(parent.Children);
			parentChildrenCollection.Add(WrapComponent(component));
			parent.Children = parentChildrenCollection.AsReadOnly();
		}

		/// <summary>
		/// The node is found when the action is queued, not when it runs. If no node exists,
		/// nothing is queued. The action detaches the node from its parent and clears Tag and
		/// Parent, so the node no longer refers to the removed component.
		/// </summary>
		private void EnqueueGenericRemove(IComponent component)
		{
			var explItem = FindElementByTag(component);
			if (explItem == null)
				return;
			System.Action action;
			action = () =>
			{
				var parent = (ExplorerNode)explItem.Parent;
				List<ITreeNode> parentChildren;
				parentChildren = new List<ITreeNode>(parent.Children);
				parentChildren.Remove(explItem);
				parent.Children = parentChildren.AsReadOnly();
				explItem.Tag = null;
				explItem.Parent = null;
			};
			EnqueueUpdateAction(component.ToString(), action);
		}

		/// <summary>
		/// Components whose direct parent is a Page are skipped. The page must belong to a
		/// FixedPage. The key is built from the page's position, so the second page gives "Page1".
		/// </summary>
		private void EnqueuePageUpdate(IComponent component)
		{
			if (component is ReportComponent { Parent: Page })
				return;
			var page = DesignerUtilities.GetPage(component);
			if (page == null)
				return;
			if (!(page.Parent is FixedPage fixedPage))
				return;
			var pageName = string.Format("Page{0}", fixedPage.Pages.IndexOf(page as Page));
			EnqueueUpdateAction(pageName, () => UpdatePage(component), true, true);
		}

		/// <summary>
		/// Refreshes only when the page is the FixedPageDesigner's ActivePage; other pages are left
		/// as they are. A fresh wrapper of the page is built, and its children are merged into the
		/// existing node by UpdateDescendants.
		/// </summary>
		private void UpdatePage(IComponent component)
		{
			var page = DesignerUtilities.GetPage(component);
			if (!(page.Parent is FixedPage fixedPage))
				return;
			if (!(DesignerHost.GetDesigner(fixedPage) is FixedPageDesigner fixedPageDesigner) ||
				!ReferenceEquals(fixedPageDesigner.ActivePage, page))
				return;
			var pageItem = BreadthFirstFind(_structureRoot.Children, page);

			if (pageItem != null)
				UpdateDescendants(pageItem, WrapComponent(page).Children.Cast<ExplorerNode>());
		}

		/// <summary>
		/// Inserts the section node at the same index it has in Report.ReportSections, so the
		/// outline order matches. A section at index 1 of 3 becomes the second child.
		/// </summary>
		private void ReportSectionAdd(ReportSection section)
		{
			var index = Report.ReportSections.IndexOf(section);
			var sectionWrapper = WrapComponent(section);
			var children = _outlineRoot.Children.ToList();
			children.Insert(index, sectionWrapper);
			_outlineRoot.Children = children;
		}

		/// <summary>
		/// The section is resolved when the action is queued and captured by the action. The key is
		/// the section's name.
		/// </summary>
		private void EnqueueSectionUpdate(IComponent component)
		{
			var section = DesignerUtilities.GetSection(component);
			var sectionName = DesignerUtilities.GetSectionName(section);
			EnqueueUpdateAction(sectionName, () => UpdateSection((ReportComponent)section), true, true);
		}

		/// <summary>
		/// Replaces the section node's whole child list with the children of a fresh wrapper,
		/// rather than merging as UpdatePage does.
		/// </summary>
		private void UpdateSection(ReportComponent section)
		{
			var sectionItem = BreadthFirstFind(_structureRoot.Children, section);
			if (sectionItem != null)
				sectionItem.Children = WrapComponent(section).Children;
		}

		/// <summary>
		/// When the action runs, it uses the node tagged with the header/footer's grandparent, or
		/// the outline root if none is found. It removes only the direct child tagged with this
		/// section.
		/// </summary>
		private void EnqueueSectionRemoval(PageHeaderFooter section)
		{
			var sectionName = DesignerUtilities.GetSectionName(section);
			EnqueueUpdateAction(sectionName, () =>
						{
							var pageElement = FindElementByTag(section.Parent.Parent) ?? _outlineRoot;

							pageElement.Children = pageElement.Children.Where(c => c.Tag != section).ToList().AsReadOnly();
						});
		}

		/// <summary>
		/// For a Body sender in an FPL report, the node is removed from its parent's children and
		/// the parent is returned. GenericAdd then appends the new item at the parent level. For
		/// other senders, or a node without an ExplorerNode parent, the node is returned unchanged.
		/// </summary>
		private static ExplorerNode TransactionGuard(ExplorerNode node, object sender)
		{
			if (node == null)
				return null;

			if (!(sender is Body body) || !DesignerUtilities.IsFplReport(body))
				return node;

			if (!(node.Parent is ExplorerNode parent))
				return node;

			// The parent's children become a lazy Where sequence, which is evaluated whenever it
			// is enumerated.
			parent.Children =
				parent.Children.Where(n => !ReferenceEquals(n, node));

			return parent;
		}

		/// <summary>
		/// Detaches the handlers from the notification, selection, host, tab and undo services.
		/// Each service is null-checked first, so this works when some of them were never
		/// available.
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
				UndoService.Undone -= UndoneHandler;
				UndoService.UndoListChanged -= UndoListChangedHandler;
			}
		}

		private PageReport PageReport { get; set; }

		/// <summary>
		/// Returns NoItems when there is no designer host or the contents are hidden. Each subtree
		/// root is filled first. The structure root then takes them in a fixed order, and roots
		/// disabled by VisibleNodes or SlicersNodeVisible are dropped by the null filter. Outline,
		/// images and style sheets are always included.
		/// </summary>
		private IEnumerable<ITreeNode> CreateTree()
		{
			if (DesignerHost == null || !ContentsVisible)
				return NoItems;
			_structureRoot.Tag = PageReport.Report;
			_outlineRoot.Children = WrapComponent(PageReport.Report).Children;
			_imagesRoot.Children = CreateEmbeddedImagesSubtree(PageReport.Report);
			_styleSheetsRoot.Children = CreateEmbeddedStyleSheetsSubtree(PageReport.Report);
			RebuildDataSourcesSubtree();
			_commonValuesRoot.Children = CreateCommonValuesSubtree();
			_parametersRoot.Children = CreateParametersSubtree();
			_slicersRoot.Children = CreateSlicersSubtree();
			_structureRoot.Children = (new[]
				{
					_outlineRoot,
					VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields) ? _dataSourcesRoot : null,
					VisibleNodes.HasFlag(ReportExplorerNodes.Parameters) ? _parametersRoot : null,
					SlicersNodeVisible ? _slicersRoot : null,
					_imagesRoot,
					_styleSheetsRoot,
					VisibleNodes.HasFlag(ReportExplorerNodes.CommonValues) ? _commonValuesRoot : null
				}.Where(a => a != null).ToArray()
			);
			return new ITreeNode[] { _structureRoot };
		}

		internal void RebuildDataSourcesSubtree()
		{
			_dataSourcesRoot.Children = CreateDataSourcesSubtree(PageReport.Report);
		}

		/// <summary>
		/// Parses the ExpressionFields XML resource and takes the "nodes" children of the Globals
		/// expression node. Each caption becomes a label. The value text prefixed with "=" becomes
		/// the expression, so a value "X" gives "=X", and a missing value element gives an empty
		/// expression. Each node gets its own transparent copy of the image.
		/// </summary>
		private IEnumerable<ITreeNode> CreateCommonValuesSubtree()
		{
			var commonValues = new System.Xml.XmlDocument();
			using (var xmlReader = new System.Xml.XmlTextReader(new StringReader(CommonResources.ExpressionFields)))
				commonValues.Load(xmlReader);

			return
				(from value in
					from globalValue in commonValues.DocumentElement.SelectSingleNode("expressionNode[@name='Globals']")
									.SelectSingleNode("nodes").Cast<System.Xml.XmlNode>()
					let globalName = globalValue.Attributes["caption"].Value
					let selectSingleNode = globalValue.SelectSingleNode("value")
					select new { globalName, value = selectSingleNode }
				 let globalValue =
					value.value == null ? ExpressionInfo.FromString(string.Empty) : ExpressionInfo.FromString("=" + value.value.InnerText)
				 select new { globalName = value.globalName, globalValue }).Select(a => CreateDraggableTreeNode(a.globalValue, a.globalName, ImageHelper2.MakeTransparentCopy(CommonValuesNodeImage))).ToList<ITreeNode>();
		}

		/// <summary>
		/// Theme images come first, then the report's embedded images. Union also drops items that
		/// compare equal.
		/// </summary>
		private IEnumerable<ITreeNode> CreateEmbeddedImagesSubtree(Report report)
		{
			var themeImages = GetService<ITheme>("Expected to have access to the Theme service").Theme.Images
				.Select(d => CreateExplorerItem(d.Name, NoItems, d, true, CommonResources.ThemeImage.ToBitmap(), true));

			var reportImages = report.EmbeddedImages.Select(e => CreateExplorerItem(e.Name, NoItems, e, true, EmbededImageNodeImage, true));

			return themeImages.Union(reportImages).Cast<ITreeNode>().ToList().AsReadOnly();
		}

		/// <summary>
		/// Style sheet nodes are marked to expand automatically.
		/// </summary>
		private IEnumerable<ITreeNode> CreateEmbeddedStyleSheetsSubtree(Report report)
		{
			return report.EmbeddedStyleSheets.Select(e =>
			{
				var item = CreateExplorerItem(e.Name, NoItems, e, false, EmbeddedStyleSheetNodeImage, true);
				item.AutoExpand = true;
				return item;
			}).Cast<ITreeNode>().ToList().AsReadOnly();
		}

		private IEnumerable<ITreeNode> CreateDataSourcesSubtree(Report report)
		{
			return report.DataSources.Cast<DataSource>()
									 .Select(d => WrapDataSource(d))
									 .ToList()
									 .AsReadOnly();
		}

		/// <summary>
		/// Picks the icon as follows. With no reference, it is the plain data source image. With a
		/// reference and a loaded shared source with a non-empty name, it is the shared image;
		/// otherwise it is the invalid one. The last argument is still true when a shared source
		/// loaded but has an empty name. Data sets belong here when their query's DataSourceName
		/// equals this source's Name.
		/// </summary>
		private ITreeNode WrapDataSource(DataSource dataSource)
		{
			var referenceName = dataSource.DataSourceReference;
			var sharedDs = LoadSharedDataSource(ServiceProvider, referenceName, out _);
			var valid = string.IsNullOrEmpty(referenceName) || !string.IsNullOrEmpty(sharedDs?.Name);
			var icon = string.IsNullOrEmpty(referenceName)
				? DataSourceNodeImage
				: valid
					? SharedDataSourceNodeImage
					: SharedDataSourceInvalidNodeImage;

			var dataSets = Report.DataSets.Cast<IDataSet>().Where(d => d.Query.DataSourceName == dataSource.Name);
			var node = CreateExplorerItem(
				dataSource.Name,
				WrapDataSets(dataSource, dataSets),
				dataSource,
				false,
				ImageHelper2.MakeTransparentCopy(icon),
				valid || sharedDs != null);
			node.AutoExpand = true;
			return node;
		}

		private IEnumerable<ITreeNode> WrapDataSets(DataSource dataSource, IEnumerable<IDataSet> dataSets)
		{
			return dataSets.Select((d) => WrapDataSet(dataSource, d)).ToList().AsReadOnly();
		}

		/// <summary>
		/// Children keep the order header, plot area, plots, footer. Parts the designer returns as
		/// null are skipped.
		/// </summary>
		private IEnumerable<ITreeNode> CreateDvChartSubtree(DvChartDesigner dvChartDesigner)
		{
			List<ITreeNode> dvChartItems = new List<ITreeNode>();
			if (dvChartDesigner.Header != null)
			{
				dvChartItems.Add(WrapHeaderFooterFromDvChart(dvChartDesigner.Header, CommonResources.DvChartHeader, DvChartHeaderNodeImage));
			}

			if (dvChartDesigner.PlotArea != null)
			{
				dvChartItems.Add(WrapPlotAreaFromDvChart(dvChartDesigner.PlotArea));
			}

			var dvChartPlots = dvChartDesigner.Plots;
			if (dvChartPlots != null)
			{
				dvChartItems.AddRange(WrapPlotCollectionFromDvChart(dvChartPlots));
			}

			if (dvChartDesigner.Footer != null)
			{
				dvChartItems.Add(WrapHeaderFooterFromDvChart(dvChartDesigner.Footer, CommonResources.DvChartFooter, DvChartFooterNodeImage));
			}

			return dvChartItems.AsReadOnly();
		}

		private ITreeNode WrapHeaderFooterFromDvChart(HeaderFooterDesigner headerFooter, string headerFooterText, Image nodeImage)
		{
			return CreateExplorerItem(headerFooterText, NoItems, headerFooter, false, nodeImage, true);
		}

		/// <summary>
		/// Axes come before legends. The plot area node expands automatically only when it has at
		/// least one child.
		/// </summary>
		private ITreeNode WrapPlotAreaFromDvChart(PlotAreaDesigner plotArea)
		{
			List<ITreeNode> plotAreaChildrenNodes = new List<ITreeNode>();

			List<AxisDesigner> axesForPlot = plotArea.Axes.ToList();
			if (axesForPlot != null && axesForPlot.Any())
			{
				plotAreaChildrenNodes.AddRange(WrapAxisCollectionFromDvChart(axesForPlot));
			}

			// The DV model holds the legends in the plot area, beside the axes.
			if (plotArea.Legends != null && plotArea.Legends.Any())
			{
				plotAreaChildrenNodes.AddRange(WrapLegendCollectionFromDvChart(plotArea.Legends));
			}

			var frameItem = CreateExplorerItem(CommonResources.DvChartPlotArea, plotAreaChildrenNodes, plotArea,
				true, DvChartPlotAreaNodeImage, true);
			frameItem.AutoExpand = plotAreaChildrenNodes.Any();

			return frameItem;
		}

		/// <summary>
		/// The Select is deferred, so nodes are created when the caller enumerates it; AddRange
		/// does so at once.
		/// </summary>
		private IEnumerable<ITreeNode> WrapAxisCollectionFromDvChart(IEnumerable<AxisDesigner> axisCollection)
		{
			return axisCollection.Select(axis => WrapAxisFromDvChart(axis));
		}

		private ITreeNode WrapAxisFromDvChart(AxisDesigner axis)
		{
			return CreateExplorerItem(axis.GetDisplayName(), NoItems, axis, false, DvChartAxisNodeImage, true);
		}

		private IEnumerable<ITreeNode> WrapLegendCollectionFromDvChart(IEnumerable<LegendSeriesDesigner> legendCollection)
		{
			return legendCollection.Select(label => WrapLegendFromDvChart(label));
		}

		private ITreeNode WrapLegendFromDvChart(LegendSeriesDesigner legendItem)
		{
			return CreateExplorerItem(legendItem.GetDisplayName(), NoItems, legendItem, false, DvChartLegendNodeImage, true);
		}

		private IEnumerable<ITreeNode> WrapPlotCollectionFromDvChart(IEnumerable<PlotDesigner> plotCollection)
		{
			return plotCollection.Select(plot => WrapPlotFromDvChart(plot));
		}

		private ITreeNode WrapPlotFromDvChart(PlotDesigner plot)
		{
			return CreateExplorerItem(plot.GetDisplayName(), NoItems, plot, false, DvChartPlotNodeImage, true);
		}

		/// <summary>
		/// The test counter counts every wrap. The node is marked busy before fields are requested,
		/// because filling may finish later on another thread.
		/// </summary>
		private ITreeNode WrapDataSet(DataSource dataSource, IDataSet dataSet)
		{
			FOR_TESTS_ONLY_DataSetWrappingCount++;
			var node = CreateExplorerItem(dataSet.Name, NoItems, dataSet, true, ImageHelper2.MakeTransparentCopy(DataSetNodeImage), true);
			node.ShowBusyIndicator = true;
			AsyncPopulateFields(node, dataSource, dataSet);
			return node;
		}

		/// <summary>
		/// The caller's culture and UI culture are copied onto the worker, so field population
		/// there runs under the same cultures. Exceptions on the worker are swallowed. A
		/// NotSupportedException while queuing is also swallowed and leaves queued false. In that
		/// case, as when QueueUserWorkItem returns false, fields are filled synchronously on the
		/// calling thread.
		/// </summary>
		private void AsyncPopulateFields(ExplorerNode dataSetItem, DataSource dataSource, IDataSet dataSet)
		{
			var queued = false;

			try
			{
				var currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
				var currentUiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
				queued = System.Threading.ThreadPool.QueueUserWorkItem(
					state =>
					{
						System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
						System.Threading.Thread.CurrentThread.CurrentUICulture = currentUiCulture;
						try
						{
							PopulateFields(dataSetItem, dataSource, dataSet);
						}
						catch (Exception)
						{
							// The node is already filled from the cache and no longer busy.
						}
					});
			}
			catch (NotSupportedException)
			{
			}

			if (!queued)
				PopulateFields(dataSetItem, dataSource, dataSet);
		}
	}
}
