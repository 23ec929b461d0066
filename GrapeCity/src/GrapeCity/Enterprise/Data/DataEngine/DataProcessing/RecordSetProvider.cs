using System;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;

namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
    /// <summary>
    /// Gives the data engine the records of a report's data sets by name, and Data, the record set
    /// that report-level aggregates run over (null when there is none). Written from its callers.
    /// </summary>
    public sealed class RecordSetProvider
    {
        private readonly Func<GetRecordSetArgs, RecordSet> _getRecordSet;
        private readonly Func<GetAggregateDataProviderArgs, IAggregateDataProvider> _getAggregateDataProvider;

        private RecordSetProvider(Func<GetRecordSetArgs, RecordSet> getRecordSet, RecordSet data, Func<GetAggregateDataProviderArgs, IAggregateDataProvider> getAggregateDataProvider)
        {
            _getRecordSet = getRecordSet ?? throw new ArgumentNullException(nameof(getRecordSet));
            Data = data;
            _getAggregateDataProvider = getAggregateDataProvider;
        }

        public static RecordSetProvider Create(Func<GetRecordSetArgs, RecordSet> getRecordSet, RecordSet data = null, Func<GetAggregateDataProviderArgs, IAggregateDataProvider> getAggregateDataProvider = null)
        {
            return new RecordSetProvider(getRecordSet, data, getAggregateDataProvider);
        }

        public RecordSet Data { get; }

        /// <summary>
        /// The records of a data set that takes no parameters and is not nested.
        /// </summary>
        public RecordSet GetDataSet(string name) => GetDataSet(name, Array.Empty<DataParameter>(), null, null);

        public RecordSet GetDataSet(string name, DataParameter[] parameters, RecordSet parentRecordSet, string parentDataSetName)
        {
            return _getRecordSet(new GetRecordSetArgs(name, parameters, parentRecordSet, parentDataSetName));
        }

        /// <summary>
        /// The aggregate data provider of a data set, or null when its command computes none.
        /// </summary>
        public IAggregateDataProvider GetAggregateDataProvider(string name)
        {
            return _getAggregateDataProvider?.Invoke(new GetAggregateDataProviderArgs(name));
        }
    }
}
