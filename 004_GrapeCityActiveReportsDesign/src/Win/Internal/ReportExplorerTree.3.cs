/*
 * Builds and refreshes the explorer tree nodes of a report designer: chart plots with their
 * legends, data sets with their fields, and the outline, image, style sheet and data source
 * subtrees. A data set node is created empty and busy. PopulateFields then loads the schema,
 * usually on a pool thread, and stores it in the schema cache, from which WrapNestedItems builds
 * the field and nested data set nodes. OnComponentChangedHandler picks a refresh by component and
 * member; chart, tablix and grid refreshes go through EnqueueUpdateAction. While an undo service
 * exists, fixed-page changes are held in _fixedPageToUpdate and applied when the undo list changes
 * or an undo ends, and _batchMode queues axis and plot rebuilds between Undoing and Undone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Core;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DataSchema2 = global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView;
	internal partial class ReportExplorerTree : ExplorerTreeBase
	{
		#region fields population

		private IEnumerable<ExplorerItem> WrapPlotCollectionFromDvChart(IEnumerable<PlotDesigner> designers)
		{
			// Select is deferred, so the plots are wrapped each time the result is enumerated, and
			// every enumeration yields new ExplorerItem objects.
			return designers.Select(item => WrapPlotFromDvChart(item));
		}

		private ExplorerItem WrapPlotFromDvChart(PlotDesigner plot)
		{
			var plotItems = new List<ExplorerItem>();
			IEnumerable<LegendSeriesDesigner> legends = plot.GetSupportedLegends();
			// A null or empty legend sequence leaves plotItems empty, so the plot becomes a leaf
			// node.
			if (legends != null)
			{
				if (legends.Any())
				{
					plotItems.AddRange(WrapLegendCollectionFromDvChart(legends));
				}
			}
			return CreateExplorerItem(plot.GetDisplayName(), plotItems, plot, false, DvChartPlotNodeImage, true);
		}

		/// <summary>
		/// Wraps DataSet (DataSource) as explorer item
		/// </summary>
		/// <param name="dataSource">DataSource used to retrieve the fields</param>
		/// <param name="dataSet">DataSet to wrap</param>
		/// <returns>Explorer item which represents the DataSet</returns>
		private ExplorerItem WrapDataSet(DataSource dataSource, IDataSet dataSet)
		{
			FOR_TESTS_ONLY_DataSetWrappingCount++;
			// The node starts with no children so it can be shown at once; PopulateFields fills
			// Children and clears the busy indicator later.
			var dataSetItem = CreateExplorerItem(dataSet.Name, NoItems, dataSet, true, DataSetNodeImage);
			dataSetItem.ShowBusyIndicator = true;
			AsyncPopulateFields(dataSetItem, dataSource, dataSet);
			return dataSetItem;
		}

		private void AsyncPopulateFields(ExplorerItem2 dataSetItem, DataSource dataSource, IDataSet dataSet)
		{
			// The caller's culture and UI culture are captured here and set again inside the work
			// item, so the schema is fetched under the same cultures whatever the pool thread's
			// own settings are.
			var currentCulture = Thread.CurrentThread.CurrentCulture;
			var currentUICulture = Thread.CurrentThread.CurrentUICulture;
			bool taskStarted = false;
			try
			{
				// QueueUserWorkItem either returns false or throws NotSupportedException when it
				// cannot queue; in both cases taskStarted stays false.
				taskStarted = ThreadPool.QueueUserWorkItem(o =>
				{
					Thread.CurrentThread.CurrentCulture = currentCulture;
					Thread.CurrentThread.CurrentUICulture = currentUICulture;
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
			{ }
			// Fallback: when nothing was queued, the fields are loaded on the calling thread, so
			// the node is filled before WrapDataSet returns and any exception reaches
			// WrapDataSet's caller.
			if (!taskStarted)
			{
				PopulateFields(dataSetItem, dataSource, dataSet);
			}
		}

		private void PopulateFields(ExplorerItem2 dataSetItem, DataSource dataSource, IDataSet dataSet)
		{
			DataSchema2 schema;

			// If the tree was disposed before the work item ran, nothing is touched and the node
			// keeps its busy indicator.
			if (_isDisposed)
			{
				return;
			}
			try
			{
				// When no credentials are cached, a pair of nulls is passed so the schema provider
				// always gets a credentials object.
				var credentials = _credentialsCacheService.GetCredentials(dataSource) ?? new DataSourceCredentials(null, null);
				// With no SchemaProvider the schema is null, and that null is still written to the
				// cache below.
				schema = this.SchemaProvider?.GetSchema(dataSource, dataSet, credentials);
				var cacheService = SchemaCacheService;
				cacheService?.SetSchema(dataSet, schema);
			}
			finally
			{
				// This runs even when loading the schema throws, so the node is built from
				// whatever the cache holds and is never left busy; the exception still propagates
				// after this block.
				dataSetItem.Children = WrapNestedItems(dataSource, dataSet);
				dataSetItem.ShowBusyIndicator = false;
			}
		}

		/// <summary>
		/// Returns the data set's field nodes followed by nodes for data sets on the same data
		/// source whose parent field name equals this data set's name; those are built by
		/// CreateNestedItem, which calls back here. With no cache service the list is empty.
		/// </summary>
		private IEnumerable<ExplorerItem> WrapNestedItems(DataSource dataSource, IDataSet dataSet)
		{
			var cacheService = SchemaCacheService;
			if (cacheService == null)
				return Array.Empty<ExplorerItem>();
			var schema = cacheService.GetSchema(dataSet);

			// Deferred query; it is evaluated when AddRange consumes it below.
			var nestedItems = Report.DataSets.Cast<IDataSet>().Where(x =>
				x.GetParentFieldName() == dataSet.Name &&
				dataSource.Name == x.Query.DataSourceName).Select(x => CreateNestedItem(dataSource, x));

			// Collects the parent field names of every data set bound to this data source. A field
			// whose name is in this list is left out, because it is shown as a nested data set
			// instead.
			var nestedItemsParentFields = Report.DataSets.Where(x => x.Query.DataSource?.Name == dataSource.Name)
				.Select(x => x.GetParentFieldName())
				.ToArray();

			// For CSV sources every field is kept, and schema fields are matched by DataField
			// rather than by Name.
			var isCsv = DataSetUtils.IsCsvDataSource(ServiceProvider, dataSource);

			// Example: fields Id and Lines, where another data set on the same source reports
			// parent field name Lines, give only an Id node, unless the source is CSV.
			var resultItems = dataSet.Fields
				// Filter out nested data fields that have been written to the report definition
				.Where(x => isCsv || !nestedItemsParentFields.Contains(x.Name))
				.Select(field => CreateItem(dataSet, field, schema, isCsv)).ToList();

			resultItems.AddRange(nestedItems);
			return resultItems.AsReadOnly();
		}

		private ExplorerItem CreateItem(IDataSet dataSet, Field field, DataSchema2 schema, bool compareWithDataField)
		{
			// A field with no matching schema entry gets the type object.
			var schemaField = FindSchemaField(schema, field, compareWithDataField);
			var dataType = schemaField?.DataType ?? typeof(object);
			var obj = new SchemaFieldImp(dataSet, field.Name, dataType);

			return CreateExplorerItem(field.Name, NoItems, obj, true, FieldNodeImage);
		}

		private ExplorerItem CreateNestedItem(DataSource dataSource, IDataSet dataSet)
		{
			// Recursion follows chains of parent field names, one level of nodes per link.
			var items = WrapNestedItems(dataSource, dataSet);
			return CreateExplorerItem(dataSet.Name, items, dataSet, true, DataSetNodeImage);
		}
		#endregion

		/// <summary>
		/// Finds corresponding ISchemaField
		/// </summary>
		/// <param name="schema">Fields</param>
		/// <param name="field">Dreal PageReport field</param>
		/// <returns>Found ISchemaField by name or null</returns>
		private static ISchemaField? FindSchemaField(DataSchema2 schema, Field field, bool compareWithDataField)
		{
			// A null field, schema or schema field list gives null, which CreateItem turns into
			// the type object.
			if (field == null || schema?.Fields == null)
				return null;

			// The comparison ignores case and uses the invariant culture; null entries are skipped
			// and the first match wins, so schema field orderid matches report field OrderID.
			return schema.Fields.FirstOrDefault(schemaField => (schemaField != null) &&
				(string.Compare(schemaField.Name, compareWithDataField ? field.DataField : field.Name, true,
					CultureInfo.InvariantCulture) == 0));
		}

		private void OnComponentChangedHandler(object? sender, System.ComponentModel.Design.ComponentChangedEventArgs e)
		{
			// The AI data region cache is updated for every change event, before any of the
			// filtering below.
			AIDataRegionsCacheManager.UpdateAIDataRegionsCache(e, _reportDesigner.HostingServiceContainer);

			// Handle dataset/field changes
			if (IsDataUpdatesEnabled)
			{
				if (e.Component is IDataSet || e.Component is DataSetDesigner.DesignFieldCollection)
				{
					// Renaming a data set or editing its fields rebuilds the data sources subtree,
					// and no other branch runs for that event.
					if (e.Member != null && (e.Member.Name == "ComponentName" || e.Member.Name == "Fields"))
					// Rebuild the data sources subtree
					{
						RebuildDataSourcesSubtree();
						return;
					}
				}
			}

			// Handle structure changes
			if (e.Member?.Name == "ReportSections")
			{
				// Merges the newly wrapped outline into the existing one by label, so matching
				// nodes are kept as the same objects.
				UpdateDescendants(_outlineRoot, WrapComponent(Report).Children.Cast<ExplorerItem2>());
			}

			// Handle children data changes
			if (e.Component is FixedPage)
			{
				var fixedPage = (FixedPage)e.Component;
				if (UndoService != null)
				{
					// The page is handled later by UndoListChangedHandler or UndoneHandler. A
					// later event overwrites the stored page, so only the last one is processed.
					_fixedPageToUpdate = fixedPage;
				}
				else
				{
					HandlePages(fixedPage);
				}
				return;
			}

			if (e.Component is AxesCollection || e.Component is PlotCollection)
			{
				if (_batchMode)
				{
					// During an undo the outline rebuild is queued and runs when UndoneHandler
					// flushes the queue.
					EnqueueUpdateAction("Update children", () => { _outlineRoot.Children = WrapComponent(PageReport.Report).Children; });
				}
				else
				{
					_outlineRoot.Children = WrapComponent(PageReport.Report).Children;
				}
			}
			if (e.Component is AxisDesigner)
			{
				// Axis, plot and pointer changes refresh the chart that owns them, found through
				// the designer's Parent.
				HandleDvChart(((e.Component as AxisDesigner).Parent as GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart));
			}
			if (e.Component is PlotDesigner)
			{
				HandleDvChart(((e.Component as PlotDesigner).Parent as GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart));
			}
			if (e.Component is PointerCollection)
			{
				HandleDvChart(((e.Component as PointerCollection).Parent as GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart));
			}
			if (e.Component is IComponentInternal asComponentInternal)
			{
				if (asComponentInternal.Site != null)
				{
					// A component inside a tablix is sited with a dotted name whose first segment
					// names the owner, e.g. site Table1.Cell3 resolves to the component sited as
					// Table1.
					var component = ResolveParentComponent(asComponentInternal);
					if (component is Tablix)
					{
						// Pure geometry changes of a tablix child do not change the tree, so no
						// refresh is queued for them.
						if (e.Member != null && (
								e.Member.Name.Equals("ComponentLocation") ||
								e.Member.Name.Equals("ComponentSize") ||
								e.Member.Name.Equals("Size") ||
								e.Member.Name.Equals("Width") ||
								e.Member.Name.Equals("Height")))
						{
							return;
						}

						HandleTablix(component as Tablix);
					}
				}
			}
			if (e.Component is Tablix)
			{
				// A direct tablix change skips only location and size; Width, Height and Size
				// still trigger a refresh here.
				if (e.Member != null && (e.Member.Name.Equals("ComponentLocation") || e.Member.Name.Equals("ComponentSize")))
				{
					return;
				}
				HandleTablix(e.Component as Tablix);
			}
			if (e.Component is GridRowColumn)
			{
				HandleGridRowColumn(e.Component as GridRowColumn);
			}
			// Checked on the new value, so this catches a header or footer being assigned to a
			// member.
			if (e.NewValue is PageHeaderFooter)
			{
				HandleHeaderFooter(e);
			}
			if (e.Component is DesignReportSlicersCollection)
			{
				HandleReportSlicersCollectionChanged(e);
			}
			// handles DesignReportSlicer component which we have when add a new report or insert a new slicer item
			if (e.Component is DesignReportSlicer)
			{
				HandleReportSlicerChanged(e);
			}

			// The remaining branches apply only to changes of a Report member.
			if (!(e.Component is Report) || e.Member == null)
				return;

			if (string.Equals(e.Member.Name, "ReportParameters"))
			{
				HandleReportParameters(e);
			}
			if ("EmbeddedImages".Equals(e.Member.Name) ||
				"Themes".Equals(e.Member.Name))
			{
				// The image subtree is rebuilt first, so the lookups below search the new nodes.
				_imagesRoot.Children = CreateEmbeddedImagesSubtree(Report);
				if (e.NewValue is Collection<EmbeddedImage>)
				{
					var newCollection = (e.NewValue as Collection<EmbeddedImage>);
					var oldCollection = (e.OldValue as Collection<EmbeddedImage>);
					// A shrinking collection selects the images root.
					if (oldCollection != null && newCollection.Count < oldCollection.Count)
					{
						_selectedItem = _imagesRoot;
						RaiseSelectionChangedEvent();
					}
					else if (oldCollection != null && (newCollection.Count > oldCollection.Count || (newCollection.Count > 0 && newCollection.Count == oldCollection.Count)))
					{
						// For an added or replaced image, the first new image not in the old
						// collection is selected by name, e.g. old [A, B] and new [A, B, C]
						// selects C; if there is none, the root is selected.
						var image = newCollection
								.Except(oldCollection, FieldEqualityComparer.Instance)
								.FirstOrDefault();
						_selectedItem = image == null ? _imagesRoot : _imagesRoot.Children.FirstOrDefault(x => x.Label == image.Name);
						UpdateCommandsState();
						RaiseSelectionChangedEvent();

					}
				}
			}
			if ("EmbeddedStyleSheets".Equals(e.Member.Name))
			{
				_styleSheetsRoot.Children = CreateEmbeddedStyleSheetsSubtree(Report);
			}
			if (IsDataUpdatesEnabled)
			{
				if (e.NewValue is DataSourceCollection || e.NewValue is DataSetCollection)
				{
					_dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
					if (e.NewValue is Collection<DataSource>)
					{
						var newCollection = (e.NewValue as Collection<DataSource>);
						var oldCollection = (e.OldValue as Collection<DataSource>);
						// When a data source is removed, the data sources root is selected.
						if (oldCollection != null && newCollection.Count < oldCollection.Count)
						{
							SelectedItem = _dataSourcesRoot;
							return;
						}
						if (oldCollection != null && (newCollection.Count > oldCollection.Count || (newCollection.Count > 0 && newCollection.Count == oldCollection.Count)))
						{
							// The first added data source is selected by label; if none differs,
							// the root is selected.
							var ds = newCollection
								.Except(oldCollection, DataSourceEqualityComparer.Instance)
								.FirstOrDefault();
							SelectedItem = ds == null ? _dataSourcesRoot : _dataSourcesRoot.Children.FirstOrDefault(x => x.Label == ds.Name);
							return;
						}
					}
					else if (e.NewValue is Collection<IDataSet>)
					{
						var newCollection = (e.NewValue as Collection<IDataSet>);
						var oldCollection = (e.OldValue as Collection<IDataSet>);
						if (oldCollection != null && newCollection.Count < oldCollection.Count)
						{
							// When a data set is removed, the node of the data source it was bound
							// to is selected, found through the removed set's DataSourceName; if
							// there is no such node, the root is selected.
							var ds = oldCollection
								.Except(newCollection, DataSetEqualityComparer.Instance)
								.FirstOrDefault();
							if (ds != null)
							{
								var item = _dataSourcesRoot.Children.FirstOrDefault(x => x.Label == ds.Query.DataSourceName);
								SelectedItem = item == null ? _dataSourcesRoot : item;
							}
							else
							{
								SelectedItem = _dataSourcesRoot;
							}
							return;
						}
						if (oldCollection != null && (newCollection.Count > oldCollection.Count || (newCollection.Count > 0 && newCollection.Count == oldCollection.Count)))
						{
							var ds = newCollection
								.Except(oldCollection, DataSetEqualityComparer.Instance)
								.FirstOrDefault();
							// Data set nodes sit one level below the data source nodes, so the
							// search runs over their children.
							SelectedItem = ds == null ? _dataSourcesRoot : _dataSourcesRoot.Children.SelectMany(o => o.Children).FirstOrDefault(x => x.Label == ds.Name);
						}
					}
				}
			}
		}
		private System.ComponentModel.IComponent ResolveParentComponent(IComponentInternal component)
		{
			// A site name with no dot gives the whole name, so the component resolves to itself.
			var parentName = component.Site.Name.Split('.')[0];
			return DesignerHost.Container.Components.Cast<System.ComponentModel.IComponent>().FirstOrDefault(x => x.Site != null && x.Site.Name == parentName);
		}

		private void HandleDvChart(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart dvChart)
		{
			var dvCharDesigner = DesignerHost.GetDesigner(dvChart) as DvChartDesigner;
			var explItem = FindElementByTag(dvChart);
			// The chart needs both its designer and an existing tree node; otherwise nothing is
			// queued.
			if (dvCharDesigner == null || explItem == null)
				return;
		   EnqueueUpdateAction(dvChart.ToString(), () =>
		   {
			   dvCharDesigner.UpdateDvChartAsync();
			   explItem.Children = dvCharDesigner.Children;
			   explItem.ShowBusyIndicator = false;
			   // The label is computed again because the chart's name or data definition may have
			   // changed.
			   explItem.Label = ReportItemHelper.GetItemUniqueName(dvChart, dvChart.Name, dvChart.DataDefinition);
		   }, true);
		}

		private void HandleTablix(Tablix tablix)
		{
			var explItem = FindElementByTag(tablix);
			if (explItem == null)
				return;
			EnqueueUpdateAction(tablix.ToString(), () =>
			{
				// Tablix children are rebuilt from the tablix itself, not merged, so they are
				// replaced by new nodes.
				explItem.Children = TablixDesigner.GetChildren(tablix, this);
				explItem.ShowBusyIndicator = false;
			}, true);
		}

		private void HandleGridRowColumn(GridRowColumn gridRowColumn)
		{
			// A row or column is not a node itself; the update goes to the node of the report item
			// that owns its designer.
			var designer = gridRowColumn.Designer as ReportItemDesigner;
			if (designer == null)
				return;

			var item = designer.ReportItem;
			var explItem = FindElementByTag(item);
			if (explItem == null)
				return;
			EnqueueUpdateAction(item.ToString(), () =>
			{
				explItem.Children = designer.Children;
				explItem.ShowBusyIndicator = false;
			});
		}

		private void HandlePages(FixedPage fixedPage)
		{
			if (fixedPage == null)
				return;

			var fixedPageDesigner = DesignerHost.GetDesigner(fixedPage) as FixedPageDesigner;

			if (fixedPageDesigner == null)
				return;

			// During an undo of a fixed-page-layout report the tree is not touched here.
			if (IsFixedPageUndoInProgress())
				return;

			// The page is selected again only if the previously selected node was the active page.
			var selectedTag = SelectedItem == null ? null : SelectedItem.Tag as Page;
			UpdateDescendants(_outlineRoot, WrapComponent(Report).Children.Cast<ExplorerItem2>());
			// _needSelectTab is cleared only while SelectPageItem runs and is set again right
			// after.
			_needSelectTab = false;
			SelectPageItem(fixedPageDesigner.ActivePage, fixedPageDesigner.ActivePage == selectedTag);
			_needSelectTab = true;
		}

		/// <summary>
		/// Merges items into parent by label, reusing existing child nodes and recursing into them;
		/// existing children with no match are dropped. With duplicate labels, each new item maps
		/// to the first existing node with that label.
		/// </summary>
		private static void UpdateDescendants(ExplorerItem2 parent, IEnumerable<ExplorerItem2> items)
		{
			var newchildren = new List<ExplorerItem2>();
			foreach (var newItem in items)
			{
				var item = (ExplorerItem2)parent.Children.FirstOrDefault(x => x.Label == newItem.Label);
				if (item != null)
				{
					item.Parent = parent;
					item.Label = newItem.Label;
					newchildren.Add(item);
					UpdateDescendants(item, newItem.Children.Cast<ExplorerItem2>());
				}
				else
				{
					newItem.Parent = parent;
					newchildren.Add(newItem);
				}
			}
			// Children is assigned only when the order or identity of the nodes changed.
			if (!newchildren.SequenceEqual(parent.Children.Cast<ExplorerItem2>()))
			{
				parent.Children = newchildren;
			}
		}

		private static bool IsFixedPageShouldBeUpdated(UndoService undoService)
		{
			if (undoService == null)
			{
				return false;
			}
			// No undo list means no update; an empty list means update.
			string[] undoNames = undoService.GetUndoListNames();
			if (undoNames == null)
			{
				return false;
			}
			if (undoNames.Length == 0)
				return true;

			// Otherwise the page is updated unless the latest undo entry is one of these data
			// source, data set or embedded image changes.
			return undoNames[0] != "Set 'Report' property 'DataSources'" && undoNames[0] != "Set 'Report' property 'DataSets'" &&
				undoNames[0] != "Set 'Report' property 'EmbeddedImages'" && undoNames[0] != "Set 'DataSources' for Report";
		}

		private bool IsFixedPageUndoInProgress()
		{
			if (UndoService != null && UndoService.UndoInProgress)
			{
				// An undo counts as a fixed-page undo only when the report uses fixed page layout.
				return _isFplReport;
			}
			return false;
		}

		private void UndoListChangedHandler(object sender, EventArgs e)
		{
			if (_fixedPageToUpdate != null)
			{
				// The deferred page is handled once and then cleared.
				HandlePages(_fixedPageToUpdate);
			}
			_fixedPageToUpdate = null;
		}

		private void UndoingHandler(object sender, EventArgs e)
		{
			//disable update action if any of the queued updates is run
			_batchMode = true;
		}

		private void UndoneHandler(object sender, EventArgs e)
		{
			// Queued actions run now that the undo is complete.
			_batchMode = false;
			FlushActions();
			if (_fixedPageToUpdate != null)
			{
				HandlePages(_fixedPageToUpdate);
			}
			_fixedPageToUpdate = null;
			// The rest applies only to fixed-page reports whose latest undo entry is not a data or
			// image change.
			if (DesignerUtilities.GetFixedPageDefinition(this.PageReport.Report) == null ||
				!IsFixedPageShouldBeUpdated(sender as UndoService))
				return;
			var components = SelectionService.GetSelectedComponents();
			// True when the designer's primary selection is a page descriptor.
			var wasSingleSelection = SelectionService.PrimarySelection != null && SelectionService.PrimarySelection is PageDescriptor;
			var isUndoTopLevelItemSelected = false;
			bool isDataItemSelected = false;

			if (_selectedItem != null)
			{
				if (_selectedItem.Tag is RootTag)
				{
					isUndoTopLevelItemSelected = ((RootTag)_selectedItem.Tag == RootTag.Parameters) ||
												   ((RootTag)_selectedItem.Tag == RootTag.DataSources);
				}
				else
				{
					isDataItemSelected =
						_selectedItem.Tag is IDataSet ||
						_selectedItem.Tag is DataSource ||
						_selectedItem.Tag is ReportParameter;
				}
			}
			// The page is selected only if no data source, data set, parameter or their roots are
			// selected in the tree and nothing is selected in the designer.
			var needToSelectFirstPage = !(isDataItemSelected || isUndoTopLevelItemSelected) &&
										(components == null || components.Count == 0);
			// A full rebuild replaces the outline nodes, so the earlier selection must be found
			// again below.
			_outlineRoot.Children = WrapComponent(PageReport.Report).Children;
			var page = DesignerUtilities.GetFplDesigner(this.PageReport.Report, DesignerHost).ActivePage;
			SelectPageItem(page, needToSelectFirstPage || wasSingleSelection);
			if (SelectionService.PrimarySelection != null && SelectionService.PrimarySelection is ReportItem)
			{
				// After the rebuild, the node whose label matches the selected report item's name
				// becomes selected.
				var itemToSelect = BreadthFirstFind(_outlineRoot.Children, item => item.Label == ((ReportItem)SelectionService.PrimarySelection).Name);
				if (itemToSelect != null)
				{
					_selectedItem = itemToSelect;
					RaiseSelectionChangedEvent();
				}
			}
		}

		private void SelectPageItem(Page? pageToSelect, bool restoreSelection)
		{
			if (pageToSelect != null)
			{
				// The page node is found by its tag, its children are merged with a fresh wrap,
				// and it becomes selected only when restoreSelection is true.
				var activePageItem = BreadthFirstFind(_outlineRoot.Children, pageToSelect);
				if (activePageItem != null)
				{
					UpdateDescendants(activePageItem, WrapComponent(pageToSelect).Children.Cast<ExplorerItem2>());
					if (restoreSelection)
					{
						SelectedItem = activePageItem;
					}
				}
			}
		}

		private void HandleHeaderFooter(System.ComponentModel.Design.ComponentChangedEventArgs e)
		{
			var newValue = e.NewValue as PageHeaderFooter;
			// A node is added only if no node is tagged with this header or footer yet.
			if (FindElementByTag(newValue) == null)
			{
				// The node goes under the node of the header or footer's grandparent, or under the
				// outline root if there is none.
				var parent = FindElementByTag(newValue.Parent.Parent) ?? _outlineRoot;
				if (string.Equals(e.Member.Name, "PageHeader"))
				{
					// A page header goes before the existing children and a page footer after
					// them.
					var newchildren = new[] { WrapComponent(newValue) }.Concat(parent.Children).ToArray();
					parent.Children = newchildren;
				}
				if (string.Equals(e.Member.Name, "PageFooter"))
				{
					var newchildren = parent.Children.Concat(new[] { WrapComponent(e.NewValue as IReportComponent) }).ToArray();
					parent.Children = newchildren;
				}
			}
		}
	}
}
