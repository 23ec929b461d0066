/*
 * Keeps the explorer tree in step with the report designer. Component-change events are routed by
 * component type or changed member to handlers that patch or rebuild the outline, data sources,
 * images and style sheets subtrees, and that pick a new selected node when a collection grows or
 * shrinks. Data set fields are loaded from a schema cache, falling back to a schema provider.
 * During an undo, _batchMode queues collection updates until FlushActions runs in UndoneHandler,
 * and a changed fixed page is parked in _fixedPageToUpdate until the undo list changes or the undo
 * completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;

	internal partial class ReportExplorer2 : ReportExplorerBase
	{
		/// <summary>
		/// Fills a data set node with its field children. The schema comes from the cache first; on
		/// a miss it is fetched with the cached credentials for the data source, or empty
		/// Credentials2 when none are cached, and then stored in the cache.
		/// </summary>
		private void PopulateFields(ExplorerNode outlineItem, DataSource dataSource, IDataSet dataSet)
		{
			// Returning here leaves the node's busy indicator as it was.
			if(_isDisposed)
				return;

			try
			{
				var schema = SchemaCacheService.GetSchema(dataSet);
				if(schema == null)
				{
					schema = SchemaProvider?.GetSchema(dataSource, dataSet, _credentialsCacheService.GetCredentials(dataSource) ?? new Credentials2(null, null));
					SchemaCacheService?.SetSchema(dataSet, schema);
				}
			}
			finally
			{
				// In finally so the children are set and the busy indicator is cleared even when
				// fetching the schema throws; the exception still propagates.
				outlineItem.Children = WrapNestedItems(dataSource, dataSet);
				outlineItem.ShowBusyIndicator = false;
			}
		}

		/// <summary>
		/// Builds the children of a data set node: its own fields plus nested data sets. A report
		/// data set counts as nested when its name equals a schema field name. For example, with
		/// schema fields Id and Orders and a data set named Orders, an Orders data set node is
		/// appended, and any field named after that data set's parent field is left out. A null
		/// schema yields no nested items.
		/// </summary>
		private IEnumerable<ITreeNode> WrapNestedItems(DataSource dataSource, IDataSet dataSet)
		{
			var schemaStore = SchemaCacheService;
			if(schemaStore == null)
				return new ITreeNode[0];
			var schema = schemaStore.GetSchema(dataSet);
			// Lazy query, evaluated at AddRange; CreateNestedItem recurses into WrapNestedItems
			// with the nested data set's own cached schema.
			var datasetItems = Report.DataSets.Cast<IDataSet>()
				.Where(d => schema != null && schema.Fields.Any(f => f?.Name == d.Name))
				.Select(f =>
					CreateNestedItem(dataSource, f));
			var nestedItemsParentFields = Report.DataSets.Where(d => schema != null && schema.Fields.Any(f => f?.Name == d.Name))
				.Select(f => f.GetParentFieldName()).ToArray();
			// For CSV sources, schema fields are matched on Field.DataField rather than
			// Field.Name.
			var isCsv = DataSetUtils.IsCsvDataSource(ServiceProvider, dataSource);
			var result =
				dataSet.Fields.Where(f => !nestedItemsParentFields.Any(p => p == f.Name))
					.Select(f => CreateItem(dataSet, f, schema, isCsv)).ToList();
			result.AddRange(datasetItems);
			return result.AsReadOnly();
		}
		private ITreeNode CreateItem(IDataSet dataSet, Field field, ISchemaModel schema, bool compareWithDataField)
		{
			// Fields with no matching schema field are typed as object.
			var dataType = FindSchemaField(schema, field, compareWithDataField)?.DataType ?? typeof(object);
			var link = new DataSetWrapper(dataSet, field.Name, dataType);
			return CreateExplorerItem(field.Name, NoItems, link, true, ImageHelper2.MakeTransparentCopy(FieldNodeImage), true);
		}

		private ITreeNode CreateNestedItem(DataSource dataSource, IDataSet dataSet)
		{
			var items = WrapNestedItems(dataSource, dataSet);
			return CreateExplorerItem(dataSet.Name, items,
				dataSet, true, ImageHelper2.MakeTransparentCopy(DataSetNodeImage), true);
		}

		/// <summary>
		/// Matching ignores case under the invariant culture and takes the first hit, so "ID" and
		/// "Id" match. Null entries in the schema are skipped.
		/// </summary>
		private static ISchemaField FindSchemaField(ISchemaModel schema, Field field, bool compareWithDataField) => field == null || schema?.Fields == null ? null: schema.Fields.FirstOrDefault(d => d != null && string.Compare(d.Name, compareWithDataField ? field.DataField : field.Name, true, CultureInfo.InvariantCulture) == 0);
		/// <summary>
		/// The blocks are independent ifs, so one event can reach several handlers. Only a data set
		/// rename or Fields change, a FixedPage change, a Tablix geometry change, or the
		/// Report-only guard ends the method early.
		/// </summary>
		private void OnComponentChangedHandler(object sender, ComponentChangedEventArgs e)
		{
			if(IsDataUpdatesEnabled)
			{
				// A renamed data set or changed field list makes the whole data sources subtree
				// rebuild, and nothing else is handled for this event.
				if(e.Component is IDataSet || e.Component is DataSetDesigner.DesignFieldCollection)
				{
					if(e.Member != null)
					{
						if(e.Member.Name == "ComponentName" || e.Member.Name == "Fields")
						{
							RebuildDataSourcesSubtree();
							return;
						}
					}
				}
			}
			if(e.Member?.Name == nameof(Report.ReportSections))
			{
				// Merges the fresh outline into the existing nodes rather than replacing them, so
				// nodes whose Tag is unchanged are kept.
				UpdateDescendants(_outlineRoot, ((IEnumerable)WrapComponent(Report).Children).Cast<ExplorerNode>());
			}

			if(e.Component is FixedPage)
			{
				var fp = e.Component as FixedPage;
				// With an undo service, handling waits until UndoListChangedHandler or
				// UndoneHandler picks up _fixedPageToUpdate.
				if(UndoService != null)
				{
					_fixedPageToUpdate = fp;
				}
				else
				{
					HandlePages(fp);
				}
				return;
			}

			if(e.Component is AxesCollection || e.Component is PlotCollection)
			{
				// While an undo runs, the rebuild is queued and runs when UndoneHandler flushes
				// the actions.
				if(_batchMode)
					EnqueueUpdateAction("Update children",
						() =>
							_outlineRoot.Children = WrapComponent(PageReport.Report).Children);
				else
					_outlineRoot.Children = WrapComponent(PageReport.Report).Children;
			}

			if(e.Component is AxisDesigner)
			{
				HandleDvChart((e.Component as AxisDesigner)?.Parent as Chart);
			}

			if(e.Component is PlotDesigner)
			{
				HandleDvChart((e.Component as PlotDesigner)?.Parent as Chart);
			}

			if(e.Component is PointerCollection)
			{
				HandleDvChart((e.Component as PointerCollection)?.Parent as Chart);
			}

			if(e.Component is IComponentInternal c && c.Site != null)
			{
				// Children of a Tablix only change its nodes for non-geometry members; moves and
				// resizes return without any further handling.
				var parentComponent = ResolveParentComponent(c);
				if(parentComponent is Tablix)
				{
					if(e.Member != null)
					{
						if(e.Member.Name.Equals("ComponentLocation") || e.Member.Name.Equals("ComponentSize") ||e.Member.Name.Equals("Size") || e.Member.Name.Equals("Width") || e.Member.Name.Equals("Height"))
						{
							return;
						}
					}
					HandleTablix(parentComponent as Tablix);
				}
			}

			if(e.Component is Tablix)
			{
				if(e.Member != null)
				{
					if(e.Member.Name.Equals("ComponentLocation") || e.Member.Name.Equals("ComponentSize"))
					{
						return;
					}
				}
				HandleTablix(e.Component as Tablix);
			}

			if(e.Component is GridRowColumn)
			{
				HandleGridRowColumn(e.Component as GridRowColumn);
			}

			if(e.NewValue is PageHeaderFooter)
			{
				HandleHeaderFooter(e);
			}

			if(e.Component is DesignReportSlicersCollection)
			{
				HandleReportSlicersCollectionChanged(e);
			}

			if(e.Component is DesignReportSlicer)
			{
				HandleReportSlicerChanged(e);
			}

			// Everything below applies only to member changes on the Report itself.
			if(!(e.Component is Report) || e.Member == null)
				return;
			if(string.Equals(e.Member.Name, "ReportParameters"))
			{
				HandleReportParameters(e);
			}

			if("EmbeddedImages".Equals(e.Member.Name) || "Themes".Equals(e.Member.Name))
			{
				_imagesRoot.Children = CreateEmbeddedImagesSubtree(Report);
				// Selection after the change: if the image count shrank, the images root is
				// selected. If it grew or stayed the same and non-empty, the first image not
				// matched by EmbeddedImageComparer is selected by label. For example, going from 2
				// to 3 images selects the added one; if every image matches, the root is selected.
				if(e.NewValue is Collection<EmbeddedImage>)
				{
					var newImages = e.NewValue as Collection<EmbeddedImage>;
					var oldImages = e.OldValue as Collection<EmbeddedImage>;
					if(oldImages != null && newImages.Count < oldImages.Count)
					{
						_selectedItem = _imagesRoot;
						RaiseSelectionChangedEvent();
					}
					else if(oldImages != null && (newImages.Count > oldImages.Count ||
						newImages.Count > 0 && newImages.Count == oldImages.Count))
					{
						var image = newImages.Except(oldImages, EmbeddedImageComparer.Instance).FirstOrDefault();
						_selectedItem = image == null
											? (ITreeNode)_imagesRoot
											: _imagesRoot.Children.FirstOrDefault(i => i.Label == image.Name);
						UpdateCommandsState();
						RaiseSelectionChangedEvent();
					}
				}
			}

			if("EmbeddedStyleSheets".Equals(e.Member.Name))
			{
				_styleSheetsRoot.Children = CreateEmbeddedStyleSheetsSubtree(Report);
			}

			if(IsDataUpdatesEnabled)
			{
				if(e.NewValue is DataSourceCollection || e.NewValue is DataSetCollection)
				{
					_dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
					if(e.NewValue is Collection<DataSource>)
					{
						var newDS = e.NewValue as Collection<DataSource>;
						var oldDS = e.OldValue as Collection<DataSource>;
						// A removed data source selects the data sources root. An added or changed
						// one selects its node by name, or the root when the comparer finds no
						// difference.
						if(oldDS != null && newDS.Count < oldDS.Count)
						{
							SelectedItem = _dataSourcesRoot;
							return;
						}
						if(oldDS != null && (newDS.Count > oldDS.Count ||
							newDS.Count > 0 && newDS.Count == oldDS.Count))
						{
							var dataSource = newDS.Except(oldDS, DataSourceComparer.Instance).FirstOrDefault();
							SelectedItem = dataSource == null
												? (ITreeNode)_dataSourcesRoot
												: _dataSourcesRoot.Children.FirstOrDefault(i => i.Label == dataSource.Name);
							return;
						}
					}
					else if(e.NewValue is Collection<IDataSet>)
					{
						var newDS = e.NewValue as Collection<IDataSet>;
						var oldDS = e.OldValue as Collection<IDataSet>;
						// When a data set is removed, the node of the data source named in its
						// query is selected, falling back to the data sources root.
						if(oldDS != null && newDS.Count < oldDS.Count)
						{
							var dataSet = oldDS.Except(newDS, DataSetComparer.Instance).FirstOrDefault();
							if(dataSet != null)
							{
								var datasource = _dataSourcesRoot.Children.FirstOrDefault(i => i.Label == dataSet.Query.DataSourceName);
								SelectedItem = datasource != null ? datasource : (ITreeNode)_dataSourcesRoot;
							}
							else SelectedItem = _dataSourcesRoot;
							return;
						}
						if(oldDS != null && (newDS.Count > oldDS.Count ||
							newDS.Count > 0 && newDS.Count == oldDS.Count))
						{
							// Data set nodes sit one level under data source nodes, so the search
							// goes through the grandchildren.
							var dataSet = newDS.Except(oldDS, DataSetComparer.Instance).FirstOrDefault();
							SelectedItem = dataSet == null
												? (ITreeNode)_dataSourcesRoot
												: _dataSourcesRoot.Children.SelectMany(c => c.Children)
												.FirstOrDefault(i => i.Label == dataSet.Name);
						}
					}
				}
			}
		}

		/// <summary>
		/// Takes the site name up to its first '.', so "A.B" resolves to the component sited as
		/// "A". A name without a dot resolves to the component itself.
		/// </summary>
		private IComponent ResolveParentComponent(IComponentInternal component)
		{
			var parentName = component.Site.Name.Split('.')[0];
			return DesignerHost.Container.Components.Cast<IComponent>()
				.FirstOrDefault(b => b.Site != null && b.Site.Name == parentName);
		}

		/// <summary>
		/// Rebuilds a chart node's children from its designer through the update queue, keyed by
		/// chart.ToString(). It does nothing when the chart has no DvChartDesigner or no node.
		/// </summary>
		private void HandleDvChart(Chart chart)
		{
			var dvCharDesigner = DesignerHost.GetDesigner(chart) as DvChartDesigner;
			var explItem = FindElementByTag(chart);
			if(dvCharDesigner == null || explItem == null)
				return;
			EnqueueUpdateAction(chart.ToString(), () =>
				{
					explItem.Children = CreateDvChartSubtree(dvCharDesigner);
				}, true, false);
		}

		private void HandleTablix(Tablix tablix)
		{
			var explItem = FindElementByTag(tablix);
			if(explItem == null)
				return;
			EnqueueUpdateAction(tablix.ToString(), () => explItem.Children = WrapComponent(tablix).Children, true, false);
		}

		private void HandleGridRowColumn(GridRowColumn gridRowColumn)
		{
			// Grid rows and columns refresh the node of the report item that owns their designer.
			var rid = gridRowColumn.Designer as ReportItemDesigner;
			if(rid == null)
				return;
			var item = rid.ReportItem;
			var explItem = FindElementByTag(item);
			if(explItem == null)
				return;
			EnqueueUpdateAction(item.ToString(), () => explItem.Children = WrapComponent(item).Children);
		}

		/// <summary>
		/// Refreshes the outline after a fixed page change. This is skipped while an undo is
		/// running on a fixed-page-layout report.
		/// </summary>
		private void HandlePages(FixedPage fp)
		{
			if(fp == null)
				return;
			var designer = DesignerHost.GetDesigner(fp) as FixedPageDesigner;
			if(designer == null)
				return;

			if(IsFixedPageUndoInProgress())
				return;
			// Records whether the selected node was the active page before the merge, so the page
			// is reselected only in that case.
			var page = SelectedItem?.Tag as Page;
			UpdateDescendants(_outlineRoot, ((IEnumerable)WrapComponent(Report).Children).Cast<ExplorerNode>());
			// _needSelectTab is cleared only around the page selection and restored right after
			// it.
			_needSelectTab = false;
			SelectPageItem(designer.ActivePage, designer.ActivePage == page);
			_needSelectTab = true;
		}

		/// <summary>
		/// Merges a fresh node tree into an existing one. A new node whose Tag equals an old
		/// child's Tag is replaced by that old node, which gets the new label and is merged
		/// recursively. Unmatched new nodes are adopted as they are, and old children missing from
		/// newItems are dropped. For example, old [A,B] and new [B,C] gives [B(old),C(new)].
		/// </summary>
		private static void UpdateDescendants(ExplorerNode oldItem, IEnumerable<ExplorerNode> newItems)
		{
			var newNodes = new List<ExplorerNode>();
			foreach(var newItem in newItems)
			{
				var tmp = (ExplorerNode)oldItem.Children.FirstOrDefault(i => i.Tag != null && i.Tag.Equals(newItem.Tag));
				if(tmp != null)
				{
					tmp.Parent = oldItem;
					tmp.Label = newItem.Label;
					newNodes.Add(tmp);
					UpdateDescendants(tmp, ((IEnumerable)newItem.Children).Cast<ExplorerNode>());
					continue;
				}
				newItem.Parent = oldItem;
				newNodes.Add(newItem);
			}
			// Children is reassigned only when the node sequence actually differs.
			if(!newNodes.SequenceEqual(((IEnumerable)oldItem.Children).Cast<ExplorerNode>()))
				oldItem.Children = newNodes;
		}
		/// <summary>
		/// True when the undo list is empty or its top entry is not one of the four data-source,
		/// data-set or embedded-image property sets. A null service or null list gives false.
		/// </summary>
		private static bool IsFixedPageShouldBeUpdated(UndoService undoService)
		{
			if(undoService == null)
				return false;
			var undoListNames = undoService.GetUndoListNames();
			if(undoListNames == null)
				return false;
			return undoListNames.Length == 0 || undoListNames[0] != "Set 'Report' property 'DataSources'" && undoListNames[0] != "Set 'Report' property 'DataSets'" &&
				undoListNames[0] != "Set 'Report' property 'EmbeddedImages'" && undoListNames[0] != "Set 'DataSources' for Report";
		}

		private bool IsFixedPageUndoInProgress() => UndoService != null && UndoService.UndoInProgress && _isFplReport;

		private void UndoListChangedHandler(object sender, EventArgs e)
		{
			if(_fixedPageToUpdate != null)
				HandlePages(_fixedPageToUpdate);
			_fixedPageToUpdate = null;
		}

		private void UndoingHandler(object sender, EventArgs e)
		{
			// Set for the length of the undo; UndoneHandler clears it and flushes the queued
			// actions.
			_batchMode = true;
		}

		private void UndoneHandler(object sender, EventArgs e)
		{
			_batchMode = false;
			FlushActions();

			if (_fixedPageToUpdate != null)
				HandlePages(_fixedPageToUpdate);
			_fixedPageToUpdate = null;

			// The remaining reselection runs only for reports with a fixed page definition and an
			// undo that passes IsFixedPageShouldBeUpdated.
			if (DesignerUtilities.GetFixedPageDefinition(PageReport.Report) == null || !IsFixedPageShouldBeUpdated(sender as UndoService))
			{
				return;
			}

			var selectedComponents = SelectionService.GetSelectedComponents();
			var isPageDescriptor = SelectionService.PrimarySelection != null &&
			                       SelectionService.PrimarySelection is PageDescriptor;
			var selectFirstItem = false;
			var dataSetNewInitialized = false;
			// Classifies the prior selection: a Parameters or DataSources root, or a data source,
			// data set or parameter node, prevents the page being selected unless a PageDescriptor
			// is the primary selection. An empty designer selection otherwise allows it.
			if (_selectedItem != null)
			{
				if (_selectedItem.Tag is RootTag)
				{
					var rootTag = (RootTag)_selectedItem.Tag;
					if (rootTag == RootTag.Parameters || rootTag == RootTag.DataSources)//'DataSources' for Datasets too
					{
						selectFirstItem = true;
					}
				}
				else if (_selectedItem.Tag is IDataSet || _selectedItem.Tag is DataSource || _selectedItem.Tag is ReportParameter)
				{
					dataSetNewInitialized = true;
				}
			}
			var dataSetNotInitialized = !dataSetNewInitialized && !selectFirstItem && (selectedComponents == null || selectedComponents.Count == 0);

			_outlineRoot.Children = WrapComponent(PageReport.Report).Children;

			var designer = DesignerUtilities.GetFplDesigner(PageReport.Report, DesignerHost);
			var activePage = designer.ActivePage;

			SelectPageItem(activePage, dataSetNotInitialized || isPageDescriptor);

			// A report item that is the primary selection wins over the page: its node is found by
			// name, breadth first.
			if (SelectionService.PrimarySelection != null && SelectionService.PrimarySelection is ReportItem)
			{
				var item = BreadthFirstFind(_outlineRoot.Children, i =>
					i.Label == ((ReportItem)SelectionService.PrimarySelection).Name);
				if (item != null)
				{
					_selectedItem = item;
					RaiseSelectionChangedEvent();
				}
			}
		}

		/// <summary>
		/// Merges the page node's children in place and selects it only when asked. It does nothing
		/// when the page or its node is missing.
		/// </summary>
		private void SelectPageItem(Page page, bool isSelected)
		{
			if (page != null)
			{
				var item = BreadthFirstFind(_outlineRoot.Children, page);
				if (item != null)
				{
					UpdateDescendants(item, ((IEnumerable)WrapComponent(page).Children).Cast<ExplorerNode>());
					if (isSelected)
						SelectedItem = item;
				}
			}
		}

		/// <summary>
		/// Adds a node for a newly assigned header or footer under the node of
		/// header.Parent.Parent, or under the outline root. A page header goes first and a page
		/// footer goes last. Nothing is added when a node for it already exists.
		/// </summary>
		private void HandleHeaderFooter(ComponentChangedEventArgs eventArgs)
		{
			var header = eventArgs.NewValue as PageHeaderFooter;
			if(FindElementByTag(header) == null)
			{
				var root = FindElementByTag(header.Parent.Parent) ?? _outlineRoot;
				if(String.Equals(eventArgs.Member.Name, "PageHeader"))
				{
					var newItems = new ExplorerNode[] { WrapComponent(header) }.Concat(root.Children).ToArray();
					root.Children = newItems;
				}
				if(String.Equals(eventArgs.Member.Name, "PageFooter"))
				{
					var newItems = root.Children.Concat(new[] { WrapComponent(eventArgs.NewValue as IReportComponent) }).ToArray();
					root.Children = newItems;
				}
			}
		}

		private void ComponentRenameHandler(object sender, ComponentRenameEventArgs e)
		{
			// Renames the first matching node found breadth first across all roots.
			var outlineItem = BreadthFirstFind(Roots, e.Component);
			if(outlineItem != null)
				outlineItem.Label = e.NewName;
		}

		/// <summary>
		/// Returns a custom report item's children: report items from each container glyph for
		/// composite designers other than the fixed page designer, or the item's direct report
		/// items for a content placeholder. Anything else returns NoItems.
		/// </summary>
		private IEnumerable<ITreeNode> WrapComponentContainerContent(CustomReportItem reportItem)
		{
			if (DesignerHost != null)
			{
				if (DesignerHost.GetDesigner(reportItem) is CompositeReportItemDesignerBase designer && !(designer is FixedPageDesigner))
				{
					return designer.ContainerGlyphs.OfType<DdrDesigner.Behavior.ContainerGlyph>()
						.SelectMany(d => ProcessGlyph(d)).ToList();
				}
			}
			if (DesignerHost != null && DesignerHost.GetDesigner(reportItem) is ContentPlaceHolderDesigner)
			{
				return reportItem.ReportItems.Cast<IReportComponent>().Select(s => WrapComponent(s)).ToArray();
			}
			return NoItems;
		}

		/// <summary>
		/// The nodes of the report items a container glyph holds.
		/// </summary>
		private IEnumerable<ITreeNode> ProcessGlyph(DdrDesigner.Behavior.ContainerGlyph glyph)
		{
			return glyph.Container.ReportItems.Cast<IReportComponent>().Select(item => WrapComponent(item));
		}
	}
}
