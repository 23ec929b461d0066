/*
 * Holds the cached data region results for one data source, keyed by data set name; the cache
 * creates it with an empty map and fills the map afterwards.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches;

internal sealed class AIDataRegionCacheItem
{
    public AIDataRegionCacheItem(string dataSetName, string dataSourceName)
    {
        DataSetName = dataSetName;
        DataSourceName = dataSourceName;
        AIDataRegionsDescriptors = new Dictionary<string, AiCacheItem>();
    }

    public string DataSetName { get; }

    public string DataSourceName { get; }


    public IDictionary<string, AiCacheItem> AIDataRegionsDescriptors { get; }
}
