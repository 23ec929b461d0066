/*
 * Merges the start and completion events of schema, parameter, query and data source operations
 * into one pair of events, UpdateStarted and UpdateStopped. Schema, parameter and query events are
 * counted per data set under a lock. With overlapping operations on one data set, UpdateStarted is
 * raised on the first start and UpdateStopped when the count returns to zero. Data source
 * validation events skip the counter. Handlers are attached in the constructor and detached by
 * Dispose.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
	internal sealed class DataSourceEventsListener : IDisposable, IDataSourceSchemaUpdateService
	{
		private readonly IDataSourceSchemaProvider _dataSourceSchemaProvider;
		private readonly object SyncRoot = new object();

		/// <summary>
		/// Holds the number of pending operations per data set. The key is only the data set, so
		/// the data source argument plays no part in counting. Entries are never removed and stay
		/// at zero after a balanced start and completion.
		/// </summary>
		private readonly Dictionary<IDataSet, int> _updateCounters = new Dictionary<IDataSet, int>();

		public event DataSourceSchemaUpdateEventHandler UpdateStarted;

		public event DataSourceSchemaUpdateEventHandler UpdateStopped;

		private IDataSourceManager _dataSourceManager;
		private bool _isDisposed;

		/// <summary>
		/// Both services come from the provider. If IDataSourceManager is missing, Initialize
		/// throws, so the constructor fails and no listener is left without handlers.
		/// </summary>
		public DataSourceEventsListener(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException(nameof(serviceProvider));
			var dataSourceManager = serviceProvider.GetService<IDataSourceManager>();
			_dataSourceSchemaProvider = serviceProvider.GetService<IDataSourceSchemaProvider>();
			Initialize(dataSourceManager);
		}

		private void OnUpdateStarted(DataSource dataSource, IDataSet dataSet)
		{
			UpdateStarted?.Invoke(this, new DataSourceSchemaUpdateEventArgs(dataSource, dataSet));
		}

		private void OnUpdateStopped(DataSource dataSource, IDataSet dataSet)
		{
			UpdateStopped?.Invoke(this, new DataSourceSchemaUpdateEventArgs(dataSource, dataSet));
		}

		private void AttachEvents()
		{
			if (_dataSourceManager == null)
				return;

			_dataSourceSchemaProvider.GetSchemaStarted += GetSchemaStartedHandler;
			_dataSourceSchemaProvider.GetSchemaCompleted += GetSchemaCompletedHandler;
			_dataSourceManager.GetParametersStarted += GetParametersStartedHandler;
			_dataSourceManager.GetParametersCompleted += GetParametersCompletedHandler;
			_dataSourceManager.ValidateQueryStarted += ValidateQueryStartedHandler;
			_dataSourceManager.ValidateQueryCompleted += ValidateQueryCompletedHandler;
			_dataSourceManager.ValidateDataSourceCompleted += ValidateDataSourceCompletedHandler;
			_dataSourceManager.ValidateDataSourceStarted += ValidateDataSourceStartedHandler;
		}

		/// <summary>
		/// Validation of a whole data source is not counted. Each start and completion is forwarded
		/// at once with a null data set.
		/// </summary>
		private void ValidateDataSourceStartedHandler(object sender, ValidateDataSourceCompletedEventArgs args)
		{
			if (args == null)
				return;
			OnUpdateStarted(args.DataSource, null);
		}

		private void ValidateDataSourceCompletedHandler(object sender, ValidateDataSourceCompletedEventArgs args)
		{
			if (args == null)
				return;
			OnUpdateStopped(args.DataSource, null);
		}

		private void GetSchemaCompletedHandler(object sender, GetSchemaCompletedEventArgs args)
		{
			if (args == null || args.DataSource == null || args.DataSet == null)
				return;

			UpdateCompletedHandler(args.DataSource, args.DataSet);
		}

		private void GetSchemaStartedHandler(object sender, GetSchemaCompletedEventArgs args)
		{
			if (args == null || args.DataSource == null || args.DataSet == null)
				return;

			UpdateStartedHandler(args.DataSource, args.DataSet);
		}

		private void GetParametersCompletedHandler(object sender, GetParametersEventArgs args)
		{
			if (args == null || args.DataSource == null || args.DataSet == null)
				return;

			UpdateCompletedHandler(args.DataSource, args.DataSet);
		}

		private void ValidateQueryCompletedHandler(object sender, ValidateQueryCompletedEventArgs args)
		{
			if (args == null || args.DataSource == null || args.DataSet == null)
				return;

			UpdateCompletedHandler(args.DataSource, args.DataSet);
		}

		private void GetParametersStartedHandler(object sender, GetParametersEventArgs args)
		{
			if (args == null || args.DataSource == null || args.DataSet == null)
				return;

			UpdateStartedHandler(args.DataSource, args.DataSet);
		}

		private void UpdateCompletedHandler(DataSource dataSource, IDataSet dataSet)
		{
			// Stop fires only on the step that brings the count to zero. With two overlapping
			// schema requests on one data set, the counts go 1, 2, 1, 0, and only the last
			// completion raises UpdateStopped.
			if (DecrementCounter(dataSource, dataSet) == 0)
				OnUpdateStopped(dataSource, dataSet);
		}

		private void UpdateStartedHandler(DataSource dataSource, IDataSet dataSet)
		{
			// Start fires only when the count becomes one, which means no other counted operation
			// on this data set was pending.
			if (IncrementCounter(dataSource, dataSet) == 1)
				OnUpdateStarted(dataSource, dataSet);
		}

		private void ValidateQueryStartedHandler(object sender, ValidateQueryCompletedEventArgs args)
		{
			if (args == null || args.DataSource == null || args.DataSet == null)
				return;

			UpdateStartedHandler(args.DataSource, args.DataSet);
		}

		private int DecrementCounter(DataSource dataSource, IDataSet dataSet)
		{
			lock (SyncRoot)
			{
				// A completion with no recorded start finds no entry. It stores nothing and
				// returns the default 0, so the caller still raises UpdateStopped.
				if (!_updateCounters.TryGetValue(dataSet, out var result))
					return result;
				_updateCounters[dataSet] = --result;
				return result;
			}
		}

		private int IncrementCounter(DataSource dataSource, IDataSet dataSet)
		{
			lock (SyncRoot)
			{
				// A new data set is added with a count of 1. An existing entry is incremented,
				// even one that is back at zero.
				if (_updateCounters.TryGetValue(dataSet, out var value))
					_updateCounters[dataSet] = ++value;
				else
					_updateCounters.Add(dataSet, ++value);
				return value;
			}
		}

		private void DetachEvents()
		{
			if (_dataSourceManager == null)
				return;

			_dataSourceSchemaProvider.GetSchemaStarted -= GetSchemaStartedHandler;
			_dataSourceSchemaProvider.GetSchemaCompleted -= GetSchemaCompletedHandler;
			_dataSourceManager.GetParametersStarted -= GetParametersStartedHandler;
			_dataSourceManager.GetParametersCompleted -= GetParametersCompletedHandler;
			_dataSourceManager.ValidateQueryStarted -= ValidateQueryStartedHandler;
			_dataSourceManager.ValidateQueryCompleted -= ValidateQueryCompletedHandler;
			_dataSourceManager.ValidateDataSourceCompleted -= ValidateDataSourceCompletedHandler;
			_dataSourceManager.ValidateDataSourceStarted -= ValidateDataSourceStartedHandler;
		}
		public void Dispose()
		{
			// The flag keeps a second Dispose from unsubscribing again.
			if (!_isDisposed)
				DetachEvents();
			_isDisposed = true;
		}

		private void Initialize(IDataSourceManager dataSourceSchemaProvider)
		{
			// Unsubscribes from any earlier manager before replacing it and clearing the counters,
			// so handlers are not attached twice. On the first call the manager is null and
			// DetachEvents returns at once.
			DetachEvents();
			_dataSourceManager = dataSourceSchemaProvider ?? throw new ArgumentNullException(nameof(dataSourceSchemaProvider));
			_updateCounters.Clear();
			AttachEvents();
		}
	}
}
