/*
 * Builds the report explorer's component tree and handles adding, removing and relinking data
 * sources and data sets. WrapComponent turns a component into an ExplorerNode and recurses through
 * WrapComponentContainerContent, which sends tablix, grid, page and report section containers to
 * their own helpers. It then relabels pages, body, header and footer, skips wrapper levels of
 * fixed-page and single-section reports, and hides protected items. AddDataSource and AddDataSet
 * add the object to the report, rebuild the data sources subtree, select the new node and open the
 * smart panel with data updates disabled. They then commit or roll back their ComponentUpdate
 * scopes according to LastTransactionCommitted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Image = System.Drawing.Image;
	internal partial class ReportExplorer2 : ReportExplorerBase
	{
		/// <summary>
		/// Asks the designer host for the grid's designer: a TablixDesigner yields cells from its
		/// report item, an IGridDesigner from its designer cells. Items without a Site are dropped,
		/// and any other designer gives NoItems.
		/// </summary>
		private IEnumerable<ITreeNode> WrapGridContent(DataRegion grid)
		{
			if (grid == null)
				return NoItems;

			IDesigner designer = DesignerHost.GetDesigner(grid);
			if (designer is TablixDesigner tablixDesigner)
				return tablixDesigner.ReportItem.GetCells()
						.Select(e => e.ReportItem)
						.Where(f => f != null && f.Site != null)
						.Select(WrapComponent)
						.ToArray();
			if (designer is IGridDesigner gridDesigner)
				return gridDesigner.Cells
						.Where(g => g != null)
						.Select(h => h.Designer.Component as ReportItem)
						.Where(i => i != null && i.Site != null)
						.Select(WrapComponent)
						.ToArray();

			return NoItems;
		}

		/// <summary>
		/// Unlike WrapGridContent, cell items are kept whether or not they are sited.
		/// </summary>
		private IEnumerable<ITreeNode> WrapTablixContent(Tablix tablix)
		{
			if (tablix == null)
				return NoItems;

			return tablix.GetCells()
					.Select(e => e.ReportItem)
					.Where(i => i != null)
					.Select(WrapComponent)
					.ToArray();
		}

		/// <summary>
		/// Under a FixedPageDesigner only the active page lists its contents, so other pages appear
		/// as leaf nodes; any other parent designer lists the page's components normally.
		/// </summary>
		private IEnumerable<ITreeNode> WrapComponentContainerContent(Page page)
		{
			if (DesignerHost.GetDesigner(page.Parent) is FixedPageDesigner fplDesigner && fplDesigner.ActivePage != page)
				return NoItems;
			return WrapGenericComponentContainerContent(page);
		}

		private IEnumerable<ITreeNode> WrapGenericComponentContainerContent(IReportComponentContainer
			componentContainer)
		{
			return componentContainer.Components.Cast<IReportComponent>().Select(WrapComponent)
					.ToArray();
		}

		/// <summary>
		/// Only the designer's current report section gets children, in the order header (if any),
		/// body, footer (if any).
		/// </summary>
		private IEnumerable<ITreeNode> WrapReportSectionContent(ReportSection reportSection)
		{
			if (DesignerUtilities.GetReportDefinitionDesigner(PageReport.Report).CurrentReportSection != reportSection)
				return NoItems;

			List<IReportComponent> componentsList = new List<IReportComponent>();
			if (reportSection.Page.PageHeader != null)
				componentsList.Add(reportSection.Page.PageHeader);
			componentsList.Add(reportSection.Body);
			if (reportSection.Page.PageFooter != null)
				componentsList.Add(reportSection.Page.PageFooter);
			return componentsList.Select(WrapComponent).ToArray();
		}

		/// <summary>
		/// Pattern cases are tested top to bottom, so a type matching several cases takes the
		/// first; unlisted containers list their components directly.
		/// </summary>
		private IEnumerable<ITreeNode> WrapComponentContainerContent(IReportComponentContainer
			componentContainer)
		{
			switch (componentContainer)
			{
				case Tablix tablix2:
					return WrapTablixContent(tablix2);

				case Matrix grid:
					return WrapGridContent(grid);

				case Table grid2:
					return WrapGridContent(grid2);

				case CustomReportItem component:
					return WrapComponentContainerContent(component);

				case Page page:
					return WrapComponentContainerContent(page);

				case ReportSection reportSection:
					return WrapReportSectionContent(reportSection);

				default:
					return WrapGenericComponentContainerContent(componentContainer);
			}
		}

		/// <summary>
		/// Children are built first, and several later steps replace or flatten them before the
		/// node is created.
		/// </summary>
		private ExplorerNode WrapComponent(IReportComponent component)
		{
			IEnumerable<ITreeNode> children = NoItems;

			if (component is IReportComponentContainer componentContainer)
				children = WrapComponentContainerContent(componentContainer);

			ReportItem reportItem = component as ReportItem;
			// Only report items get an image; EnsureImage substitutes the generic custom image
			// when the type resolver supplies none.
			Image image = reportItem != null ? EnsureImage(GetTypeImage(reportItem, TypeResolver)) : null;

			// Label fallback order is site name, then the report item's Name, then "(null) "
			// followed by the type name.
			string label = component.Site != null
				? component.Site.Name
				: (component as ReportItem == null
					? "(null) " + component.GetType()?.ToString()
					: ((ReportItem)component).Name);

			if (component is Page)
			{
				// Pages are numbered from 1 by their position in the parent's component list; the
				// third page, index 2, is labeled with 3.
				int pageIndex =
					((IReportComponentContainer)component.Parent).Components.Cast<IReportComponent>()
					.IndexOf(component);
				label = string.Format(CommonResources.PageNameFormat, pageIndex + 1);
				image = PageNodeImage;
			}

			// A chart's children come from its designer's subtree; without a DvChartDesigner the
			// container children stay.
			if (component is GrapeCity.ActiveReports.PageReportModel.DV.Chart)
			{
				DvChartDesigner designer = DesignerHost.GetDesigner(component) as DvChartDesigner;

				if (designer != null)
				{
					children = CreateDvChartSubtree(designer);
				}
			}

			// For a fixed-page report the Report, ReportSection, Body and FixedPage levels
			// collapse so the fixed page's children sit directly under the report. A missing body
			// or fixed page leaves the report with no children. Only the first ReportSection node
			// is examined.
			if (component is Report && DesignerUtilities.IsFplReport(component))
			{
				ITreeNode reportSectionNode = children
						.FirstOrDefault(o => o.Tag is ReportSection);
				if (reportSectionNode != null)
				{
					ITreeNode bodyNode = reportSectionNode.Children
							.FirstOrDefault(p => p.Tag is Body);
					if (bodyNode == null)
						children = NoItems;
					else
					{
						ITreeNode fplNode = bodyNode.Children.FirstOrDefault(q => q.Tag is FixedPage);
						if (fplNode == null)
							children = NoItems;
						else
							children = fplNode.Children;
					}
				}
			}

			// Outside multi-section and dashboard modes, any node whose children include a report
			// section node shows that section's children in its place.
			ReportDefinitionDesigner designRoot = DesignerUtilities.GetReportDefinitionDesigner(PageReport.Report);
			if (designRoot.Mode != DesignMode.MultiSection && designRoot.Mode != DesignMode.Dashboard)
			{
				ITreeNode reportSectionNode = children
						.FirstOrDefault(r => r.Tag is ReportSection);
				if (reportSectionNode != null)
				{
					children = reportSectionNode.Children;
				}
			}

			if (component is Body)
			{
				image = BodyNodeImage;
				label = CommonResources.BodyTitle;
			}

			// A header or footer counts as the header only when it is its parent page's
			// PageHeader; every other one is labeled as the footer.
			if (component is PageHeaderFooter headerFooter)
			{
				if ((headerFooter.Parent as ReportSectionPage).PageHeader == headerFooter)
				{
					image = PageHeaderNodeImage;
					label = CommonResources.HeaderTitle;
				}
				else
				{
					image = PageFooterNodeImage;
					label = CommonResources.FooterTitle;
				}
			}

			// Filtering runs after all flattening, so it applies to the final child list;
			// HideProtectedItems is lazy and ToArray below evaluates it.
			children = HideProtectedItems(children);
			ExplorerNode item = CreateExplorerItem(label, children.ToArray(), component, false, image, true);
			item.AutoExpand = true;
			return item;
		}

		/// <summary>
		/// Only nodes tagged with a ReportItem are tested; all other nodes pass through.
		/// </summary>
		private IEnumerable<ITreeNode> HideProtectedItems(IEnumerable<ITreeNode> nodes)
		{
			foreach (ITreeNode child in nodes)
			{
				if (child.Tag is ReportItem ri && IsComponentProtected(ri))
					continue;
				yield return child;
			}
		}

		private bool IsComponentProtected(IReportComponent item)
		{
			return DesignerUtilities.IsItemProtected(MasterContentService, item);
		}

		/// <summary>
		/// Returns a copy with magenta made transparent, or null when there is no resolver or no
		/// image for the type.
		/// </summary>
		protected virtual Image GetTypeImage(ReportItem component, DdrDesigner.Services.Infrastructure.TypeResolver resolver)
		{
			if (resolver == null)
				return null;
			Image orig = resolver.GetTypeImage(component);
			if (orig != null)
			{
				orig = ImageHelper2.MakeTransparentCopy(orig, Color.Magenta);
			}

			return orig;
		}

		private static Image EnsureImage(Image image)
		{
			if (image != null)
				return image;

			return ImageHelper2.MakeTransparentCopy(GrapeCity.ActiveReports.Design.Resources.ExplorerResources.custom);
		}

		/// <summary>
		/// Creates a childless node passing true where WrapComponent passes false.
		/// </summary>
		private ITreeNode CreateDraggableTreeNode(object tag, string name, Image image)
		{
			ExplorerNode node = CreateExplorerItem(name, NoItems, tag, true, image, true);
			node.AutoExpand = true;
			return node;
		}

		private bool IsDataSourcesRootNodeSelected => SelectedItem == _dataSourcesRoot;

		private bool IsDataSourceNodeSelected => SelectedItem != null && SelectedItem.Tag is DataSource;

		/// <summary>
		/// False when nothing is selected.
		/// </summary>
		private bool IsValid => SelectedItem?.Valid == true;

		private bool IsDataSetNodeSelected => SelectedItem != null && SelectedItem.Tag is DataSet;

		/// <summary>
		/// True only for a data set with at least one field.
		/// </summary>
		private bool IsValidDataRegionDataSetNodeSelected
		{
			get
			{
				return SelectedItem?.Tag is DataSet ds && ds.Fields.Any();
			}
		}

		private bool IsEmbeddedImagesRootNodeSelected => SelectedItem == _imagesRoot;

		private bool IsEmbeddedImageNodeSelected => SelectedItem != null && SelectedItem.Tag is EmbeddedImage;

		private bool IsReportParametersRootNodeSelected => SelectedItem == _parametersRoot;

		private bool IsReportParameterNodeSelected => SelectedItem != null && SelectedItem.Tag is ReportParameter;

		private bool IsReportSlicersRootNodeSelected => SelectedItem == _slicersRoot;

		private bool IsReportSlicerNodeSelected => SelectedItem != null && SelectedItem.Tag is ReportSlicer;

		private bool IsEmbeddedStyleSheetsRootNodeSelected => SelectedItem == _styleSheetsRoot;

		private bool IsEmbeddedStyleSheetNodeSelected => SelectedItem != null && SelectedItem.Tag is EmbeddedStyleSheet;

		/// <summary>
		/// Escapes "/" as "//" before "~" as "/~" in both parts, then joins them with "~". Swapping
		/// the order would double the slashes added for "~". Example: "a~b" and "c" give "a/~b~c".
		/// </summary>
		private static string GetUniqueKey(string summaryKey, string item)
		{
			return summaryKey.Replace("/", "//").Replace("~", "/~") + "~" + item.Replace("/", "//").Replace("~", "/~");
		}

		private void OpenSmartPanel()
		{
			var svc = GetService<DdrDesigner.Services.UI.DesignerActionUIService>("Unable to retrieve DesignerActionUIService");
			svc.ShowUI(new SmartPanelActions(this));
		}

		/// <summary>
		/// Rebuilds every root from scratch rather than patching the existing tree.
		/// </summary>
		protected override void OnContentsVisibilityChanged()
		{
			RaiseContentsVisibleChangedEvent();
			Roots = CreateTree();
			Refresh();
		}

		/// <summary>
		/// Strips the parameters, data sources and common values roots, then reinserts each enabled
		/// one at position 2 through InsertOrAppend, so the order of these calls decides their
		/// relative order.
		/// </summary>
		protected override void OnNodesVisibilityChanged()
		{
			if (!ContentsVisible)
				return;

			_structureRoot.Children = _structureRoot.Children.Where(a => !(RootTag.Parameters.Equals(a.Tag))).ToArray();
			_structureRoot.Children = _structureRoot.Children.Where(a => !(RootTag.DataSources.Equals(a.Tag))).ToArray();
			_structureRoot.Children = _structureRoot.Children.Where(a => !(RootTag.CommonValues.Equals(a.Tag))).ToArray();

			if (VisibleNodes.HasFlag(ReportExplorerNodes.Parameters))
				_structureRoot.Children = _structureRoot.Children.InsertOrAppend(_parametersRoot, 2).ToArray();

			if (VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields))
				_structureRoot.Children = _structureRoot.Children.InsertOrAppend(_dataSourcesRoot, 2).ToArray();

			if(VisibleNodes.HasFlag(ReportExplorerNodes.CommonValues))
				_structureRoot.Children = _structureRoot.Children.InsertOrAppend(_commonValuesRoot, 2).ToArray();

			Refresh();
		}

		/// <summary>
		/// The _isDisposed flag makes repeated calls no-ops; designer events are unsubscribed
		/// before Demolish runs.
		/// </summary>
		public override void Dispose()
		{
			if (_isDisposed)
				return;
			_isDisposed = true;
			UnsubscribeDesignerEvents();
			Demolish();
			if (CommandDispatcher != null)
			{
				CommandDispatcher.Dispose();
				CommandDispatcher = null;
			}
		}

		private ISchemaStore SchemaCacheService => GetService<ISchemaStore>("Unable to retrieve schema cache service");

		private IDataSourceService SchemaProvider => GetService<IDataSourceService>("Failed to obtain IDataSourceSchemaProvider");

		/// <summary>
		/// Both descriptors are looked up by property name on every access.
		/// </summary>
		internal static PropertyDescriptor DataSetsDescriptor => TypeDescriptor.GetProperties(typeof(Report))["DataSets"];
		internal static PropertyDescriptor DataSourcesDescriptor => TypeDescriptor.GetProperties(typeof(Report))["DataSources"];

		/// <summary>
		/// Walks up from the selection: a data source node is used itself, a data set node gives
		/// its parent's tag, and a DataSetWrapper node gives its grandparent's tag.
		/// </summary>
		private DataSource GetSelectedDataSource()
		{
			if (_selectedItem == null)
				return null;
			if (_selectedItem.Tag == null)
				return null;
			if (_selectedItem.Tag is DataSource)
				return (DataSource)_selectedItem.Tag;
			if (_selectedItem.Tag is DataSet)
				return (DataSource)_selectedItem.Parent.Tag;
			if (_selectedItem.Tag is DataSetWrapper)
				return (DataSource)_selectedItem.Parent.Parent.Tag;
			return null;
		}

		private bool IsServerDataSource(DataSource ds)
		{
			if (ds != null)
			{
				if (string.IsNullOrEmpty(ds.DataSourceReference) == false)
					return ds.DataSourceReference.StartsWith("server://");
			}
			return false;
		}

		/// <summary>
		/// Data sets whose query names the source are removed first in their own update scope, then
		/// the first data source with a matching name. ToList snapshots the matches because removal
		/// changes the collection. Credentials are cleared only after all scopes close.
		/// </summary>
		internal void RemoveDataSource()
		{
			if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
				return;

			DataSource dataSource = GetSelectedDataSource();
			if (dataSource == null)
				return;

			using (new ComponentUpdate(Report))
			{
				using (ComponentUpdate dataSetsUpdate = new ComponentUpdate(Report, DataSetsDescriptor))
				{
					foreach (var dataSet in Report.DataSets.Where(d => d.Query.DataSourceName == dataSource.Name).ToList())
						RemoveDataSet(dataSet, dataSetsUpdate);
				}

				using (ComponentUpdate dataSourcesUpdate = new ComponentUpdate(Report, DataSourcesDescriptor))
				{
					for (int dsIdx = 0; dsIdx < Report.DataSources.Count; dsIdx++)
					{
						if (Report.DataSources[dsIdx].Name == dataSource.Name)
						{
							Report.DataSources.RemoveAt(dsIdx);
							break;
						}

					}
				}
			}

			_credentialsCacheService.ClearCredentials(dataSource);
		}

		/// <summary>
		/// Only the first data source with the selected name is changed; returning from inside the
		/// loop still disposes both using scopes.
		/// </summary>
		internal void UpdateDataSourceReference(string referenceValue)
		{
			if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
				return;

			DataSource dataSource = GetSelectedDataSource();
			if (dataSource == null)
				return;

			using (new ComponentUpdate(Report))
			{
				using (ComponentUpdate dataSourcesUpdate = new ComponentUpdate(Report, DataSourcesDescriptor))
				{
					for (int dsIdx = 0; dsIdx < Report.DataSources.Count; dsIdx++)
					{
						if (Report.DataSources[dsIdx].Name == dataSource.Name)
						{
							Report.DataSources[dsIdx].DataSourceReference = referenceValue;
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// If the data source was kept but the smart panel flow added no data set, data set
		/// creation starts for the new source.
		/// </summary>
		internal void RunDataWizard()
		{
			var oldDataSetCounter = Report.DataSets.Count;
			DataSource dataSource = AddDataSource();
			if (dataSource != null && oldDataSetCounter == Report.DataSets.Count)
				AddDataSet(dataSource);
		}

		/// <summary>
		/// Returns the new data source, or null when data source editing is disabled or the
		/// transaction was not committed. The outer scopes are committed or rolled back explicitly
		/// in finally, after data updates are re-enabled.
		/// </summary>
		private DataSource AddDataSource()
		{
			if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
				return null;

			DataSource dataSource = new DataSource { Name = GetDefaultDataSourceName(Report) };
			dataSource.ConnectionProperties.DataProvider = DataSourceManager.GetDefaultDataProvider(ServiceProvider);
			ComponentUpdate tx = new ComponentUpdate(Report);
			ComponentUpdate dataSourceUpdate = new ComponentUpdate(Report, DataSourcesDescriptor);
			object before = SelectedItem == null ? null : SelectedItem.Tag;

			try
			{
				using (new ComponentUpdate(Report, DataSourcesDescriptor))
				{
					Report.DataSources.Add(dataSource);
				}

				_dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
				var node = BreadthFirstFind(_dataSourcesRoot.Children, dataSource);
				SelectedItem = node;

				DisableDataUpdates();
				OpenSmartPanel();
			}
			finally
			{
				EnableDataUpdates();

				if (LastTransactionCommitted)
				{
					dataSourceUpdate.Commit();
					tx.Commit();
					// The subtree may have changed while the panel was open, so the node is
					// searched for again.
					SelectedItem = BreadthFirstFind(_dataSourcesRoot.Children, dataSource);
				}
				else
				{
					dataSourceUpdate.Rollback();
					tx.Rollback();
					_dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
					// On rollback the tree is rebuilt and the previous selection restored, falling
					// back to the data sources root when it no longer exists.
					var node = BreadthFirstFind(Roots, before) ?? (ExplorerNode)_dataSourcesRoot;
					SelectedItem = node;
					dataSource = null;
				}
			}
			return dataSource;
		}

		/// <summary>
		/// Uses the given data source or GetDataSourceForNewDataSet. For a CSV source, fields are
		/// read from its schema first, and a failure shows an error dialog and returns before
		/// anything is added.
		/// </summary>
		private void AddDataSet(DataSource dataSource = null)
		{
			DataSource ds = dataSource ?? GetDataSourceForNewDataSet();

			DataSet dataSet = new DataSet
			{
				Query = { DataSourceName = ds.Name },
				Name = DataSetUtils.GetDefaultDataSetName(Report)
			};

			if (DataSetUtils.IsCsvDataSource(ServiceProvider, ds))
			{
				try
				{
					DataSetUtils.AddFieldsInDataSetFromSchema(ServiceProvider, dataSet, ds);
				}
				catch (Exception ex)
				{
					ServiceProvider.GetService<System.Windows.Forms.Design.IUIService>().ShowDialog(new ArMessageBox(ex.Message,
						string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.FailedToCreateDataSet, "CSV"),
						GrapeCity.ActiveReports.Design.Resources.CommonResources.CanNotCreateDataSet, System.Windows.Forms.MessageBoxIcon.Error));
					return;
				}
			}

			// The prior selection's tag is saved so a rollback can restore it.
			object before = SelectedItem == null ? null : SelectedItem.Tag;
			ComponentUpdate dataSetUpdate = new ComponentUpdate(Report, DataSetsDescriptor);
			try
			{
				Report.DataSets.Add(dataSet);
				_dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
				var node = BreadthFirstFind(_dataSourcesRoot.Children, dataSet);
				SelectedItem = node;
				DisableDataUpdates();
				OpenSmartPanel();
			}
			finally
			{
				EnableDataUpdates();

				if (LastTransactionCommitted)
				{
					dataSetUpdate.Commit();
					SelectedItem = BreadthFirstFind(_dataSourcesRoot.Children, dataSet);
				}
				else
				{
					dataSetUpdate.Rollback();
					_dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
					var node = BreadthFirstFind(Roots, before) ?? (ExplorerNode)_dataSourcesRoot;
					SelectedItem = node;
				}
			}
		}
	}
}
