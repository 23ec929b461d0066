/*
 * Keeps the AI data-region cache, fetched from the designer's service container, in step with
 * edits to the report. ClearAIDataRegionsCache empties it.
 * ClearAIDataRegionsCacheExceptReportDataSource trims it to the data sets of a newly loaded report
 * that still match their cached entries. UpdateAIDataRegionsCache receives a component-changed
 * event and passes it through four handlers in a fixed order, each of which evicts the entries
 * touched by one kind of change: a data set, its fields, a data source or the master report. Every
 * entry point returns without action when the container is null.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class AIDataRegionsCacheManager
    {
        /// <summary>
        /// Returns null when no cache service is registered or the registered service is not an
        /// AiDataRegionsCache; both clear methods treat null as nothing to do.
        /// </summary>
        private static AiDataRegionsCache GetAIDataRegionsCache(IServiceContainer serviceContainer) =>
            serviceContainer.GetService(typeof(AiDataRegionsCache)) as AiDataRegionsCache;

        internal static void ClearAIDataRegionsCache(IServiceContainer serviceContainer)
        {
            if (serviceContainer == null)
            {
                return;
            }

            AiDataRegionsCache cache = GetAIDataRegionsCache(serviceContainer);
            // An empty cache is left untouched, so Clear runs only when there is something to
            // drop.
            if (cache == null || cache.IsEmpty())
            {
                return;
            }
            cache.Clear();
        }

        internal static void ClearAIDataRegionsCacheExceptReportDataSource(IServiceContainer serviceContainer, Report newReport)
        {
            if (serviceContainer == null)
            {
                return;
            }

            AiDataRegionsCache cache = GetAIDataRegionsCache(serviceContainer);
            // Only the report's first data source is considered, and a report with no data sources
            // leaves the cache as is.
            DataSource reportDataSource = newReport.DataSources.FirstOrDefault();
            if (cache == null || cache.IsEmpty() || reportDataSource == null || newReport.DataSets == null)
            {
                return;
            }

            // GetExcludedDataSets yields the data sets whose cached fields still match, and
            // those names are what ClearExcept keeps; data sets that no longer match are removed.
            IEnumerable<string> toExclude = GetExcludedDataSets(newReport.DataSets, cache);
            // No current data sets means nothing is cleared.
            if (!toExclude.Any())
            {
                return;
            }
            
            // ToList evaluates the lazy Contains checks fully before ClearExcept runs, so the
            // cache is not changed while GetExcludedDataSets is still reading it.
            cache.ClearExcept(reportDataSource.Name, toExclude.ToList().AsReadOnly());
        }

        /// <summary>
        /// Lazily yields the name of each data set whose name, query data source name and current
        /// field names the cache still accepts. With DataRegionsCache, "Orders" cached with fields
        /// {Id, Total} is kept when its fields are now {Id, Total, Date}, and dropped when Total is
        /// gone.
        /// </summary>
        private static IEnumerable<string> GetExcludedDataSets(DataSetCollection newDataSets, AiDataRegionsCache aiCache)
        {
            foreach (IDataSet newDataSet in newDataSets)
            {
                if (!aiCache.Contains(newDataSet.Name, newDataSet.Query.DataSourceName, newDataSet.Fields.Select(x => x.Name)))
                {
                    continue;
                }

                yield return newDataSet.Name;
            }
        }

        /// <summary>
        /// Claims changes raised by a DesignerImpl and evicts its data set under the query's data
        /// source name; a blank data set name is not claimed, so the event falls through to the
        /// later handlers.
        /// </summary>
        private static bool TryHandleDataSetDesignerChanges(ComponentChangedEventArgs e, IServiceContainer serviceContainer)
        {
            if (!(e.Component is DesignerImpl componentDataSetDesigner))
            {
                return false;
            }

            AiDataRegionsCache aiCache = GetAIDataRegionsCache(serviceContainer);
            if (string.IsNullOrWhiteSpace(componentDataSetDesigner.DataSet.Name))
            {
                return false;
            }

            aiCache.Remove(componentDataSetDesigner.DataSet.Name, componentDataSetDesigner.DataSet.Query.DataSourceName);

            return true;
        }

        private static bool TryHandleDataSetFieldsChanges(ComponentChangedEventArgs e, IServiceContainer serviceContainer)
        {
            // A change to a field collection or to a single field evicts the owning data set's
            // whole entry, not individual fields.
            if (e.Component is DesignFieldCollection designFieldCollection)
            { 
                string dataSourceName = designFieldCollection.DataSet.Query.DataSourceName;
                GetAIDataRegionsCache(serviceContainer).Remove(designFieldCollection.DataSet.Name, dataSourceName);
                return true;
            }

            if (e.Component is DesignFieldDesigner designFieldDesigner)
            {
                string dataSourceName = designFieldDesigner.DataSet.Query.DataSourceName;
                GetAIDataRegionsCache(serviceContainer).Remove(designFieldDesigner.DataSet.Name, dataSourceName);
                return true;
            }

            if (e.Component is IDataSet dataSet)
            {
                AiDataRegionsCache cache = GetAIDataRegionsCache(serviceContainer);
                // For a data set component, the old value's type picks the key. A string old value
                // is used as the data set name, so the entry is removed under the name it had
                // before the change. An ExpressionInfo old value evicts by the current name. Any
                // other old value is not claimed.
                switch (e.OldValue)
                {
                    case string:
                        cache.Remove((string)e.OldValue, dataSet.Query.DataSourceName);
                        return true;
                    case GrapeCity.Enterprise.Data.Expressions.ExpressionInfo:
                        cache.Remove(dataSet.Name, dataSet.Query.DataSourceName);
                        return true;
                }
            }
            return false;
        }

        private static bool TryHandleDataSourceChanges(ComponentChangedEventArgs e, IServiceContainer serviceContainer)
        {
            if (e.OldValue is DataSourceCollection oldDataSources
                && e.NewValue is DataSourceCollection newDataSources)
            {
                DataSourceComparer comparer = new DataSourceComparer();
                // Takes the symmetric difference under DataSourceComparer and uses only its first
                // element. Example: old {A, B} and new {A, B2}, where B2 is B with a new connect
                // string; old.Except(new) yields B, so entry "B" is removed. Collections that are
                // equal under the comparer claim nothing.
                DataSource dataSourceToRemove = oldDataSources.Except(newDataSources, comparer)
                    .Concat(newDataSources.Except(oldDataSources, comparer)).FirstOrDefault();

                if (dataSourceToRemove == null)
                {
                    return false;
                }
                // Removing by data source name drops every data set cached under that source.
                GetAIDataRegionsCache(serviceContainer).Remove(dataSourceToRemove.Name);
                return true;
            }
            return false;
        }

        private static bool TryHandleMasterReportChanges(ComponentChangedEventArgs e, IServiceContainer serviceContainer)
        {
            // Only a Report that already names a master report is considered.
            if (e.Component is Report report && !String.IsNullOrWhiteSpace(report.MasterReport))
            {
                if (!(e.NewValue is CustomPropertyDefinitionCollection customPropertyDefinitions) || !customPropertyDefinitions.Any())
                {
                    return false;
                }

                CustomPropertyDefinition customProperty = customPropertyDefinitions.First();
                // The whole cache is cleared when the first new custom property is "MasterReport"
                // and its value's text equals the report's MasterReport.
                if (customProperty.Name == "MasterReport"
                    && customProperty.Value.ToString() == report.MasterReport)
                {
                    GetAIDataRegionsCache(serviceContainer).Clear();
                    return true;
                }
            }
            return false;
        }

        internal static void UpdateAIDataRegionsCache(ComponentChangedEventArgs e, IServiceContainer serviceContainer)
        {
            if (serviceContainer == null || e == null)
            {
                return;
            }
            // The first handler that returns true ends dispatch, so this order decides which
            // handler gets an event that fits several; a change that fits none leaves the cache as
            // is.
            if (TryHandleDataSetDesignerChanges(e, serviceContainer))
            {
                return;
            }
            if (TryHandleDataSourceChanges(e, serviceContainer))
            {
                return;
            }
            if (TryHandleDataSetFieldsChanges(e, serviceContainer))
            {
                return;
            }
            if (TryHandleMasterReportChanges(e, serviceContainer))
            {
                return;
            }
        }

        /// <summary>
        /// Two sources are equal when their names, connect strings, prompts and providers match
        /// ordinally and their connect string types are equal. Equals returns false if either side
        /// is null, even when both are.
        /// </summary>
        private class DataSourceComparer : IEqualityComparer<DataSource>
        {
            public bool Equals(DataSource x, DataSource y)
            {
                if (x == null || y == null)
                {
                    return false;
                }

                return string.Equals(x.Name, y.Name, StringComparison.Ordinal)
                    && string.Equals((string)x.ConnectionProperties.ConnectString, (string)y.ConnectionProperties.ConnectString, StringComparison.Ordinal)
                    && string.Equals(x.ConnectionProperties.Prompt, y.ConnectionProperties.Prompt, StringComparison.Ordinal)
                    && string.Equals(x.ConnectionProperties.DataProvider, y.ConnectionProperties.DataProvider, StringComparison.Ordinal)
                    && x.ConnectionProperties.ConnectStringType == y.ConnectionProperties.ConnectStringType;
            }

            public int GetHashCode(DataSource obj)
            {
                unchecked
                {
                    // Hashes the same five parts that Equals compares, so equal sources hash
                    // alike, as Except needs. Each step is hash * 31 plus the part's hash,
                    // starting from 17, and a null part adds 0. The unchecked block lets overflow
                    // wrap instead of throwing.
                    int hash = 17;
                    hash = hash * 31 + (obj.Name?.GetHashCode() ?? 0);
                    hash = hash * 31 + (obj.ConnectionProperties.ConnectString?.GetHashCode() ?? 0);
                    hash = hash * 31 + (obj.ConnectionProperties.Prompt?.GetHashCode() ?? 0);
                    hash = hash * 31 + obj.ConnectionProperties.ConnectStringType.GetHashCode();
                    hash = hash * 31 + (obj.ConnectionProperties.DataProvider?.GetHashCode() ?? 0);
                    return hash;
                }
            }
        }
    }
}
