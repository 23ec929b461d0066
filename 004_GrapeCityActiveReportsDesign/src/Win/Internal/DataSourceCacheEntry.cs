using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Cache entry for one data source; the descriptor dictionary is keyed by data set name.
    /// </summary>
    internal sealed class DataSourceCacheEntry
    {
        public DataSourceCacheEntry(string dataSetName, string dataSourceName) 
        { 
            // DataSetName records only the data set of the first insertion; further data sets for
            // this source live only in the dictionary.
            DataSetName = dataSetName;
            DataSourceName = dataSourceName;
            AIDataRegionsDescriptors = new Dictionary<string, DataRegionDescriptors>();
        }
        
        public string DataSetName { get; }

        public string DataSourceName { get; }

        /// <summary>
        /// Dictionary where key is DataSetName and value is collection of <see cref="DataRegionDescriptors"/>
        /// </summary>
        public IDictionary<string, DataRegionDescriptors> AIDataRegionsDescriptors { get; }
    }

}
