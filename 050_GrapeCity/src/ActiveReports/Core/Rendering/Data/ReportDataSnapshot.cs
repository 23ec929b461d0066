using System;
using System.Collections.Generic;
using System.IO;
using GrapeCity.ActiveReports.Rendering.DataProcessing.Persistence;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing.RecordsTree;

namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
    /// <summary>
    /// Represents a report data snapshot.
    /// </summary>
    public sealed class ReportDataSnapshot
    {
        /// <summary>
        /// Actions that release the data source. Null means there is nothing to release. The list
        /// is cleared once all of them have run without a DataException.
        /// </summary>
        private readonly IList<Action> _finalizers;

        /// <summary>
        /// Gets the snapshot version.
        /// </summary>
        public int Version { get; }

        /// <summary>
        /// Gets the report data definition.
        /// </summary>
        public Report ReportDataDefinition { get; }

        /// <summary>
        /// Gets the aggregate data tree.
        /// </summary>
        public DataTree<Aggregate>.Snapshot AggregateTree { get; }

        /// <summary>
        /// Gets the result data tree.
        /// </summary>
        public DataTree<object>.Snapshot ResultTree { get; }

        /// <summary>
        /// Gets the records tree.
        /// </summary>
        public DataTree<RecordNode>.Snapshot RecordsTree { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDataSnapshot"/> class.
        /// </summary>
        /// <param name="reportDataDefinition">The report data definition.</param>
        /// <param name="aggregateTree">The aggregate data tree.</param>
        /// <param name="resultTree">The result data tree.</param>
        /// <param name="finalizers">The source releaser.</param>
        /// <param name="version">The snapshot version</param>
        public ReportDataSnapshot(Report reportDataDefinition,
            DataTree<Aggregate>.Snapshot aggregateTree,
            DataTree<object>.Snapshot resultTree,
            IList<Action> finalizers = null,
            int version = 1)
        {
            _finalizers = finalizers;

            // Zero and negative versions are rejected. Version defaults to 1.
            if (version <= 0)
                throw new ArgumentOutOfRangeException(nameof(version));

            ReportDataDefinition = reportDataDefinition;
            AggregateTree = aggregateTree;
            ResultTree = resultTree;
            Version = version;
            // This overload never has a records tree.
            RecordsTree = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDataSnapshot"/> class.
        /// </summary>
        /// <param name="reportDataDefinition">The report data definition.</param>
        /// <param name="recordsTree">The records tree.</param>
        /// <param name="aggregateTree">The aggregate data tree.</param>
        /// <param name="resultTree">The result data tree.</param>
        /// <param name="finalizers">The source releaser.</param>
        /// <param name="version">The snapshot version.</param>  
        public ReportDataSnapshot(
            Report reportDataDefinition,
            DataTree<RecordNode>.Snapshot recordsTree,
            DataTree<Aggregate>.Snapshot aggregateTree,
            DataTree<object>.Snapshot resultTree,
            IList<Action> finalizers = null,
            int version = 1)
        {
            _finalizers = finalizers;

            if (version <= 0)
                throw new ArgumentOutOfRangeException(nameof(version));

            ReportDataDefinition = reportDataDefinition;
            AggregateTree = aggregateTree;
            ResultTree = resultTree;
            Version = version;
            RecordsTree = recordsTree;
        }

        /// <summary>
        /// Loads a report data snapshot from a specified input stream.
        /// </summary>
        /// <param name="input">The input stream.</param>
        /// <returns>A data snapshot loaded from the specified input stream.</returns>
        public static ReportDataSnapshot Load(Stream input)
        {
            return SnapshotSerializer.Load<ReportDataSnapshot>(input);
        }

        /// <summary>
        /// Saves the current snapshot to the specified output stream.
        /// </summary>
        /// <param name="output">The output stream.</param>
        /// <param name="isInteractive">If false then aggregate data tree will be deleted from snapshot.</param>
        public void Save(Stream output, bool isInteractive = false)
        {
            var value = this;
            if (!isInteractive)
            {
                // A non-interactive save drops both the aggregate tree and the records tree. Only
                // the definition and the result tree are written.
                value = value.ResetInteractiveData();
            }

            SnapshotSerializer.Save(output, value, false);
            // The data source is released after every save, so one save runs the finalizers and
            // empties their list. A DataException from a finalizer reaches the caller after the
            // snapshot is already written.
            ReleaseDataSource();
        }

        /// <summary>
        /// clears the <see cref="AggregateTree"/>.
        /// </summary>
        public ReportDataSnapshot ResetAggregateTree()
        {
            if (AggregateTree == null)
            {
                return this;
            }
            return new ReportDataSnapshot(ReportDataDefinition, RecordsTree, null, ResultTree, _finalizers, Version);
        }

        /// <summary>
        /// Returns a copy with no aggregate tree and no records tree, or this instance when both
        /// are already null. The copy shares the finalizer list, so releasing either instance
        /// affects both.
        /// </summary>
        public ReportDataSnapshot ResetInteractiveData()
        {
            if (AggregateTree == null && RecordsTree == null)
            {
                return this;
            }

            return new ReportDataSnapshot(ReportDataDefinition, null, ResultTree, _finalizers, Version);
        }

        /// <summary>
        /// Runs every finalizer even when some of them fail. Cancellations and non-data exceptions
        /// are ignored.
        /// </summary>
        public void ReleaseDataSource()
        {
            if(_finalizers == null)
                return;

            DataException postponedException = null;

            foreach (var action in _finalizers)
            {
                try
                {
                    action();
                }
                catch (OperationCanceledException)
                {
                    // Swallow these exceptions
                }
                catch (DataException e)
                {
                    // Postpone the exception till others are completed.
                    postponedException = e;
                }
                catch (Exception)
                {
                    // Swallow other exceptions
                }
            }

            // When a DataException is rethrown the list is not cleared, and a later call runs all
            // the finalizers again.
            if (postponedException != null)
                throw postponedException;

            _finalizers.Clear();
        }
    }
}
