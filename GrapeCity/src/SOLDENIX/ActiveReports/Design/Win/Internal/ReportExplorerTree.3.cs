/*
 * Keeps the report explorer tree in step with the report designer. Data set nodes are built with a
 * busy indicator, and their fields and child data sets are filled from a schema on a thread-pool
 * worker, or inline if queuing fails. OnComponentChangedHandler routes each component change to a
 * partial rebuild: data sources, outline, embedded images, style sheets, DV charts, tablixes,
 * grids, headers, slicers or parameters. It then picks the node to select. Fixed-page updates that
 * arrive while an undo service exists are parked in _fixedPageToUpdate. The undo-list and undone
 * handlers apply them later, and Undoing/Undone switch _batchMode so collection updates are queued
 * and then flushed.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using DataSetExtensions = GrapeCity.ActiveReports.Rdl.Model.DataSetExtensions;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class ReportExplorerTree : ExplorerModelBase
	{
		private IEnumerable<ITreeViewItem> WrapLegendCollectionFromDvChart(IEnumerable<LegendDesigner> a)
		{
			// ToList forces every legend to be wrapped now, so the returned read-only list does
			// not re-run the selector each time it is enumerated.
			return a.Cast<LegendDesigner>().Select(by => WrapLegendFromDvChart(by)).ToList().AsReadOnly();
		}

		private ITreeViewItem WrapLegendFromDvChart(LegendDesigner a)
		{
			return CreateExplorerItem(a.GetDisplayName(), NoItems, a, false, DvChartLegendNodeImage, true);
		}

		private ITreeViewItem WrapGlobalLegendFromDvChart(GlobalLegendDesigner a)
		{
			// The global legend takes a fixed resource label instead of a display name.
			return CreateExplorerItem(CommonResources.DvChartGlobalLegend, NoItems, a, false, DvChartLegendNodeImage, true);
		}

		private IEnumerable<ITreeViewItem> WrapPlotCollectionFromDvChart(IEnumerable<PlotDesigner> a)
		{
			return a.Cast<PlotDesigner>().Select(by => WrapPlotFromDvChart(by)).ToList().AsReadOnly();
		}

		private ITreeViewItem WrapPlotFromDvChart(PlotDesigner a)
		{
			return CreateExplorerItem(a.GetDisplayName(), NoItems, a, false, DvChartPlotNodeImage, true);
		}

		private ITreeViewItem WrapDataSet(DataSource dataSource, IDataSet dataSet)
		{
			// Counts each call, one per data set node created.
			++FOR_TESTS_ONLY_DataSetWrappingCount;
			var dataSetItem = CreateExplorerItem(dataSet.Name, NoItems, dataSet, false, ImageHelper2.MakeTransparentCopy(DataSetNodeImage), true);
			// Start a busy indicator and fill all UI asynchronously.
			dataSetItem.ShowBusyIndicator = true;
			AsyncPopulateFields(dataSetItem, dataSource, dataSet);

			return dataSetItem;
		}

		private void AsyncPopulateFields(ExplorerNode a, DataSource b, IDataSet c)
		{
			var context = new PopulateFieldsContext();
			context.Owner = this;
			context.dataSetItem = a;
			context.dataSource = b;
			context.dataSet = c;
			var queueSuccess = false;
			try
			{
				// The caller's culture and UI culture are stored on the context together with the
				// node, data source and data set handed to the work item.
				context.currentCulture = Thread.CurrentThread.CurrentCulture;
				context.currentUICulture = Thread.CurrentThread.CurrentUICulture;
				queueSuccess = ThreadPool.QueueUserWorkItem(context.RunPopulateFields);
			}
			catch (NotSupportedException)
			{
			}
			// If the work item could not be queued (false result or NotSupportedException), the
			// fields are built inline on the calling thread so the node does not stay busy.
			if (!queueSuccess)
			{
				// Fall back to updating fields synchronously when ThreadPool fails.
				PopulateFields(context.dataSetItem, context.dataSource, context.dataSet);
			}
		}

		private void PopulateFields(ExplorerNode a, DataSource b, IDataSet c)
		{
			DataSchemaResult schemaInfo = null;

			// After disposal nothing is touched, so the node keeps its busy indicator.
			if (_isDisposed)
			{
				return;
			}
			try
			{
				// A data source with no cached credentials gets an empty Credentials(null, null)
				// pair.
				var credentials = CredentialsCacheService.GetCredentials(b) ?? new Credentials(null, null);
				// With no schema provider the schema is null, and that null is still written to
				// the cache.
				schemaInfo = SchemaProvider?.GetSchema(b, c, credentials);
				SchemaCacheService?.SetSchema(c, schemaInfo);
			}
			finally
			{
				a.Children = WrapNestedItems(b, c);
				a.ShowBusyIndicator = false;
			}
		}

		/// <summary>
		/// Builds one data set's children: its fields first, then a node for each child data set,
		/// each filled recursively through CreateNestedItem. It returns an empty array when there
		/// is no schema cache service.
		/// </summary>
		private IEnumerable<ITreeViewItem> WrapNestedItems(DataSource a, IDataSet b)
		{
			var context = new NestedItemsContext();
			context.dataSet = b;
			context.Owner = this;
			context.dataSource = a;
			var schemaCache = SchemaCacheService;
			if (schemaCache == null)
				return new ITreeViewItem[0];
			context.schema = schemaCache.GetSchema(context.dataSet);

			// This query is lazy and only runs at AddRange below. By then the context already
			// holds the parent-field names and the CSV flag.
			var nestedItems = Report.DataSets.Cast<IDataSet>()
				.Where(context.IsChildDataSetByName)
				.Select(context.CreateNestedItemFor);
			// Parent field names of all child data sets are collected before the fields are
			// filtered with IsNotNestedParentField.
			context.nestedItemsParentFields = Report.DataSets
				.Where(context.IsChildDataSet)
				.Select(ds => DataSetExtensions.GetParentFieldName(ds))
				.ToArray();
			context.isCsv = DataSetUtils.IsCsvDataSource(ServiceProvider, context.dataSource);

			var fieldsAndNestedDataSets = context.dataSet.Fields
				.Where(context.IsNotNestedParentField)
				.Select(context.CreateItemFor)
				.ToList();
			fieldsAndNestedDataSets.AddRange(nestedItems);
			return fieldsAndNestedDataSets.AsReadOnly();
		}

		private ITreeViewItem CreateItem(IDataSet a, Field b, DataSchemaResult c, bool d)
		{
			var schemaField = FindSchemaField(c, b, d);
			// A field with no matching schema entry is typed as object.
			var type = schemaField?.DataType ?? typeof(object);
			var item = new DataFieldTag(a, b.Name, type);
			return CreateExplorerItem(b.Name, NoItems, item, true, ImageHelper2.MakeTransparentCopy(FieldNodeImage), true);
		}

		private ITreeViewItem CreateNestedItem(DataSource a, IDataSet b)
		{
			var fieldsAndNestedDataSets = WrapNestedItems(a, b);
			return CreateExplorerItem(b.Name, fieldsAndNestedDataSets, b, false, ImageHelper2.MakeTransparentCopy(DataSetNodeImage), true);
		}

		/// <summary>
		/// Finds the schema field by a case-insensitive invariant-culture name match and returns
		/// the first hit. When c is true the field's DataField is compared instead of its Name.
		/// Example: Name "Total", DataField "amount", c true matches schema field "AMOUNT". It
		/// returns null when the field or the schema's field list is null.
		/// </summary>
		private static SchemaField FindSchemaField(DataSchemaResult a, Field b, bool c)
		{
			var compareWithDataField = c;
			var field = b;
			if (field == null || a?.Fields == null)
			{
				return null; // field collection for parent dataset doesn't exists
			}
			return a.Fields.FirstOrDefault(by => by != null && string.Compare(by.Name, compareWithDataField ? field.DataField : field.Name, true, System.Globalization.CultureInfo.InvariantCulture) == 0);
		}

		private void OnComponentChangedHandler(object a, ComponentChangedEventArgs b)
		{
			// A rename or field change on a data set rebuilds the whole data sources subtree and
			// ends the handler, so no other branch runs for that event.
			if (IsDataUpdatesEnabled && ((b.Component is IDataSet) || (b.Component is DataSetDesigner.DesignFieldCollection)) && b.Member != null && (b.Member.Name == "ComponentName" || b.Member.Name == "Fields"))
			{
				RebuildDataSourcesSubtree();
				return;
			}

			if (b.Member?.Name == "ReportSections")
			{
				UpdateDescendants(_outlineRoot, WrapComponent(Report).Children.Cast<ExplorerNode>());
			}

			// With an undo service present, the page is only recorded. UndoListChangedHandler or
			// UndoneHandler applies it later, and a later change overwrites the earlier one.
			if (b.Component is FixedPage)
			{
				var newFixedPage = (FixedPage)b.Component;
				if (UndoService != null)
				{
					_fixedPageToUpdate = newFixedPage;
					return;
				}

				HandlePages(newFixedPage);
				return;
			}

			if (b.Component is AxesCollection || b.Component is LegendCollection || b.Component is PlotCollection)
			{
				// During undo (_batchMode) the outline refresh is queued and runs when
				// UndoneHandler flushes the actions.
				if (_batchMode)
				{
					EnqueueUpdateAction("Update children", () =>
					{
						_outlineRoot.Children = WrapComponent(PageReport.Report).Children;
					});
				}
				else
					_outlineRoot.Children = WrapComponent(PageReport.Report).Children;
			}
			// A change to an axis, plot or legend designer refreshes the chart that owns it. If
			// Parent is not a Chart, a null is passed.
			if (b.Component is AxisDesigner)
				HandleDvChart(((AxisDesigner)b.Component).Parent as Chart);
			if (b.Component is PlotDesigner)
				HandleDvChart(((PlotDesigner)b.Component).Parent as Chart);
			if (b.Component is LegendDesigner)
				HandleDvChart(((LegendDesigner)b.Component).Parent as Chart);

			//Tablix Children Changed
			if (b.Component is IComponentInternal && ((IComponentInternal)b.Component).Site != null)
			{
				// A child of a tablix is found through its site name. Layout-only members
				// (location, size, width, height) return from the whole handler without refreshing
				// the tablix.
				var parentComponent = ResolveParentComponent((IComponentInternal)b.Component);
				if (parentComponent is Tablix)
				{
					if (b.Member != null && (b.Member.Name.Equals("ComponentLocation") || b.Member.Name.Equals("ComponentSize") || b.Member.Name.Equals("Size") || b.Member.Name.Equals("Width") || b.Member.Name.Equals("Height")))
						return;
					HandleTablix(parentComponent as Tablix);
				}
			}

			//Tablix Changed
			if (b.Component is Tablix)
			{

				if (b.Member != null && (b.Member.Name.Equals("ComponentLocation") || b.Member.Name.Equals("ComponentSize")))
					return;
				HandleTablix(b.Component as Tablix);
			}

			if (b.Component is GridRowColumn)
			{
				HandleGridRowColumn(b.Component as GridRowColumn);
			}

			if (b.NewValue is PageHeaderFooter)
			{
				HandleHeaderFooter(b);
			}

			if (b.Component is DesignReportSlicersCollection)
			{
				HandleReportSlicersCollectionChanged(b);
			}

			if (b.Component is DesignReportSlicer)
			{
				HandleReportSlicerChanged(b);
			}

			// Every branch below applies only to a change on the Report itself that names a
			// member.
			if (!(b.Component is Report) || b.Member == null)
			{
				return;
			}

			if (string.Equals(b.Member.Name, "ReportParameters"))
			{
				HandleReportParameters(b);
			}

			if (nameof(Report.EmbeddedImages).Equals(b.Member.Name) || nameof(Report.Themes).Equals(b.Member.Name))
			{
				// The images subtree is rebuilt before selection so the lookup below sees the new
				// nodes.
				_imagesRoot.Children = CreateEmbeddedImagesSubtree(Report);
				if (b.NewValue is Collection<EmbeddedImage>)
				{
					var newItems = b.NewValue as Collection<EmbeddedImage>;
					var oldItems = b.OldValue as Collection<EmbeddedImage>;

					// If count is less than old store, some images has been removed, select Images
					if (oldItems != null && newItems.Count < oldItems.Count)
					{
						// The field is set directly and the event raised by hand, without going
						// through the SelectedItem property.
						_selectedItem = _imagesRoot;
						RaiseSelectionChangedEvent();
					}
					else
					{
						// Select added image
						if (oldItems != null && (newItems.Count > oldItems.Count || (newItems.Count > 0 && newItems.Count == oldItems.Count)))
						{
							var newElem = newItems.Except(oldItems, EmbeddedImageComparer.Instance).FirstOrDefault();
							_selectedItem = newElem == null ? _imagesRoot : _imagesRoot.Children.FirstOrDefault(by => by.Label == newElem.Name);
							UpdateCommandsState();
							RaiseSelectionChangedEvent();
						}
					}
				}
			}

			if (nameof(Report.EmbeddedStyleSheets).Equals(b.Member.Name))
			{
				_styleSheetsRoot.Children = CreateEmbeddedStyleSheetsSubtree(Report);
			}

			if (IsDataUpdatesEnabled)
			{
				if (b.NewValue is DataSourceCollection || b.NewValue is DataSetCollection)
				{
					_dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
					if (b.NewValue is Collection<DataSource>)
					{
						var newItems = b.NewValue as Collection<DataSource>;
						var oldItems = b.OldValue as Collection<DataSource>;

						// If count is less than old store, some DataSource has been removed, select Data Sources
						if (oldItems != null && newItems.Count < oldItems.Count)
						{
							// Selection here goes through the SelectedItem property, not the
							// field.
							SelectedItem = _dataSourcesRoot;
						}
						else
						{
							// Select added DataSource or DataSet items
							if (oldItems != null &&
								(newItems.Count > oldItems.Count ||
								(newItems.Count > 0 && newItems.Count == oldItems.Count)))
							{
								var newElem = newItems.Except(oldItems, DataSourceComparer.Instance).FirstOrDefault();
								SelectedItem = newElem == null ? _dataSourcesRoot : _dataSourcesRoot.Children.FirstOrDefault(by => by.Label == newElem.Name);
							}
						}
					}
					else if (b.NewValue is Collection<IDataSet>)
					{
						var newItems = b.NewValue as Collection<IDataSet>;
						var oldItems = b.OldValue as Collection<IDataSet>;

						// If count is less than old store, some DataSet has been removed, select Data Sources
						if (oldItems != null && newItems.Count < oldItems.Count)
						{
							// On removal, the removed data set's own data source node is selected,
							// matched by label against Query.DataSourceName. If it is not found,
							// the Data Sources root is selected.
							var newElem = oldItems.Except(newItems, DataSetComparer.Instance).FirstOrDefault();
							if (newElem != null)
							{
								var dataSourceItem = _dataSourcesRoot.Children.FirstOrDefault(by => by.Label == newElem.Query.DataSourceName);

								SelectedItem = dataSourceItem == null ? _dataSourcesRoot : dataSourceItem;
							}
							else
							{
								SelectedItem = _dataSourcesRoot;
							}
						}
						else
						{
							// Select added DataSource or DataSet items
							if (oldItems != null &&
								(newItems.Count > oldItems.Count ||
								(newItems.Count > 0 && newItems.Count == oldItems.Count)))
							{
								var newElem = newItems.Except(oldItems, DataSetComparer.Instance).FirstOrDefault();
								// Data set nodes sit one level under data source nodes, so the
								// search flattens the grandchildren.
								SelectedItem = newElem == null ? _dataSourcesRoot : _dataSourcesRoot.Children.SelectMany(by => by.Children).FirstOrDefault(ds => ds.Label == newElem.Name);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Only the first dot-separated part of the site name is matched. Example: "Tablix1.Cell3"
		/// looks up the component sited as "Tablix1". It returns null when no component has that
		/// site name.
		/// </summary>
		private IComponent ResolveParentComponent(IComponentInternal a)
		{
			// determine parent component by site name where child is located (only the top level name is qualified)
			var parentName = a.Site.Name.Split('.')[0];
			return DesignerHost.Container.Components.Cast<IComponent>().FirstOrDefault(by => by.Site != null && by.Site.Name == parentName);
		}

		private void HandleDvChart(Chart a)
		{
			var context = new DvChartSubtreeContext();
			context.Owner = this;
			context.dvCharDesigner = DesignerHost.GetDesigner(a) as DvChartDesigner;
			context.explItem = FindElementByTag(a);
			// Nothing is queued when the chart has no DvChart designer or no node in the tree.
			if (context.dvCharDesigner == null || context.explItem == null)
			{
				return;
			}

			EnqueueUpdateAction(a.ToString(), context.UpdateDvChartDescendants, true, false);
		}

		private void HandleTablix(Tablix a)
		{
			var context = new TablixContentContext();
			context.Owner = this;
			context.tablix = a;
			context.explItem = FindElementByTag(context.tablix);
			if (context.explItem == null)
			{
				return;
			}

			EnqueueUpdateAction(context.tablix.ToString(), context.ApplyTablixContent, true, false);
		}

		private void HandleGridRowColumn(GridRowColumn a)
		{
			var context = new GridContentContext();
			context.Owner = this;
			// A row or column with no report item designer is ignored. Otherwise the grid refresh
			// targets the designer's ReportItem, not the row or column.
			var designer = a.Designer as ReportItemDesigner;
			if (designer == null)
			{
				return;
			}

			context.item = designer.ReportItem;
			context.explItem = FindElementByTag(context.item);
			if (context.explItem == null)
			{
				return;
			}

			EnqueueUpdateAction(context.item.ToString(), context.ApplyGridContent);
		}

		#region Fixed page part

		private void HandlePages(FixedPage a)
		{
			// Skipped for a null page, a page without a FixedPageDesigner, or an undo in progress
			// on a fixed-page report.
			if (a == null)
			{
				return;
			}

			var designer = DesignerHost.GetDesigner(a) as FixedPageDesigner;
			if (designer == null)
			{
				return;
			}

			if (IsFixedPageUndoInProgress())
			{
				return;
			}

			// The selected page is captured before the outline sync, so the active page is
			// reselected only if it was already the one selected.
			var pagesHelperSelected = SelectedItem == null ? null : SelectedItem.Tag as Page;

			// Synchronize root page
			UpdateDescendants(_outlineRoot, WrapComponent(Report).Children.Cast<ExplorerNode>());
			// _needSelectTab stays false only while the page is reselected and is restored right
			// after.
			_needSelectTab = false;
			SelectPageItem(designer.ActivePage, designer.ActivePage == pagesHelperSelected);
			_needSelectTab = true;
		}

		// Set Parent property for every node, add new nodes, remove redundant nodes
		private static void UpdateDescendants(ExplorerNode a, IEnumerable<ExplorerNode> b)
		{
			var newItems = new List<ExplorerNode>();
			foreach (var newItem in b)
			{
				var item = (ExplorerNode)a.Children.FirstOrDefault(by => by.Tag == newItem.Tag);
				if (item != null)
				{
					item.Parent = a;
					item.Label = newItem.Label;
					newItems.Add(item);
					UpdateDescendants(item, newItem.Children.Cast<ExplorerNode>());
					continue;
				}

				newItem.Parent = a;
				newItems.Add(newItem);
			}

			// Compare old and new items
			if (!newItems.SequenceEqual(a.Children.Cast<ExplorerNode>()))
			{
				a.Children = newItems.Cast<ITreeViewItem>();
			}
		}

		/// <summary>
		/// Returns false without an undo service or undo list, and true for an empty list.
		/// Otherwise it is true unless the first undo entry is one of the four listed data source,
		/// data set or embedded image property commands.
		/// </summary>
		private static bool IsFixedPageShouldBeUpdated(UndoService a)
		{
			if (a == null)
			{
				return false;
			}

			var undoNames = a.GetUndoListNames();
			if (undoNames == null)
			{
				return false;
			}

			// This is first command in the list
			if (undoNames.Length == 0)
			{
				return true;
			}

			return undoNames[0] != "Set 'Report' property 'DataSources'"
			   && undoNames[0] != "Set 'Report' property 'DataSets'"
			   && undoNames[0] != "Set 'Report' property 'EmbeddedImages'"
			   && undoNames[0] != "Set 'DataSources' for Report";
		}

		private bool IsFixedPageUndoInProgress()
		{
			if (UndoService != null)
			{
				if (UndoService.UndoInProgress)
				{
					// An undo counts as in progress here only for a fixed-page report.
					return _isFplReport;
				}
			}

			return false;
		}

		private void UndoListChangedHandler(object a, EventArgs b)
		{
			if (_fixedPageToUpdate != null)
			{
				HandlePages(_fixedPageToUpdate);
			}

			_fixedPageToUpdate = null;
		}

		private void UndoingHandler(object a, EventArgs b)
		{
			// Makes collection changes in OnComponentChangedHandler queue their outline refresh
			// instead of applying it.
			_batchMode = true; // just to do not fire SelectedItem
		}

		private void UndoneHandler(object a, EventArgs b)
		{
			_batchMode = false;
			// Queued actions run first, then the parked fixed page, before the outline is rebuilt
			// below.
			FlushActions();
			if (_fixedPageToUpdate != null)
			{
				HandlePages(_fixedPageToUpdate);
			}

			_fixedPageToUpdate = null;

			if (ReportDesignHelpers.GetFixedPageDefinition(PageReport.Report) == null || !IsFixedPageShouldBeUpdated(a as UndoService))
			{
				return;
			}

			var selectedComponents = SelectionService.GetSelectedComponents();
			var isPageSelected = SelectionService.PrimarySelection != null && SelectionService.PrimarySelection is PageDescriptor;

			var parameterHelperSelected = false;
			var dataSourceHelperSelected = false;

			if (_selectedItem != null)
			{
				if (_selectedItem.Tag is RootTag)
				{
					// The Parameters or DataSources root counts as a helper selection. Any other
					// node tagged with a data set, data source or parameter counts as a data
					// selection.
					parameterHelperSelected = (RootTag)_selectedItem.Tag == RootTag.Parameters || (RootTag)_selectedItem.Tag == RootTag.DataSources;
				}
				else
				{
					dataSourceHelperSelected = _selectedItem.Tag is IDataSet || _selectedItem.Tag is DataSource || _selectedItem.Tag is ReportParameter;
				}
			}

			// The page is selected only when no data or parameter node is selected and the
			// selection service holds nothing, or when a page is already the primary selection.
			var doSelectComponent = !dataSourceHelperSelected && !parameterHelperSelected && (selectedComponents == null || selectedComponents.Count == 0);

			//Update outline
			_outlineRoot.Children = WrapComponent(PageReport.Report).Children;

			// Select again
			var activePage = ReportDesignHelpers.GetFplDesigner(PageReport.Report, DesignerHost).ActivePage;
			SelectPageItem(activePage, doSelectComponent || isPageSelected);

			// A selected report item is reselected in the tree by a breadth-first search for a
			// node whose label equals the item's name.
			if (SelectionService.PrimarySelection != null && SelectionService.PrimarySelection is ReportItem)
			{
				var item = ExplorerModelBase.BreadthFirstFind(_outlineRoot.Children, obj => obj.Label == ((ReportItem)SelectionService.PrimarySelection).Name);
				if (item != null)
				{
					_selectedItem = item;
					RaiseSelectionChangedEvent();
				}
			}
		}

		/// <summary>
		/// Finds the page's node, syncs its children with a fresh wrap because page items may have
		/// been added or removed, and selects it only when b is true. It does nothing if the page
		/// or its node is not found.
		/// </summary>
		private void SelectPageItem(Page a, bool b)
		{
			if (a != null)
			{
				var item = BreadthFirstFind(_outlineRoot.Children, a);
				if (item != null)
				{
					// Sync Outline items, because some page items can be removed or added
					UpdateDescendants(item, WrapComponent(a).Children.Cast<ExplorerNode>());
					if (b)
					{
						SelectedItem = item;
					}
				}
			}
		}

		#endregion
	}
}
