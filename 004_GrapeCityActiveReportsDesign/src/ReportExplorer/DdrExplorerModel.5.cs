/*
 * Handles the data side of the report explorer tree. It reports which kind of node is selected and
 * re-inserts the optional parameters, data sources and common values roots when their visibility
 * changes. It also adds, removes and re-points data sources and data sets. Report edits are
 * wrapped in ComponentUpdate scopes, nested from the whole Report down to its DataSets or
 * DataSources property. AddDataSource and AddDataSet open the smart panel with data updates
 * disabled, then commit or roll back according to LastTransactionCommitted, rebuild the data
 * sources subtree and restore the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    internal partial class DdrExplorerModel : ExplorerModelBase
    {
        private bool IsReportParametersRootNodeSelected => SelectedItem == _parametersRoot;

        private bool IsReportParameterNodeSelected => SelectedItem?.Tag is ReportParameter;

        private bool IsReportSlicersRootNodeSelected => SelectedItem == _slicersRoot;

        private bool IsReportSlicerNodeSelected => SelectedItem?.Tag is ReportSlicer;

        private bool IsEmbeddedStyleSheetsRootNodeSelected => SelectedItem == _styleSheetsRoot;

        private bool IsEmbeddedStyleSheetNodeSelected => SelectedItem?.Tag is EmbeddedStyleSheet;

        /// <summary>
        /// Escapes "/" as "//" and "~" as "/~" in both parts before joining them with "~", so the
        /// joining "~" can't be confused with a "~" inside a name. Slashes are doubled first so the
        /// ones added by the "~" step aren't doubled again. For example, user "a~b" with data set
        /// "c" gives "a/~b~c", while user "a" with data set "b~c" gives "a~b/~c", so the two keys
        /// differ.
        /// </summary>
        private static string GetUniqueKey(string userName, string dataSetName) =>
            userName.Replace("/", "//").Replace("~", "/~") + "~" + dataSetName.Replace("/", "//").Replace("~", "/~");

        /// <summary>
        /// Shows the designer action UI for this model; AddDataSource and AddDataSet call it after
        /// selecting the new node and disabling data updates.
        /// </summary>
        private void OpenSmartPanel()
        {
            var service = GetService<DesignerActionUIService>("Unable to retrieve DesignerActionUIService");
            service.ShowUI(new ReportExplorerWizardProvider(this));
        }

        /// <summary>
        /// The event is raised before the tree is rebuilt, and the whole root list is recreated by
        /// CreateTree rather than patched.
        /// </summary>
        protected override void OnContentsVisibilityChanged()
        {
            RaiseContentsVisibleChangedEvent();
            Roots = CreateTree();
            Refresh();
        }

        protected override void OnNodesVisibilityChanged()
        {
            // With contents hidden there is no structure tree to adjust.
            if (!ContentsVisible)
            {
                return;
            }
            // The three optional roots are removed first, so re-adding a visible one below can't
            // leave a duplicate.
            _structureRoot.Children = _structureRoot.Children.Where(item => !RootTag.Parameters.Equals(item.Tag)).ToArray();
            _structureRoot.Children = _structureRoot.Children.Where(item => !RootTag.DataSources.Equals(item.Tag)).ToArray();
            _structureRoot.Children = _structureRoot.Children.Where(item => !RootTag.CommonValues.Equals(item.Tag)).ToArray();

            // Each visible root is inserted at index 2, so a later insert lands ahead of an
            // earlier one; with all three visible, the order at that spot is common values, data
            // sources, parameters.
            if (VisibleNodes.HasFlag(ReportExplorerNodes.Parameters))
            {
                _structureRoot.Children = _structureRoot.Children.InsertOrAppend(_parametersRoot, 2).ToArray();
            }
            if (VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields))
            {
                _structureRoot.Children = _structureRoot.Children.InsertOrAppend(_dataSourcesRoot, 2).ToArray();
            }
            if (VisibleNodes.HasFlag(ReportExplorerNodes.CommonValues))
            {
                _structureRoot.Children = _structureRoot.Children.InsertOrAppend(_commonValuesRoot, 2).ToArray();
            }
            Refresh();
        }

        public override void Dispose()
        {
            // Repeated calls do nothing once the flag is set.
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            UnsubscribeDesignerEvents();
            Demolish();

            // The dispatcher is nulled after disposal so nothing can use or dispose it again.
            if (CommandDispatcher != null)
            {
                CommandDispatcher.Dispose();
                CommandDispatcher = null;
            }
        }

        /// <summary>
        /// Resolved from the service provider on every access; nothing is cached here.
        /// </summary>
        private IDataSourceSchemaCacheService SchemaCacheService =>
            GetService<IDataSourceSchemaCacheService>("Unable to retrieve schema cache service");

        private IDataSourceSchemaProvider SchemaProvider =>
            GetService<IDataSourceSchemaProvider>("Failed to obtain IDataSourceSchemaProvider");

        /// <summary>
        /// Passed to ComponentUpdate so change notification is scoped to the Report's DataSets
        /// property; the next property does the same for DataSources.
        /// </summary>
        internal static PropertyDescriptor DataSetsDescriptor => TypeDescriptor.GetProperties(typeof(Report))["DataSets"];

        internal static PropertyDescriptor DataSourcesDescriptor => TypeDescriptor.GetProperties(typeof(Report))["DataSources"];

        /// <summary>
        /// Maps the selected node to its owning data source by tree depth: a data source node is
        /// returned as is, a data set node returns its parent's tag, and a schema field node
        /// returns its grandparent's tag. Any other node, or no selection, gives null.
        /// </summary>
        private DataSource GetSelectedDataSource()
        {
            if (_selectedItem == null)
            {
                return null;
            }

            if (_selectedItem.Tag == null)
            {
                return null;
            }

            if (_selectedItem.Tag is DataSource)
            {
                return (DataSource)_selectedItem.Tag;
            }

            if (_selectedItem.Tag is PageReportModel.DataSet)
            {
                return (DataSource)_selectedItem.Parent.Tag;
            }

            if (_selectedItem.Tag is SchemaFieldImp)
            {
                return (DataSource)_selectedItem.Parent.Parent.Tag;
            }

            return null;
        }

        private bool IsServerDataSource(DataSource dataSource)
        {
            return dataSource != null && !string.IsNullOrEmpty(dataSource.DataSourceReference) && dataSource.DataSourceReference.StartsWith("server://");
        }

        internal void RemoveDataSource()
        {
            // Does nothing unless data source nodes are enabled and the selection resolves to a
            // data source.
            if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
            {
                return;
            }

            var removedDataSource = GetSelectedDataSource();
            if (removedDataSource == null)
            {
                return;
            }

            // The outer Report update groups both inner property updates, so removing the data
            // sets and the data source is reported as one change.
            using (new ComponentUpdate(Report))
            {
                using (var datasetUpdates = new ComponentUpdate(Report, DataSetsDescriptor))
                {
                    // Data sets are matched by data source name, and the list is copied first
                    // because RemoveDataSet removes items from Report.DataSets during the loop.
                    foreach (var dataset in Report.DataSets.Where(d => d.Query.DataSourceName == removedDataSource.Name).ToList())
                    {
                        RemoveDataSet(dataset, datasetUpdates);
                    }
                }
                using (new ComponentUpdate(Report, DataSourcesDescriptor))
                {
                    // Matching is by Name, not by reference, and only the first data source with
                    // that name is removed.
                    for (int i = 0; i < Report.DataSources.Count; i++)
                    {
                        if (Report.DataSources[i].Name == removedDataSource.Name)
                        {
                            Report.DataSources.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            // Cached credentials for the removed data source are cleared only after all update
            // scopes have closed.
            _credentialsCacheService.ClearCredentials(removedDataSource);
        }

        /// <summary>
        /// Writes str into the DataSourceReference of the report's data source whose Name equals
        /// the selected one's, under the same two update scopes used for removal.
        /// </summary>
        internal void UpdateDataSourceReference(string str)
        {
            if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
            {
                return;
            }

            DataSource renamedDataSource = GetSelectedDataSource();
            if (renamedDataSource == null)
            {
                return;
            }

            using (new ComponentUpdate(Report))
            using (new ComponentUpdate(Report, DataSourcesDescriptor))
            {
                for (int i = 0; i < Report.DataSources.Count; i++)
                {
                    if (Report.DataSources[i].Name == renamedDataSource.Name)
                    {
                        Report.DataSources[i].DataSourceReference = str;
                        break;
                    }
                }
            }
        }

        internal void RunDataWizard()
        {
            // The count is taken before the wizard runs. If it is unchanged afterwards, no data
            // set was created in the smart panel, so one is added for the new data source.
            int carCount = Report.DataSets.Count();
            DataSource ds = AddDataSource();
            if (ds != null && carCount == Report.DataSets.Count())
            {
                // we dont have to redownload schema for new ds
                AddDataSet(ds);
            }
        }

        /// <summary>
        /// Returns the new data source if the smart panel transaction was committed. Returns null
        /// if it was cancelled or data source nodes are disabled.
        /// </summary>
        private DataSource AddDataSource()
        {
            if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
            {
                return null;
            }

            var ds = new DataSource { Name = Report.GetDefaultDataSourceName() };
            ds.ConnectionProperties.DataProvider = DataSourceHelper.GetDefaultDataProvider(ServiceProvider);

            // These two updates stay open across the smart panel session and are committed or
            // rolled back in the finally block, inner before outer.
            var reportUpdate = new ComponentUpdate(Report);
            var dataSourceUpdate = new ComponentUpdate(Report, DataSourcesDescriptor);

            var selectedComponent = SelectedItem?.Tag;
            try
            {
                using (new ComponentUpdate(Report, DataSourcesDescriptor))
                {
                    Report.DataSources.Add(ds);
                }

                // The subtree is rebuilt so the new data source has a node that can be found and
                // selected.
                _dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);

                var newNode = BreadthFirstFind(_dataSourcesRoot.Children, ds);
                SelectedItem = newNode;
                // Data updates stay disabled while the smart panel is open and are re-enabled in
                // the finally block, whatever the outcome.
                DisableDataUpdates();
                OpenSmartPanel();
            }
            finally
            {
                EnableDataUpdates();
                if (LastTransactionCommitted)
                {
                    dataSourceUpdate.Commit();
                    reportUpdate.Commit();
                    // The node is searched for again because the subtree may have been rebuilt
                    // while the panel was open.
                    SelectedItem = BreadthFirstFind(_dataSourcesRoot.Children, ds);
                }
                else
                {
                    dataSourceUpdate.Rollback();
                    reportUpdate.Rollback();

                    // After rollback the subtree is rebuilt from the restored report. The previous
                    // selection is restored, or the data sources root is selected if that
                    // component is gone.
                    _dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
                    var foundNode = BreadthFirstFind(Roots, selectedComponent) ?? _dataSourcesRoot;

                    SelectedItem = foundNode;
                    ds = null;
                }
            }
            return ds;
        }

        private void AddDataSet(DataSource ds = null)
        {
            // Without an explicit data source, the selected one is used, or the only defined one.
            var dataSource = ds ?? GetDataSourceForNewDataSet();
            var dataSet = new PageReportModel.DataSet
            {
                Query = { DataSourceName = dataSource.Name },
                Name = DataSetUtils.GetDefaultDataSetName(Report)
            };

            // For CSV sources, fields are read from the schema before the data set is added. A
            // failure shows an error dialog and returns with the report unchanged.
            if (DataSetUtils.IsCsvDataSource(ServiceProvider, dataSource))
            {
                try
                {
                    DataSetUtils.AddFieldsInDataSetFromSchema(ServiceProvider, dataSet, dataSource);
                }
                catch (Exception exception)
                {
                    ServiceProvider.GetService<IUIService>().ShowDialog(new ArMessageBoxDialog(
                        exception.Message,
                        string.Format(CommonResources.FailedToCreateDataSet, "CSV"),
                        CommonResources.CanNotCreateDataSet,
                        System.Windows.Forms.MessageBoxIcon.Error));
                    return;
                }
            }

            var selectedComponent = SelectedItem?.Tag;
            // The same pattern as AddDataSource, with a single DataSets update: keep it on commit
            // and reselect the new data set, or roll back, rebuild and restore the previous
            // selection.
            var update = new ComponentUpdate(Report, DataSetsDescriptor);
            try
            {
                Report.DataSets.Add(dataSet);

                _dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
                var newNode = BreadthFirstFind(_dataSourcesRoot.Children, dataSet);
                SelectedItem = newNode;
                DisableDataUpdates();
                OpenSmartPanel();
            }
            finally
            {
                EnableDataUpdates();
                if (LastTransactionCommitted)
                {
                    update.Commit();
                    SelectedItem = BreadthFirstFind(_dataSourcesRoot.Children, dataSet);
                }
                else
                {
                    update.Rollback();

                    _dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
                    var foundNode = BreadthFirstFind(Roots, selectedComponent) ?? _dataSourcesRoot;

                    SelectedItem = foundNode;
                }
            }
        }

        private void AddDataDisplayControl()
        {
            // The selected data set's name, if any, is passed to the data region wizard.
            IDataSet? data = SelectedItem?.Tag as IDataSet;
            OpenReportItemWizardArgs args = new OpenReportItemWizardArgs(DesignPoint.Empty, DesignSize.Empty, data?.Name, true, data?.Name);

            // Add report item to body but not to fixed page, we will add it to the page later
            var body = ((ReportDesigner)DesignerHost.GetDesigner(Report)).CurrentReportSection.Body;
            using(new ComponentUpdate(body)) // prevent redundant update from the Package
            {
                // The wizard runs inside the body's update scope. ProcessComponentDesigner then
                // gives the item and designer it produced; a null item means nothing was created.
                ReportDesigner.ExecuteAction(DesignerAction.OpenDataRegionWizard, args);

                (ReportItem? rptItem, ReportItemDesigner? rptDesigner) = ReportItemWizardContext.ProcessComponentDesigner(args, DesignerHost);
                // Check if new report item was added
                if (rptItem == null)
                {
                    return;
                }

                // when the body holds a single fixed page, move the new report item to its active page
                if (body.ReportItems.Count == 1 &&
                    body.ReportItems[0] is FixedPage fixedPage &&
                    DesignerHost.GetDesigner(fixedPage) is FixedPageDesigner fixedPageDesigner)
                {
                    fixedPage.Pages[fixedPageDesigner.ActivePageGlyph.PageIndex].ReportItems.Add(rptItem);
                }
                else
                {
                    ReportHelpers.AddComponentToMultiSectionReport(rptItem, body, Report);
                }

                rptDesigner?.BringToFront();
            }
            // The designer is refreshed only after the body update scope has closed.
            ReportDesigner.Refresh();
        }

        /// <summary>
        /// Builds a data set on the given data source with the given command text. Its fields come
        /// from a schema fetched with the supplied credentials, and child data sets are created
        /// from the schema's fields.
        /// </summary>
        internal void AddDataSetWithNested(DataSource parentDataSource, string comandText, Credentials credentials)
        {
            var dataSet = new PageReportModel.DataSet
            {
                Query = { DataSourceName = parentDataSource.Name, CommandText = comandText },
                Name = DataSetUtils.GetDefaultDataSetName(Report)
            };

            var update = new ComponentUpdate(Report, DataSetsDescriptor);
            try
            {
                // If the schema provider is unavailable, schema is null; only fields with an empty
                // DataField are then kept and no child data sets are created.
                ISchemaView? schema = SchemaProvider?.GetSchema(parentDataSource, dataSet, credentials);
                List<Field> newFields = GenerateFields(dataSet, schema);
                Report.DataSets.Add(dataSet);
                if (schema != null)
                    DataSetUtils.CreateChildDataSets(Report.DataSets, dataSet, schema.Fields, newFields);

                RebuildDataSourcesSubtree();
            }
            finally
            {
                // The update is committed first; if the last transaction was not committed, it is
                // rolled back and the subtree rebuilt.
                update.Commit();
                if (!LastTransactionCommitted)
                {
                    update.Rollback();
                    RebuildDataSourcesSubtree();
                }
            }
        }

        /// <summary>
        /// The returned list holds the schema-derived fields followed by the data set's existing
        /// fields whose DataField is empty, and the whole list is appended to dataSet.Fields.
        /// </summary>
        internal List<Field> GenerateFields(PageReportModel.DataSet dataSet, ISchemaView? schema)
        {
            List<Field> fields = DataSetUtils.GetFieldsFromSchema(schema?.Fields ?? Enumerable.Empty<ISchemaField>());
            foreach (Field toBeRemoved in dataSet.Fields.Where(f => string.IsNullOrEmpty(f.DataField)))
            {
                fields.Add(toBeRemoved);
            }

            dataSet.Fields.AddRange(fields);
            return fields;
        }

        /// <summary>
        /// A selected data source wins. Otherwise the single defined data source is used, and with
        /// zero or several data sources the result is null.
        /// </summary>
        private DataSource GetDataSourceForNewDataSet()
        {
            DataSource ds = GetSelectedDataSource();
            if (ds != null)
            {
                return ds;
            }

            // the only defined data source
            if (_dataSourcesRoot.Children.Count() == 1)
            {
                return _dataSourcesRoot.Children.First().Tag as DataSource;
            }

            return null;
        }

        internal void RemoveDataSet(IDataSet dataSet, ComponentUpdate? existingUpdate = null)
        {
            // A null data set is ignored.
            if (dataSet == null)
            {
                return;
            }

            // Nested data sets come first and the data set itself is appended last, so children
            // are removed before their parent.
            List<IDataSet> dataSets = DataSetUtils.GetNestedDataSets(dataSet, Report.DataSets).ToList();
            dataSets.Add(dataSet);

            EnableDataUpdates();

            using (new ComponentUpdate(Report))
            {
                // When called from RemoveDataSource, the caller's DataSets update is reused so all
                // removals share one scope.
                var dataSetUpdateList = existingUpdate ?? new ComponentUpdate(Report, DataSetsDescriptor);
                try
                {
                    foreach (IDataSet dataSetToRemove in dataSets)
                    {
                        // Report items bound to this data set by name get their own update scopes,
                        // which stay open during the removal and are disposed in the finally block
                        // even if it throws.
                        ReportItem[] dependentItems = GetDataSetReportItems(dataSetToRemove.Name);
                        var dependentItemsUpdateList = CreateDataSetDependencyUpdateList(dependentItems);
                        try
                        {
                            // A nested data set is backed by a field in its parent data set, named
                            // by GetParentFieldName. That field is removed too, so the parent
                            // keeps no field for a data set that no longer exists.
                            IDataSet baseDataSet = DataSetUtils.FindParentDataSet(dataSetToRemove, Report.DataSets);
                            string fieldName = dataSetToRemove.GetParentFieldName();
                            if (baseDataSet != null && !string.IsNullOrEmpty(fieldName))
                            {
                                Field fieldToRemove = baseDataSet.Fields
                                    .Where(f => f.Name == fieldName)
                                    .FirstOrDefault();
                                if (fieldToRemove != null)
                                {
                                    baseDataSet.Fields.Remove(fieldToRemove);
                                }
                            }
                            Report.DataSets.Remove(dataSetToRemove);
                        }
                        finally
                        {
                            foreach (var x in dependentItemsUpdateList)
                            {
                                x.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    dataSetUpdateList.Dispose();
                }
            }

            // Schema cache entries are dropped only after all update scopes have closed, one for
            // each removed data set, nested ones included.
            foreach (IDataSet dataSetToRemove in dataSets)
            {
                SchemaCacheService.Remove(dataSetToRemove);
            }
        }

        /// <summary>
        /// Data regions are matched on DataSetName, and custom report items on their CustomData's
        /// DataSetName; a null CustomData matches only a null name.
        /// </summary>
        private ReportItem[] GetDataSetReportItems(string dataSetName)
        {
            return Report.GetAllReportItems()
                .Where(r =>
                     r is DataRegion dataRegion && dataRegion.DataSetName == dataSetName ||
                     r is CustomReportItem customReportItem && customReportItem.CustomData?.DataSetName == dataSetName).ToArray();
        }

        /// <summary>
        /// Each data region or custom report item gets an update tied to its own Site, or to the
        /// Report's site when it has none; other item types are skipped.
        /// </summary>
        private List<ComponentUpdate> CreateDataSetDependencyUpdateList(ReportItem[] items)
        {
            var dependentItemsUpdateList = new List<ComponentUpdate>();

            foreach (var rptItem in items)
            {
                if(rptItem is DataRegion dataRegion)
                {
                    dependentItemsUpdateList.Add(new ComponentUpdate(dataRegion, ((Component)dataRegion).Site ?? ((Component)Report).Site));
                }
                else if (rptItem is CustomReportItem customReportItem)
                {
                    dependentItemsUpdateList.Add(new ComponentUpdate(customReportItem, ((Component)customReportItem).Site ?? ((Component)Report).Site));
                }
            }

            return dependentItemsUpdateList;
        }
    }
}
