/*
 * Turns the schema provider's paired started and completed notifications for schema reads,
 * parameter reads and query validation into one UpdateStarted and one UpdateStopped event per data
 * set. It does this with a per-data-set count of operations in progress, guarded by a lock. The
 * constructor gets the SchemaProvider from the service provider and subscribes to its eight
 * events, and Dispose unsubscribes them. Data-source validation events skip the counts and are
 * passed on directly with a null data set. If no SchemaProvider service is available, nothing is
 * subscribed and neither event is ever raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DataSourceUpdateNotifier : IDisposable, DataSourceSchemaUpdateService
	{
		private SchemaProvider _dataSourceSchemaProvider;
		private readonly IServiceProvider _serviceProvider;
		private bool _isDisposed;
		private readonly object SyncRoot = new object();
		public event SchemaUpdateEventHandler UpdateStarted;
		public event SchemaUpdateEventHandler UpdateStopped;
		/// <summary>
		/// Counts operations in progress per data set. Only the data set is the key, so operations
		/// on the same data set through different data sources share one count.
		/// </summary>
		private readonly Dictionary<IDataSet, int> _updateCounters = new Dictionary<IDataSet, int>();
		public DataSourceUpdateNotifier(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
			{
				throw new ArgumentNullException("serviceProvider");
			}
			this._serviceProvider = serviceProvider;
			// A missing SchemaProvider service gives null here, and Initialize treats null as
			// nothing to subscribe to.
			SchemaProvider service = this._serviceProvider.GetService(typeof(SchemaProvider)) as SchemaProvider;
			this.Initialize(service);
		}
		private void OnUpdateStarted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet)
		{
			if (this.UpdateStarted != null)
			{
				this.UpdateStarted(this, new DataSourceUpdateEventArgs(dataSource, dataSet));
			}
		}
		private void OnUpdateStopped(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet)
		{
			if (this.UpdateStopped != null)
			{
				this.UpdateStopped(this, new DataSourceUpdateEventArgs(dataSource, dataSet));
			}
		}
		/// <summary>
		/// Each handler attached here is removed by the matching line in DetachEvents. That works
		/// because delegates wrapping the same instance method compare equal.
		/// </summary>
		private void AttachEvents()
		{
			if (this._dataSourceSchemaProvider == null)
			{
				return;
			}
			this._dataSourceSchemaProvider.GetSchemaStarted += new GetSchemaEventHandler(this.GetSchemaStartedHandler);
			this._dataSourceSchemaProvider.GetSchemaCompleted += new GetSchemaEventHandler(this.GetSchemaCompletedHandler);
			this._dataSourceSchemaProvider.GetParametersStarted += new GetParametersEventHandler(this.GetParametersStartedHandler);
			this._dataSourceSchemaProvider.GetParametersCompleted += new GetParametersEventHandler(this.GetParametersCompletedHandler);
			this._dataSourceSchemaProvider.ValidateQueryStarted += new ValidateQueryEventHandler(this.ValidateQueryStartedHandler);
			this._dataSourceSchemaProvider.ValidateQueryCompleted += new ValidateQueryEventHandler(this.ValidateQueryCompletedHandler);
			this._dataSourceSchemaProvider.ValidateDataSourceCompleted += new ValidateDataSourceEventHandler(this.ValidateDataSourceCompletedHandler);
			this._dataSourceSchemaProvider.ValidateDataSourceStarted += new ValidateDataSourceEventHandler(this.ValidateDataSourceStartedHandler);
		}
		/// <summary>
		/// Data-source validation is not counted. Each start is passed on at once with a null data
		/// set, so overlapping validations each raise their own UpdateStarted.
		/// </summary>
		private void ValidateDataSourceStartedHandler(object sender, ValidateDataSourceEventArgs e)
		{
			if (e == null)
			{
				return;
			}
			this.OnUpdateStarted(e.DataSource, null);
		}
		private void ValidateDataSourceCompletedHandler(object sender, ValidateDataSourceEventArgs e)
		{
			if (e == null)
			{
				return;
			}
			this.OnUpdateStopped(e.DataSource, null);
		}
		/// <summary>
		/// A notification missing its data source or its data set is dropped rather than counted.
		/// </summary>
		private void GetSchemaCompletedHandler(object sender, GetSchemaEventArgs e)
		{
			if (e == null || e.DataSource == null || e.DataSet == null)
			{
				return;
			}
			this.UpdateCompletedHandler(e.DataSource, e.DataSet);
		}
		private void GetSchemaStartedHandler(object sender, GetSchemaEventArgs e)
		{
			if (e == null || e.DataSource == null || e.DataSet == null)
			{
				return;
			}
			this.UpdateStartedHandler(e.DataSource, e.DataSet);
		}
		private void GetParametersCompletedHandler(object sender, GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.GetParametersEventArgs e)
		{
			if (e == null || e.DataSource == null || e.DataSet == null)
			{
				return;
			}
			this.UpdateCompletedHandler(e.DataSource, e.DataSet);
		}
		private void ValidateQueryCompletedHandler(object sender, ValidateQueryEventArgs e)
		{
			if (e == null || e.DataSource == null || e.DataSet == null)
			{
				return;
			}
			this.UpdateCompletedHandler(e.DataSource, e.DataSet);
		}
		private void GetParametersStartedHandler(object sender, GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.GetParametersEventArgs e)
		{
			if (e == null || e.DataSource == null || e.DataSet == null)
			{
				return;
			}
			this.UpdateStartedHandler(e.DataSource, e.DataSet);
		}
		/// <summary>
		/// UpdateStopped is raised only when the last outstanding operation finishes. For example,
		/// GetSchema starts and then ValidateQuery starts (counts 1 and 2, one UpdateStarted); both
		/// then complete (counts 1 and 0, one UpdateStopped).
		/// </summary>
		private void UpdateCompletedHandler(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet)
		{
			if (this.DecrementCounter(dataSource, dataSet) == 0)
			{
				this.OnUpdateStopped(dataSource, dataSet);
			}
		}
		/// <summary>
		/// UpdateStarted is raised only on the step from no outstanding operations to one, so
		/// nested or overlapping operations on a data set give a single start.
		/// </summary>
		private void UpdateStartedHandler(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet)
		{
			if (this.IncrementCounter(dataSource, dataSet) == 1)
			{
				this.OnUpdateStarted(dataSource, dataSet);
			}
		}
		private void ValidateQueryStartedHandler(object sender, ValidateQueryEventArgs e)
		{
			if (e == null || e.DataSource == null || e.DataSet == null)
			{
				return;
			}
			this.UpdateStartedHandler(e.DataSource, e.DataSet);
		}
		/// <summary>
		/// Returns the count after the decrement. A data set with no entry stays absent and yields
		/// 0, so a completion with no recorded start still raises UpdateStopped. Entries that reach
		/// 0 stay in the dictionary.
		/// </summary>
		private int DecrementCounter(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet)
		{
			int result;
			lock (this.SyncRoot)
			{
				int num;
				if (this._updateCounters.TryGetValue(dataSet, out num))
				{
					this._updateCounters[dataSet] = --num;
				}
				result = num;
			}
			return result;
		}
		/// <summary>
		/// A missing entry leaves num at 0 from TryGetValue, so the first start adds the data set
		/// with a count of 1.
		/// </summary>
		private int IncrementCounter(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet)
		{
			int result;
			lock (this.SyncRoot)
			{
				int num;
				if (this._updateCounters.TryGetValue(dataSet, out num))
				{
					this._updateCounters[dataSet] = ++num;
				}
				else
				{
					this._updateCounters.Add(dataSet, ++num);
				}
				result = num;
			}
			return result;
		}
		private void DetachEvents()
		{
			if (this._dataSourceSchemaProvider == null)
			{
				return;
			}
			this._dataSourceSchemaProvider.GetSchemaStarted -= new GetSchemaEventHandler(this.GetSchemaStartedHandler);
			this._dataSourceSchemaProvider.GetSchemaCompleted -= new GetSchemaEventHandler(this.GetSchemaCompletedHandler);
			this._dataSourceSchemaProvider.GetParametersStarted -= new GetParametersEventHandler(this.GetParametersStartedHandler);
			this._dataSourceSchemaProvider.GetParametersCompleted -= new GetParametersEventHandler(this.GetParametersCompletedHandler);
			this._dataSourceSchemaProvider.ValidateQueryStarted -= new ValidateQueryEventHandler(this.ValidateQueryStartedHandler);
			this._dataSourceSchemaProvider.ValidateQueryCompleted -= new ValidateQueryEventHandler(this.ValidateQueryCompletedHandler);
			this._dataSourceSchemaProvider.ValidateDataSourceCompleted -= new ValidateDataSourceEventHandler(this.ValidateDataSourceCompletedHandler);
			this._dataSourceSchemaProvider.ValidateDataSourceStarted -= new ValidateDataSourceEventHandler(this.ValidateDataSourceStartedHandler);
		}
		/// <summary>
		/// Unsubscribes only on the first call, and later calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if (!this._isDisposed)
			{
				this.DetachEvents();
			}
			this._isDisposed = true;
		}
		private void Initialize(SchemaProvider dataSourceSchemaProvider)
		{
			// Detaches from any provider held before. In the constructor the field is still null,
			// so this call does nothing there.
			this.DetachEvents();
			if (dataSourceSchemaProvider == null)
			{
				return;
			}
			this._dataSourceSchemaProvider = dataSourceSchemaProvider;
			// Counts kept for a previous provider are dropped, so the new provider starts with no
			// outstanding operations.
			this._updateCounters.Clear();
			this.AttachEvents();
		}
	}
}
