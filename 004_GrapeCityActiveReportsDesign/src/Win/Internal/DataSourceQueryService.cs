/*
 * Provides an abstract base for running queries, validating queries and data sources, and
 * discovering query parameters, and it raises started/completed events around each of these. The
 * overloads that take an IDataSet raise the started event, pass dataSet.Query to the overload that
 * does the work, and then raise the completed event with the result. The async variants raise the
 * started event on the calling thread and run the work on the thread pool. They raise the
 * completed event from that worker thread, going through result.Invoker when the result carries
 * one. Subclasses supply the real work through the abstract members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;
using DataTable = GrapeCity.ActiveReports.Extensibility.Data.DataTable;
using IDataParameter = GrapeCity.ActiveReports.Extensibility.Data.IDataParameter;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class DataSourceQueryService : SchemaProvider
	{
		public event QueryValidationEventHandler ValidateQueryStarted;

		public event QueryValidationEventHandler ValidateQueryCompleted;

		public abstract DataTable Execute(DataSource dataSource, DataSourceCredentials credentials, Query query, CommandBehavior commandBehavior, int previewLimit);

		/// <summary>
		/// The invoker passed down is null here, so any marshalling of the completed event depends
		/// on what the subclass puts into result.Invoker. If the inner call throws, the started
		/// event has fired but the completed event never does.
		/// </summary>
		public virtual QueryValidation ValidateQuery(DataSource dataSource, IDataSet dataSet, DataSourceCredentials credentials)
		{
			OnValidateQueryStarted(dataSource, dataSet);
			var result = ValidateQuery(dataSource, dataSet.Query, credentials);
			OnValidateQueryCompleted(dataSource, dataSet, result);
			return result;
		}

		public virtual QueryValidation ValidateQuery(DataSource dataSource, Query query, DataSourceCredentials credentials)
			=> ValidateQuery(dataSource, query, credentials, null);

		protected abstract QueryValidation ValidateQuery(DataSource dataSource, Query query, DataSourceCredentials credentials, ISynchronizeInvoke invoker);

		/// <summary>
		/// Because this is async void, callers cannot await it and learn of completion only through
		/// ValidateQueryCompleted. dataSet.Query is read on the worker thread, not the caller's.
		/// </summary>
		public virtual async void ValidateQueryAsync(DataSource dataSource, IDataSet dataSet, DataSourceCredentials credentials, ISynchronizeInvoke invoker)
		{
			OnValidateQueryStarted(dataSource, dataSet);
			await Task.Run(() =>
			{
				var result = ValidateQuery(dataSource, dataSet.Query, credentials, invoker);
				OnValidateQueryCompleted(dataSource, dataSet, result);
			});
		}

		private void OnValidateQueryStarted(DataSource dataSource, IDataSet dataSet)
		{
			if (ValidateQueryStarted == null)
			{
				return;
			}

			// Started handlers get an empty QueryValidation, because no result exists yet.
			var ea = new QueryValidatedEventArgs(dataSource, dataSet, new QueryValidation());
			ValidateQueryStarted(this, ea);
		}

		private void OnValidateQueryCompleted(DataSource dataSource, IDataSet dataSet, QueryValidation result)
		{
			if (ValidateQueryCompleted == null)
			{
				return;
			}

			var ea = new QueryValidatedEventArgs(dataSource, dataSet, result);
			// On this path, Invoke is used whenever an invoker is present, even when the code is
			// already on the invoker's thread. The data source path below checks InvokeRequired
			// first.
			if (result.Invoker != null)
			{
				// Invoke blocks the worker thread until the handlers have run on the invoker's
				// thread.
				result.Invoker.Invoke(ValidateQueryCompleted, new object[] { this, ea });
			}
			else
			{
				ValidateQueryCompleted(this, ea);
			}
		}

		public event ValidationCompletedHandler ValidateDataSourceStarted;

		public event ValidationCompletedHandler ValidateDataSourceCompleted;

		public virtual DataSourceValidation ValidateDataSource(DataSource dataSource, DataSourceCredentials credentials, bool checkRemoteData)
			=> ValidateDataSource(dataSource, credentials, null, checkRemoteData);

		protected abstract DataSourceValidation ValidateDataSource(DataSource dataSource, DataSourceCredentials credentials, ISynchronizeInvoke invoker, bool checkRemoteData);

		public async virtual void ValidateDataSourceAsync(DataSource dataSource, DataSourceCredentials credentials, ISynchronizeInvoke invoker, bool checkRemoteData)
		{
			OnValidateDataSourceStarted(dataSource);
			await Task.Run(() =>
			{
				var result = ValidateDataSource(dataSource, credentials, invoker, checkRemoteData);
				OnValidateDataSourceCompleted(dataSource, result);
			});
		}

		public abstract ValidationStatus ValidateConnectionString(string providerName, string connectionString, bool remoteData);

		private void OnValidateDataSourceStarted(DataSource dataSource)
		{
			// default(DataSourceValidation) is passed because there is no result before validation
			// runs.
			ValidateDataSourceStarted?.Invoke(this, new DataSourceValidatedEventArgs(dataSource, default(DataSourceValidation)));
		}

		private void OnValidateDataSourceCompleted(DataSource dataSource, DataSourceValidation result)
		{
			if (ValidateDataSourceCompleted == null)
			{
				return;
			}

			var ea = new DataSourceValidatedEventArgs(dataSource, result);
			if (result.Invoker != null)
			{
				// Handlers run directly when already on the invoker's thread and are marshalled
				// only when a thread switch is required.
				if (result.Invoker.InvokeRequired)
					result.Invoker.Invoke(ValidateDataSourceCompleted, new object[] { this, ea });
				else
					ValidateDataSourceCompleted(this, ea);
			}
			else
			{
				ValidateDataSourceCompleted(this, ea);
			}
		}

		public event ParametersEventHandler GetParametersStarted;

		public event ParametersEventHandler GetParametersCompleted;

		/// <summary>
		/// As with ValidateQuery, an exception from the inner overload skips
		/// GetParametersCompleted.
		/// </summary>
		public virtual ICollection<IDataParameter> GetParameters(DataSource dataSource, IDataSet dataSet, DataSourceCredentials credentials)
		{
			OnGetParametersStarted(dataSource, dataSet);
			var parameters = GetParameters(dataSource, dataSet.Query, credentials);
			OnGetParametersCompleted(dataSource, dataSet, parameters);
			return parameters;
		}

		public abstract ICollection<IDataParameter> GetParameters(DataSource dataSource, Query query, DataSourceCredentials credentials);

		private void OnGetParametersStarted(DataSource dataSource, IDataSet dataSet)
		{
			if (GetParametersStarted == null)
			{
				return;
			}

			// Started handlers receive null for the parameters, which are not yet known.
			var ea = new ParametersEventArgs(dataSource, dataSet, null);
			GetParametersStarted(this, ea);
		}

		private void OnGetParametersCompleted(DataSource dataSource, IDataSet dataSet, ICollection<IDataParameter> parameters)
		{
			if (GetParametersCompleted == null)
			{
				return;
			}

			var ea = new ParametersEventArgs(dataSource, dataSet, parameters);
			GetParametersCompleted(this, ea);
		}
	}
}
