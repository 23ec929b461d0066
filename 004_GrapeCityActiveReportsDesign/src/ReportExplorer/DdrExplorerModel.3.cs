/*
 * Builds the explorer tree nodes for data sets, their fields and nested data sets, and for chart
 * designer parts, and reacts to designer component-change events by rebuilding or updating
 * subtrees and moving the selection. A data set node starts empty with a busy indicator, and its
 * fields are filled in on a thread-pool thread. That thread fetches the schema with cached
 * credentials, stores it in the schema cache, and then builds the child nodes from that cache. The
 * change handler tests the changed component and member in a fixed sequence, and several branches
 * return early so that the later checks never run for that event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    using Image = System.Drawing.Image;
    using HeaderFooterDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.HeaderFooterDesigner;
    internal partial class DdrExplorerModel : ExplorerModelBase
    {
        /// <summary>
        /// ToList forces each data set to be wrapped, and its background field load started,
        /// exactly once here rather than on every enumeration of the lazy Select.
        /// </summary>
        private IEnumerable<IExplorerItem> WrapDataSets(DataSource dataSource, IEnumerable<IDataSet> dataSets)
            => dataSets.Select(item => WrapDataSet(dataSource, item)).ToList().AsReadOnly();

        /// <summary>
        /// Children come in a fixed order: header, plot area, plots, then footer, and any part that
        /// is absent is skipped.
        /// </summary>
        private IEnumerable<IExplorerItem> CreateDvChartSubtree(DvChartDesigner designer)
        {
            var itemList = new List<IExplorerItem>();
            if (designer.Header != null)
                itemList.Add(WrapHeaderFooterFromDvChart(designer.Header, CommonResources.DvChartHeader, DvChartHeaderNodeImage));
            if (designer.PlotArea != null)
                itemList.Add(WrapPlotAreaFromDvChart(designer.PlotArea));
            // The type pattern also rejects null, so a null Plots adds nothing.
            if (designer.Plots is PlotCollection plots)
                itemList.AddRange(WrapPlotCollectionFromDvChart(plots));
            if (designer.Footer != null)
                itemList.Add(WrapHeaderFooterFromDvChart(designer.Footer, CommonResources.DvChartFooter, DvChartFooterNodeImage));

            return itemList.AsReadOnly();
        }

        /// <summary>
        /// Header and footer nodes are leaves with no children.
        /// </summary>
        private IExplorerItem WrapHeaderFooterFromDvChart(HeaderFooterDesigner designer, string label, Image image)
        {
            var item = CreateExplorerItem(label, NoItems, designer, false, image, true);

            return item;
        }

        private IExplorerItem WrapPlotAreaFromDvChart(PlotAreaDesigner designer)
        {
            var subITems = new List<IExplorerItem>();
            // The axes are copied to a list so that the check and the wrapping enumerate the same
            // snapshot.
            var axes = designer.Axes.ToList();
            if (axes != null && axes.Any())
                subITems.AddRange(WrapAxisCollectionFromDvChart(axes));

            var plotareaItem = CreateExplorerItem(CommonResources.DvChartPlotArea, subITems, designer, true, DvChartPlotAreaNodeImage, true);
            // The plot area opens automatically only when it has at least one axis node.
            plotareaItem.AutoExpand = subITems.Any();

            return plotareaItem;
        }

        /// <summary>
        /// Select is lazy; the caller's AddRange enumerates it once, creating one node per axis.
        /// </summary>
        private IEnumerable<IExplorerItem> WrapAxisCollectionFromDvChart(IEnumerable<AxisDesigner> designers)
            => designers.Select(item => WrapAxisFromDvChart(item));

        private IExplorerItem WrapAxisFromDvChart(AxisDesigner axis)
        {
            var axisItem = CreateExplorerItem(axis.GetDisplayName(), NoItems, axis, false, DvChartAxisNodeImage, true);

            return axisItem;
        }

        private IEnumerable<IExplorerItem> WrapLegendCollectionFromDvChart(IEnumerable<LegendSeriesDesigner> designers)
            => designers.Select(item => WrapLegendFromDvChart(item));

        private IExplorerItem WrapLegendFromDvChart(LegendSeriesDesigner legend)
        {
            var legendItem = CreateExplorerItem(legend.GetDisplayName(), NoItems, legend, false, DvChartLegendNodeImage, true);

            return legendItem;
        }

        private IEnumerable<IExplorerItem> WrapPlotCollectionFromDvChart(IEnumerable<PlotDesigner> designers)
            => designers.Select(item => WrapPlotFromDvChart(item));

        private IExplorerItem WrapPlotFromDvChart(PlotDesigner plot)
        {
            var subITems = new List<IExplorerItem>();
            // Only legends the plot reports as supported become children; a null or empty result
            // leaves the plot node with no children.
            IEnumerable<LegendSeriesDesigner> legends = plot.GetSupportedLegends();
            if (legends != null && legends.Any())
                subITems.AddRange(WrapLegendCollectionFromDvChart(legends));
            var plotItem = CreateExplorerItem(plot.GetDisplayName(), subITems, plot, false, DvChartPlotNodeImage, true);

            return plotItem;
        }

        /// <summary>
        /// The node is returned at once with no children and the busy indicator on; PopulateFields
        /// later replaces the children and clears the indicator.
        /// </summary>
        private IExplorerItem WrapDataSet(DataSource dataSource, IDataSet dataSet)
        {
            FOR_TESTS_ONLY_DataSetWrappingCount++;

            var dataSetItem = CreateExplorerItem(dataSet.Name, NoItems, dataSet, true, DataSetNodeImage, true);
            dataSetItem.ShowBusyIndicator = true;
            AsyncPopulateFields(dataSetItem, dataSource, dataSet);
            return dataSetItem;
        }

        private void AsyncPopulateFields(ExplorerItemBase dataSetItem, DataSource dataSource, IDataSet dataSet)
        {
            // The caller's cultures are captured so the work item runs with them rather than with
            // whatever culture the pool thread happens to have.
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            var currentUICulture = Thread.CurrentThread.CurrentUICulture;

            var queued = false;
            try
            {
                queued = ThreadPool.QueueUserWorkItem(_ =>
                {
                    // The pool thread's own cultures are kept and restored in the finally block,
                    // so later work on that thread is unaffected.
                    var priorCurrentCulture = Thread.CurrentThread.CurrentCulture;
                    var priorCurrentUICulture = Thread.CurrentThread.CurrentUICulture;

                    try
                    {
                        Thread.CurrentThread.CurrentCulture = currentCulture;
                        Thread.CurrentThread.CurrentUICulture = currentUICulture;

                        // An exception thrown here is caught below and not rethrown, so it cannot
                        // end the process from a pool thread; PopulateFields has already set the
                        // children and cleared the busy flag in its own finally.
                        PopulateFields(dataSetItem, dataSource, dataSet);
                    }
                    catch (Exception)
                    {
                        var disposed = _isDisposed;
                    }
                    finally
                    {
                        Thread.CurrentThread.CurrentCulture = priorCurrentCulture;
                        Thread.CurrentThread.CurrentUICulture = priorCurrentUICulture;
                    }
                });
            }
            catch (NotSupportedException)
            {
            }

            // If QueueUserWorkItem returned false or threw NotSupportedException, the fields load
            // synchronously on the calling thread, so the node is still filled.
            if (!queued)
            {
                PopulateFields(dataSetItem, dataSource, dataSet);
            }
        }

        private void PopulateFields(ExplorerItemBase dataSetItem, DataSource dataSource, IDataSet dataSet)
        {
            // After disposal it returns without touching the node, which leaves the busy indicator
            // on.
            if (_isDisposed)
                return;

            try
            {
                // With no cached credentials, a Credentials holding two null values is passed
                // instead.
                var credentials = _credentialsCacheService.GetCredentials(dataSource) ?? new Credentials(null, null);
                // A missing provider yields a null schema, which is still stored when a cache
                // exists.
                var schema = SchemaProvider?.GetSchema(dataSource, dataSet, credentials);
                SchemaCacheService?.SetSchema(dataSet, schema);
            }
            finally
            {
                // This runs even when the schema load throws, so the node gets children from
                // whatever the cache holds and stops showing busy; the exception then propagates
                // to the caller.
                dataSetItem.Children = WrapNestedItems(dataSource, dataSet);
                dataSetItem.ShowBusyIndicator = false;
            }
        }

        /// <summary>
        /// The children of a data set are its fields, minus those used as parent fields of child
        /// data sets, followed by the child data sets, built recursively.
        /// </summary>
        private IEnumerable<IExplorerItem> WrapNestedItems(DataSource dataSource, IDataSet dataSet)
        {
            var schemaCache = SchemaCacheService;

            // Without a schema cache the node gets no children at all, not even its fields.
            if (schemaCache == null)
                return Array.Empty<IExplorerItem>();

            var schema = schemaCache.GetSchema(dataSet);

            // Child data sets are matched by parent name ignoring case; the query is lazy, so the
            // recursive wrapping happens when AddRange enumerates it.
            var nestedItems = Report.DataSets
                .Cast<IDataSet>()
                .Where(ds => string.Equals(ds.GetParentDataSetName(), dataSet.Name, StringComparison.InvariantCultureIgnoreCase))
                .Select(ds => CreateNestedItem(dataSource, ds));

            // Here the parent name is compared with ==, which is ordinal and case-sensitive; the
            // collected parent field names are excluded from the field list below.
            var nestedItemsParentFields = Report.DataSets.Where(x => x.GetParentDataSetName() == dataSet.Name).Select(x => x.GetParentFieldName()).ToArray();

            // For CSV data sources, schema fields are matched on each field's DataField instead of
            // its Name.
            bool isCsv = DataSetUtils.IsCsvDataSource(ServiceProvider, dataSource);
            var items = dataSet.Fields
                .Where(field => Array.IndexOf(nestedItemsParentFields, field.Name) < 0)
                    .Select(field => CreateItem(dataSet, field, schema, isCsv)).ToList();
            items.AddRange(nestedItems);

            return items.AsReadOnly();
        }

        private IExplorerItem CreateItem(IDataSet dataSet, Field field, ISchemaView schema, bool compareWithDataField)
        {
            // The node's data type comes from the matching schema field, or object when none is
            // found; the node wraps a SchemaFieldImp, not the Field itself.
            var schemaField = FindSchemaField(schema, field, compareWithDataField);
            var dataType = schemaField?.DataType ?? typeof(object);

            var item = new SchemaFieldImp(dataSet, field.Name, dataType);
            return CreateExplorerItem(field.Name, NoItems, item, true, FieldNodeImage, true);
        }

        private IExplorerItem CreateNestedItem(DataSource dataSource, IDataSet dataSet)
        {
            // The children of a nested data set are built with the same data source as its parent.
            var children = WrapNestedItems(dataSource, dataSet);
            return CreateExplorerItem(dataSet.Name, children, dataSet, true, DataSetNodeImage, true);
        }

        private static ISchemaField FindSchemaField(ISchemaView schema, Field field, bool compareWithDataField)
        {
            // A null field, schema or schema field list gives null; otherwise the first name match
            // wins, compared case-insensitively with the invariant culture. For example, a CSV
            // field with DataField "AMOUNT" matches a schema field named "amount".
            return field == null || schema?.Fields == null
                ? null
                : schema.Fields.FirstOrDefault(schemaField => schemaField != null && string.Compare(schemaField.Name, compareWithDataField ? field.DataField : field.Name, true, CultureInfo.InvariantCulture) == 0);
        }

        private void OnComponentChangedHandler(object sender, ComponentChangedEventArgs e)
        {
            // The AI data region cache is updated for every change, before any filtering.
            AIDataRegionsCacheBehavior.UpdateAIDataRegionsCache(e, _reportDesigner.HostingServiceContainer);

            if (IsDataUpdatesEnabled
                        && (e.Component is IDataSet || e.Component is DataSetDesigner.DesignFieldCollection))
            {
                // Only a rename or a change to the field list rebuilds the data sources subtree,
                // and the handler then stops.
                if (e.Member != null && (e.Member.Name == "ComponentName" || e.Member.Name == "Fields"))
                {
                    RebuildDataSourcesSubtree();
                    return;
                }
            }

            if (e.Member?.Name == "ReportSections")
            {
                // When report sections change, the outline root's descendants are updated from a
                // fresh wrap of the report.
                UpdateDescendants(_outlineRoot, WrapComponent(Report).Children.Cast<ExplorerItemBase>());
            }

            if (e.Component is FixedPage fixedPage)
            {
                // With an undo service the page is stored for later handling; otherwise it is
                // handled now, and either way the handler stops.
                if (UndoService != null)
                {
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
                // In batch mode the rewrap is queued instead of done immediately, so each change
                // in a batch does not rebuild the whole outline at once.
                if (_batchMode)
                {
                    EnqueueUpdateAction("Update children", () => _outlineRoot.Children = WrapComponent(PageReport.Report).Children);
                }
                else
                {
                    _outlineRoot.Children = WrapComponent(PageReport.Report).Children;
                }
            }

            // Chart design time update
            if (e.Component is AxisDesigner axisDesigner)
            {
                // If the parent is not a Chart, the as-cast passes null to HandleDvChart.
                HandleDvChart(axisDesigner.Parent as Core.ReportItems.Chart.Definition.Chart);
            }
            if (e.Component is PlotDesigner plotDesigner)
            {
                HandleDvChart(plotDesigner.Parent as Core.ReportItems.Chart.Definition.Chart);
            }
            if (e.Component is PointerCollection pointerCollection)
            {
                HandleDvChart(pointerCollection.Parent as Core.ReportItems.Chart.Definition.Chart);
            }

            // Tablix design time update
            if (e.Component is IComponentInternal subTablix && subTablix.Site != null)
            {
                // The parent is found through the site name; for example, a component sited
                // "Tablix1.Cell3" resolves to the component sited "Tablix1".
                if (ResolveParentComponent(subTablix) is Tablix parentTablix)
                {
                    // Layout-only changes on a tablix part skip the refresh, and this return ends
                    // the whole handler.
                    if (e.Member != null && (e.Member.Name.Equals("ComponentLocation") || e.Member.Name.Equals("ComponentSize") || e.Member.Name.Equals("Size") || e.Member.Name.Equals("Width") || e.Member.Name.Equals("Height")))
                        return;

                    HandleTablix(parentTablix);
                }
            }

            // Tablix design time update
            if (e.Component is Tablix tablix)
            {
                // On the tablix itself, only location and size changes are skipped.
                if (e.Member != null && (e.Member.Name.Equals("ComponentLocation") || e.Member.Name.Equals("ComponentSize")))
                    return;

                HandleTablix(tablix);
            }

            // Update Grid with RowHeader and Column
            if (e.Component is GridRowColumn gridRowColumn)
            {
                HandleGridRowColumn(gridRowColumn);
            }

            // Update page Headers/Footers
            if (e.NewValue is PageHeaderFooter)
            {
                // This branch is chosen by the type of the new value, whatever component changed.
                HandleHeaderFooter(e);
            }

            if (e.Component is DesignReportSlicersCollection)
            {
                HandleReportSlicersCollectionChanged(e);
            }

            if (e.Component is DesignReportSlicer)
            {
                HandleReportSlicerChanged(e);
            }

            // From here on, only member changes on the report itself are handled.
            if (!(e.Component is Report) || e.Member == null)
                return;

            if (string.Equals(e.Member.Name, "ReportParameters"))
            {
                HandleReportParameters(e);
            }

            if ("EmbeddedImages".Equals(e.Member.Name) || "Themes".Equals(e.Member.Name))
            {
                // The images subtree is rebuilt on image or theme changes before the selection is
                // chosen.
                _imagesRoot.Children = CreateEmbeddedImagesSubtree(Report);

                if (e.NewValue is Collection<EmbeddedImage> newImages && e.OldValue is Collection<EmbeddedImage> oldImages)
                {
                    // A shrinking collection selects the images root; otherwise the first added
                    // image is selected by name, so going from {A} to {A, B} selects the node
                    // labelled B.
                    if (oldImages != null && newImages.Count < oldImages.Count)
                    {
                        _selectedItem = _imagesRoot;
                        RaiseSelectionChangedEvent();
                    }
                    else if (oldImages != null && (newImages.Count > oldImages.Count || (newImages.Count > 0 && newImages.Count == oldImages.Count)))
                    {
                        // With equal counts, this finds a replaced image, or null when the sets
                        // match, which falls back to the root.
                        var newImage = newImages.Except(oldImages, EmbeddedImageComparer.Instance).FirstOrDefault();

                        _selectedItem = newImage == null // case when image added not explicitly via EmbeddedImages collection
                            ? _imagesRoot
                            : _imagesRoot.Children.FirstOrDefault(x => x.Label == newImage.Name);

                        // Command state is refreshed before the selection event so that handlers
                        // see the updated commands.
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
                    // The whole data sources subtree is rebuilt, and the selection is then set
                    // through the SelectedItem property.
                    _dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);

                    if (e.NewValue is Collection<DataSource> newDataSources && e.OldValue is Collection<DataSource> oldDataSources)
                    {
                        if (oldDataSources != null && newDataSources.Count < oldDataSources.Count)
                        {
                            SelectedItem = _dataSourcesRoot;
                            return;
                        }
                        else if (oldDataSources != null && (newDataSources.Count > oldDataSources.Count || (newDataSources.Count > 0 && newDataSources.Count == oldDataSources.Count))) // case when some dataset added with "new data source" option
                        {
                            // Going from [DS1] to [DS1, DS2] selects the node labelled DS2; with
                            // no difference the root is selected.
                            var newDataSource = newDataSources.Except(oldDataSources, DataSourceComparer.Instance).FirstOrDefault();
                            SelectedItem = newDataSource == null // case when source added not explicitly via DataSourceCollection
                                ? (IExplorerItem)_dataSourcesRoot
                                : _dataSourcesRoot.Children.FirstOrDefault(x => x.Label == newDataSource.Name);
                            return;
                        }
                    }
                    else if (e.NewValue is Collection<IDataSet> newDataSets && e.OldValue is Collection<IDataSet> oldDataSets)
                    {
                        if (oldDataSets != null && newDataSets.Count < oldDataSets.Count)
                        {
                            // For a removed data set, the node of its data source is selected by
                            // name, falling back to the root.
                            var dataSet = oldDataSets.Except(newDataSets, DataSetComparer.Instance).FirstOrDefault();
                            if (dataSet != null)
                            {
                                var dataSource = _dataSourcesRoot.Children.FirstOrDefault(x => x.Label == dataSet.Query.DataSourceName);
                                SelectedItem = dataSource ?? (IExplorerItem)_dataSourcesRoot;
                                return;
                            }

                            SelectedItem = _dataSourcesRoot;
                            return;
                        }
                        else if (oldDataSets != null && (newDataSets.Count > oldDataSets.Count || (newDataSets.Count > 0 && newDataSets.Count == oldDataSets.Count))) // case when some dataset added with "new dataset" option
                        {
                            // An added data set is searched for among the data set nodes under
                            // every data source node, and the first node whose label matches is
                            // taken.
                            var dataSet = newDataSets.Except(oldDataSets, DataSetComparer.Instance).FirstOrDefault();
                            SelectedItem = dataSet == null // case when dataset added not explicitly via DataSourceCollection
                                ? (IExplorerItem)_dataSourcesRoot
                                : _dataSourcesRoot.Children.SelectMany(o => o.Children).FirstOrDefault(x => x.Label == dataSet.Name);
                        }
                    }
                }
            }
        }

        private IComponent ResolveParentComponent(IComponentInternal component)
        {
            // Split returns the whole name when there is no dot, so a top-level component resolves
            // to itself.
            string parentName = component.Site.Name.Split(new char[] { '.' })[0];
            return DesignerHost.Container.Components.Cast<IComponent>()
                .FirstOrDefault(x => x.Site != null && x.Site.Name == parentName);
        }
    }
}
