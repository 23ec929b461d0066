using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;

namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
    /// <summary>
    /// The records a scope holds, with the aggregate data provider of the command that read them,
    /// if it can compute aggregates itself. The provider is asked for on first use; the set
    /// enumerates its records. Written from its callers.
    /// </summary>
    public sealed class RecordSet : IEnumerable<Record>
    {
        public static readonly RecordSet Empty = new RecordSet(Array.Empty<Record>());

        private readonly Lazy<IAggregateDataProvider> _aggregateDataProvider;

        public RecordSet(IEnumerable<Record> records, Func<IAggregateDataProvider> aggregateDataProvider = null)
        {
            Records = records ?? Array.Empty<Record>();
            _aggregateDataProvider = new Lazy<IAggregateDataProvider>(() => aggregateDataProvider?.Invoke());
        }

        public IEnumerable<Record> Records { get; }

        public IAggregateDataProvider AggregateDataProvider => _aggregateDataProvider.Value;

        public static RecordSet SingleRow(Record record) => new RecordSet(new[] { record });

        /// <summary>
        /// A set of the one record, or <see cref="Empty"/> when the record is null.
        /// </summary>
        public static RecordSet SingleRowOrEmpty(Record record) => record == null ? Empty : SingleRow(record);

        public IEnumerator<Record> GetEnumerator() => Records.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
