/*
 * Bundles a report definition with its aggregate and result trees, plus a shared list of cleanup
 * actions for the data sources, and persists the bundle through SnapshotSerializer. Save writes
 * the snapshot and then runs those cleanup actions, so a snapshot should not need its data sources
 * after it has been saved. Unless the save is interactive, the aggregate tree is dropped before
 * writing. Load reads a snapshot back from a stream.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using GrapeCity.ActiveReports.Rendering.DataProcessing.Persistence;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
	public sealed class ReportDataSnapshot
	{
		private readonly IList<Action> _finalizers;

		public int Version { get; private set; }

		public Report ReportDataDefinition { get; private set; }

		public DataTree<Aggregate>.Snapshot AggregateTree { get; private set; }

		public DataTree<object>.Snapshot ResultTree { get; private set; }

		public ReportDataSnapshot(Report reportDataDefinition, DataTree<Aggregate>.Snapshot aggregateTree, DataTree<object>.Snapshot resultTree, IList<Action> finalizers = null, int version = 1)
		{
			_finalizers = finalizers;
			// Version must be at least 1; zero or a negative value throws.
			if (version <= 0)
			{
				throw new ArgumentOutOfRangeException("version");
			}
			ReportDataDefinition = reportDataDefinition;
			AggregateTree = aggregateTree;
			ResultTree = resultTree;
			Version = version;
		}

		public static ReportDataSnapshot Load(Stream input)
		{
			return SnapshotSerializer.Load<ReportDataSnapshot>(input);
		}

		public void Save(Stream output, bool isInteractive = false)
		{
			ReportDataSnapshot reportDataSnapshot = this;
			if (!isInteractive)
			{
				// The copy written has no aggregate tree, while this instance keeps its own.
				reportDataSnapshot = reportDataSnapshot.ResetAggregateTree();
			}
			SnapshotSerializer.Save(output, reportDataSnapshot, false);
			// This runs only after the write succeeds; if the serializer throws, the cleanup
			// actions are not run.
			ReleaseDataSource();
		}

		public ReportDataSnapshot ResetAggregateTree()
		{
			if (AggregateTree == null)
			{
				return this;
			}
			// The new snapshot shares this one's cleanup list, so a release through either
			// snapshot empties it for both.
			return new ReportDataSnapshot(ReportDataDefinition, null, ResultTree, _finalizers, Version);
		}

		public void ReleaseDataSource()
		{
			if (_finalizers == null)
			{
				return;
			}
			// Cancellations and other errors are ignored, so every action still runs. Only the
			// last DataException is kept and rethrown afterwards.
			DataException ex = null;
			foreach (Action finalizer in _finalizers)
			{
				try
				{
					finalizer();
				}
				catch (OperationCanceledException)
				{
				}
				catch (DataException ex2)
				{
					ex = ex2;
				}
				catch (Exception)
				{
				}
			}
			if (ex != null)
			{
				throw ex;
			}
			// When a DataException was rethrown, the list is left intact, so the next call runs
			// all the actions again.
			_finalizers.Clear();
		}
	}
}
