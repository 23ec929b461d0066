using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.Data.DataEngine.Functions2
{
    /// <summary>
    /// Finds records of a data set by a key, for Lookup and LookupSet. The records come from the
    /// data set function on first use; Lookup builds one index per data set and key expression
    /// (indexId) and reuses it, keeping the first record of each key. Written from its callers.
    /// </summary>
    public sealed class LookupStore2<TIndexKey> : Eval.ILookupStore<TIndexKey>
    {
        private readonly Func<string, RecordSet> _getDataSet;
        private readonly Dictionary<string, Record[]> _records = new Dictionary<string, Record[]>();
        private readonly Dictionary<Tuple<string, TIndexKey>, Dictionary<Variant, Record>> _indexes = new Dictionary<Tuple<string, TIndexKey>, Dictionary<Variant, Record>>();
        private readonly object _sync = new object();

        public LookupStore2(Func<string, RecordSet> getDataSet)
        {
            _getDataSet = getDataSet ?? throw new ArgumentNullException(nameof(getDataSet));
        }

        public Record LookupRecord(string dataSetName, TIndexKey indexId, Func<Record, Variant> keyFn, Variant key)
        {
            Dictionary<Variant, Record> index;
            lock (_sync)
            {
                var indexKey = Tuple.Create(dataSetName, indexId);
                if (!_indexes.TryGetValue(indexKey, out index))
                {
                    index = new Dictionary<Variant, Record>();
                    foreach (var record in GetRecords(dataSetName))
                    {
                        var recordKey = keyFn(record);
                        if (!index.ContainsKey(recordKey))
                            index.Add(recordKey, record);
                    }
                    _indexes.Add(indexKey, index);
                }
            }
            return index.TryGetValue(key, out var found) ? found : null;
        }

        public IEnumerable<Record> LookupRecords(string dataSetName, Func<Record, Variant> keyFn, Variant key)
        {
            Record[] records;
            lock (_sync)
                records = GetRecords(dataSetName);
            return records.Where(record => keyFn(record).Equals(key)).ToArray();
        }

        private Record[] GetRecords(string dataSetName)
        {
            if (!_records.TryGetValue(dataSetName, out var records))
            {
                records = (_getDataSet(dataSetName)?.Records ?? Enumerable.Empty<Record>()).ToArray();
                _records.Add(dataSetName, records);
            }
            return records;
        }
    }
}
