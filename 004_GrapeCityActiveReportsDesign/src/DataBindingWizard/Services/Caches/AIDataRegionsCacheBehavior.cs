/*
 * Keeps an AI data-regions cache, taken from a service container, in step with edits to a report.
 * Two entry points clear it. One clears it wholesale. The other keeps only entries that still
 * match a new report's first data source and its data sets. UpdateAIDataRegionsCache handles a
 * component-changed event by trying handlers in a fixed order (data set designer, data source
 * collection, data set fields, master report) and stops at the first that claims the event. Each
 * handler removes entries tied to one data set or data source, or clears the whole cache when a
 * master report is applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using DataSetDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.DataSetDesigner;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches
{
    internal static class AIDataRegionsCacheBehavior
    {
        /// <summary>
        /// Returns null when the container has no service of this type, which the two public
        /// clearing methods test for before using the cache.
        /// </summary>
        private static IAIDataRegionsCache? GetAIDataRegionsCache(IServiceContainer serviceContainer) => serviceContainer.GetService(typeof(IAIDataRegionsCache)) as IAIDataRegionsCache;

        /// <summary>
        /// A null container, a missing cache or an already empty cache leaves things untouched;
        /// otherwise Clear is called.
        /// </summary>
        internal static void ClearAIDataRegionsCache(IServiceContainer serviceContainer)
        {
            if (serviceContainer == null)
            {
                return;
            }

            var aiCache = GetAIDataRegionsCache(serviceContainer);
            if (aiCache == null || aiCache.IsEmpty())
            {
                return;
            }

            aiCache.Clear();
        }

        /// <summary>
        /// Returns without clearing anything when the report has no data source or data sets, or
        /// when none of its data sets is still in the cache.
        /// </summary>
        internal static void ClearAIDataRegionsCacheExceptReportDataSource(IServiceContainer serviceContainer, Report newReport)
        {
            if (serviceContainer == null)
            {
                return;
            }

            var aiCache = GetAIDataRegionsCache(serviceContainer);
            // Only the first data source counts, so with several sources ClearExcept is scoped to
            // the first one's name.
            var reportDataSource = newReport.DataSources.FirstOrDefault();
            if (aiCache == null || aiCache.IsEmpty() || reportDataSource == null || newReport.DataSets == null)
            {
                return;
            }

            // The sequence is lazy, so the Any check and the later ToList call each run the cache
            // lookups again.
            var excludedDataSets = GetExcludedDataSets(newReport.DataSets, aiCache);
            if (!excludedDataSets.Any())
            {
                return;
            }

            aiCache.ClearExcept(reportDataSource.Name, excludedDataSets.ToList());
        }

        /// <summary>
        /// Yields the name of each data set the cache holds under the same name, the same query
        /// data source name and the same field names.
        /// </summary>
        private static IEnumerable<string> GetExcludedDataSets(DataSetCollection newDataSets, IAIDataRegionsCache aiCache)
        {
            foreach (IDataSet dataSet in newDataSets)
            {
                if (aiCache.Contains(dataSet.Name, dataSet.Query.DataSourceName, dataSet.Fields.Select(x => x.Name)))
                {
                    yield return dataSet.Name;
                }
            }
        }

        /// <summary>
        /// Two data sources are equal when their name, connect string, prompt, data provider and
        /// connect string type all match ordinally, so editing any of these counts as a change in
        /// TryHandleDataSourceChanges.
        /// </summary>
        private class DataSourceEqualityComparer : IEqualityComparer<DataSource>
        {
            public bool Equals(DataSource? x, DataSource? y)
            {
                // A null on either side is never equal, even when both are null.
                if (x == null || y == null)
                {
                    return false;
                }

                return string.Equals(x.Name, y.Name, StringComparison.Ordinal) &&
                       string.Equals((string?)x.ConnectionProperties.ConnectString, (string?)y.ConnectionProperties.ConnectString, StringComparison.Ordinal) &&
                       string.Equals(x.ConnectionProperties.Prompt, y.ConnectionProperties.Prompt, StringComparison.Ordinal) &&
                       string.Equals(x.ConnectionProperties.DataProvider, y.ConnectionProperties.DataProvider, StringComparison.Ordinal) &&
                       x.ConnectionProperties.ConnectStringType == y.ConnectionProperties.ConnectStringType;
            }

            public int GetHashCode(DataSource obj)
            {
                // Combines the same five properties with the 17/31 multiply-add scheme; null
                // members add 0 and overflow wraps in the default unchecked context.
                var hash = 17;
                hash = hash * 31 + (obj.Name?.GetHashCode() ?? 0);
                hash = hash * 31 + (obj.ConnectionProperties.ConnectString?.GetHashCode() ?? 0);
                hash = hash * 31 + (obj.ConnectionProperties.Prompt?.GetHashCode() ?? 0);
                hash = hash * 31 + obj.ConnectionProperties.ConnectStringType.GetHashCode();
                hash = hash * 31 + (obj.ConnectionProperties.DataProvider?.GetHashCode() ?? 0);
                return hash;
            }
        }

        /// <summary>
        /// A data set designer with a blank data set name is passed on to the later handlers rather
        /// than claimed.
        /// </summary>
        private static bool TryHandleDataSetDesignerChanges(ComponentChangedEventArgs e, IServiceContainer serviceContainer)
        {
            if (e.Component is not DataSetDesigner.DesignerImpl newDataSet)
            {
                return false;
            }

            var aiCache = GetAIDataRegionsCache(serviceContainer);
            if (string.IsNullOrWhiteSpace(newDataSet.DataSet.Name))
            {
                return false;
            }

            aiCache!.Remove(newDataSet.DataSet.Name, newDataSet.DataSet.Query.DataSourceName);
            return true;
        }

        /// <summary>
        /// Handles three shapes of change, each removing the entry for one data set under its
        /// query's data source name: a design field collection, a field designer, or the data set
        /// itself.
        /// </summary>
        private static bool TryHandleDataSetFieldsChanges(ComponentChangedEventArgs e, IServiceContainer serviceContainer)
        {
            // Any change to a data set's field collection invalidates that data set's entry.
            if (e.Component is DataSetDesigner.DesignFieldCollection fieldCollection)
            {
                var dataSourceName = fieldCollection.DataSet.Query.DataSourceName;
                GetAIDataRegionsCache(serviceContainer)!.Remove(fieldCollection.DataSet.Name, dataSourceName);
                return true;
            }

            // A field designer names its data set through the report; one the report does not hold
            // passes the event on.
            if (e.Component is DataSetDesigner.DesignFieldDesigner { DataSet: { } fieldDataSet })
            {
                var dataSourceName = fieldDataSet.Query.DataSourceName;
                GetAIDataRegionsCache(serviceContainer)!.Remove(fieldDataSet.Name, dataSourceName);
                return true;
            }

            if (e.Component is IDataSet dataSet)
            {
                var aiCache = GetAIDataRegionsCache(serviceContainer);
                // A string old value is used as the data set name to remove, so after a rename the
                // entry under the previous name is dropped.
                if (e.OldValue is string dataSetOldFieldName)
                {
                    aiCache!.Remove(dataSetOldFieldName, dataSet.Query.DataSourceName);
                    return true;
                }

                // An expression old value drops the entry under the data set's current name.
                if (e.OldValue is Enterprise.Data.Expressions.ExpressionInfo)
                {
                    aiCache!.Remove(dataSet.Name, dataSet.Query.DataSourceName);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Claims the event only when both the old and new values are data source collections and
        /// they differ.
        /// </summary>
        private static bool TryHandleDataSourceChanges(ComponentChangedEventArgs e, IServiceContainer serviceContainer)
        {
            if (e.OldValue is not DataSourceCollection oldDataSourceCollection ||
                e.NewValue is not DataSourceCollection newDataSourceCollection)
            {
                return false;
            }

            var equalityComparer = new DataSourceEqualityComparer();
            // Takes the symmetric difference under the comparer. For example, with old {A, B} and
            // new {A, B2}, where B2 is B with a new connect string, the first Except yields B and
            // entries for B are removed. Adding C to {A} yields C from the second Except. Only the
            // first difference found is removed.
            var changeDataSource = oldDataSourceCollection
                                   .Except(newDataSourceCollection, equalityComparer)
                                   .Concat(newDataSourceCollection.Except(oldDataSourceCollection, equalityComparer)).FirstOrDefault();

            if (changeDataSource == null)
            {
                return false;
            }

            GetAIDataRegionsCache(serviceContainer)!.Remove(changeDataSource.Name);
            return true;
        }

        private static bool TryHandleMasterReportChanges(ComponentChangedEventArgs e, IServiceContainer serviceContainer)
        {
            // Fires for a report with a non-blank master report whose new value is a non-empty
            // custom property collection.
            if (e.Component is Report report && !string.IsNullOrWhiteSpace(report.MasterReport) &&
                e.NewValue is CustomPropertyDefinitionCollection newProperties && newProperties.Any())
            {
                var firstProperty = newProperties.First();
                // Clears everything only when the first property is named MasterReport and its
                // value equals the report's master report.
                if (firstProperty.Name == "MasterReport" && firstProperty.Value.ToString() == report.MasterReport)
                {
                    GetAIDataRegionsCache(serviceContainer)!.Clear();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Null arguments are ignored, and the master-report result is not checked because nothing
        /// follows it.
        /// </summary>
        internal static void UpdateAIDataRegionsCache(ComponentChangedEventArgs e, IServiceContainer serviceContainer)
        {
            if (serviceContainer == null || e == null)
            {
                return;
            }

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

            TryHandleMasterReportChanges(e, serviceContainer);
        }
    }
}
