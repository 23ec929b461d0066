/*
 * Provides a base for designer data providers that adds event notification and background
 * execution around abstract fetch and validation operations. Subclasses supply query execution,
 * schema and parameter lookup, and the core query and data-source checks, and the public overloads
 * here wrap those calls in Started and Completed events. Each synchronous wrapper raises Started,
 * calls the abstract operation and raises Completed, all on the caller's thread. Each Async
 * variant raises Started on the caller's thread, then runs the operation and raises Completed on a
 * thread-pool thread. Only the two validation paths marshal Completed, through an
 * ISynchronizeInvoke carried on the returned outcome.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Subclasses implement the abstract members, and the virtual overloads only route arguments
	/// and raise events, so an override that does not call the base version also skips that path's
	/// events.
	/// </summary>
	internal abstract class AsyncDataProvider : GrapeCity.ActiveReports.Design.Win.Internal.SchemaProvider
	{
		/// <summary>
		/// Core execution hook that the public Execute and Validate both funnel into, each with a
		/// different CommandBehavior.
		/// </summary>
		protected abstract GrapeCity.ActiveReports.Extensibility.Data.DataTable Execute(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials, GrapeCity.ActiveReports.PageReportModel.Query query, System.Data.CommandBehavior behavior, int maxRows);

		/// <summary>
		/// OnValidateQueryCompleted never sees this invoker argument; it marshals only through the
		/// Invoker on the returned outcome, so asynchronous callers reach their thread only if the
		/// implementation carries the invoker there.
		/// </summary>
		protected abstract GrapeCity.ActiveReports.Design.Win.Internal.QueryValidationOutcome ValidateQuery(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.Query query, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials, System.ComponentModel.ISynchronizeInvoke invoker);

		/// <summary>
		/// As with ValidateQuery, Completed marshalling depends solely on the Invoker of the
		/// returned outcome, not on this argument.
		/// </summary>
		protected abstract GrapeCity.ActiveReports.Design.Win.Internal.DataSourceValidationOutcome ValidateDataSource(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials, System.ComponentModel.ISynchronizeInvoke invoker);

		public abstract GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DataSchema GetSchema(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials);

		/// <summary>
		/// This query-level overload is the one the event-raising GetSchema wrappers call, via
		/// dataSet.Query.
		/// </summary>
		public abstract GrapeCity.ActiveReports.Design.Win.Internal.DataSchemaResult GetSchema(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.Query query, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials);

		public abstract System.Collections.Generic.ICollection<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter> GetParameters(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.Query query, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials);

		public abstract GrapeCity.ActiveReports.Configuration.DataProviderInfo[] AvailableDataProviders { get; }

		/// <summary>
		/// Requests SingleResult, so only the first result set is asked for, together with the
		/// caller's row limit.
		/// </summary>
		public virtual GrapeCity.ActiveReports.Extensibility.Data.DataTable Execute(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials, GrapeCity.ActiveReports.PageReportModel.Query query, int maxRows)
		{
			return Execute(dataSource, credentials, query, System.Data.CommandBehavior.SingleResult, maxRows);
		}

		/// <summary>
		/// Checks a query by running it with SingleRow, which asks for one row of the first result
		/// set, and passes 0 as the row limit; the resulting table is returned unchanged.
		/// </summary>
		public virtual GrapeCity.ActiveReports.Extensibility.Data.DataTable Validate(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials, GrapeCity.ActiveReports.PageReportModel.Query query)
		{
			return Execute(dataSource, credentials, query, System.Data.CommandBehavior.SingleRow, 0);
		}

		public event GrapeCity.ActiveReports.Design.Win.Internal.ValidateQueryEventHandler ValidateQueryStarted;

		public event GrapeCity.ActiveReports.Design.Win.Internal.ValidateQueryEventHandler ValidateQueryCompleted;

		/// <summary>
		/// Synchronous path: both events fire on the caller's thread, and an exception from the
		/// check propagates and skips Completed.
		/// </summary>
		public virtual GrapeCity.ActiveReports.Design.Win.Internal.QueryValidationOutcome ValidateQuery(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials)
		{
			OnValidateQueryStarted(dataSource, dataSet);
			// Goes through the three-argument overload, which supplies a null invoker.
			GrapeCity.ActiveReports.Design.Win.Internal.QueryValidationOutcome outcome = ValidateQuery(dataSource, dataSet.Query, credentials);
			OnValidateQueryCompleted(dataSource, dataSet, outcome);
			return outcome;
		}

		/// <summary>
		/// Raises no events, unlike the IDataSet overload; it forwards with a null invoker.
		/// </summary>
		public virtual GrapeCity.ActiveReports.Design.Win.Internal.QueryValidationOutcome ValidateQuery(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.Query query, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials)
		{
			return ValidateQuery(dataSource, query, credentials, (System.ComponentModel.ISynchronizeInvoke)null);
		}

		/// <summary>
		/// Started is raised before the await, so its handlers run on the caller's thread, while
		/// the check and Completed run on a thread-pool thread. Being async void, the method
		/// returns at the first await and callers get the result only through
		/// ValidateQueryCompleted.
		/// </summary>
		public virtual async void ValidateQueryAsync(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials, System.ComponentModel.ISynchronizeInvoke invoker)
		{
			OnValidateQueryStarted(dataSource, dataSet);
			await System.Threading.Tasks.Task.Run(() =>
			{
				GrapeCity.ActiveReports.Design.Win.Internal.QueryValidationOutcome outcome = ValidateQuery(dataSource, dataSet.Query, credentials, invoker);
				OnValidateQueryCompleted(dataSource, dataSet, outcome);
			});
		}

		private void OnValidateQueryStarted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet)
		{
			if (ValidateQueryStarted == null)
			{
				return;
			}
			// Started carries the default outcome because no result exists yet; the args are built
			// only when a handler is subscribed.
			GrapeCity.ActiveReports.Design.Win.Internal.ValidateQueryEventArgs args = new GrapeCity.ActiveReports.Design.Win.Internal.ValidateQueryEventArgs(dataSource, dataSet, default(GrapeCity.ActiveReports.Design.Win.Internal.QueryValidationOutcome));
			ValidateQueryStarted(this, args);
		}

		private void OnValidateQueryCompleted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, GrapeCity.ActiveReports.Design.Win.Internal.QueryValidationOutcome outcome)
		{
			if (ValidateQueryCompleted == null)
			{
				return;
			}
			GrapeCity.ActiveReports.Design.Win.Internal.ValidateQueryEventArgs args = new GrapeCity.ActiveReports.Design.Win.Internal.ValidateQueryEventArgs(dataSource, dataSet, outcome);
			// Whenever the outcome carries an invoker, the handler delegate runs through Invoke,
			// which blocks this thread until the invoker's thread has run it; InvokeRequired is
			// not consulted here, unlike the data-source path.
			if (outcome.Invoker != null)
			{
				outcome.Invoker.Invoke(ValidateQueryCompleted, new object[] { this, args });
				return;
			}
			// Without an invoker, handlers run on the current thread, which is the thread-pool
			// thread on the async path.
			ValidateQueryCompleted(this, args);
		}

		public event GrapeCity.ActiveReports.Design.Win.Internal.ValidateDataSourceEventHandler ValidateDataSourceStarted;

		public event GrapeCity.ActiveReports.Design.Win.Internal.ValidateDataSourceEventHandler ValidateDataSourceCompleted;

		public virtual GrapeCity.ActiveReports.Design.Win.Internal.DataSourceValidationOutcome ValidateDataSource(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials)
		{
			// Forwards with a null invoker and raises no events; only the Async variant raises the
			// data-source events.
			return ValidateDataSource(dataSource, credentials, (System.ComponentModel.ISynchronizeInvoke)null);
		}

		public virtual async void ValidateDataSourceAsync(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials, System.ComponentModel.ISynchronizeInvoke invoker)
		{
			// Started fires on the caller's thread before the work moves to the thread pool.
			OnValidateDataSourceStarted(dataSource);
			await System.Threading.Tasks.Task.Run(() =>
			{
				GrapeCity.ActiveReports.Design.Win.Internal.DataSourceValidationOutcome outcome = ValidateDataSource(dataSource, credentials, invoker);
				OnValidateDataSourceCompleted(dataSource, outcome);
			});
		}

		private void OnValidateDataSourceStarted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
		{
			// The null-conditional call skips building the args when nobody listens; Started
			// carries a default outcome.
			ValidateDataSourceStarted?.Invoke(this, new GrapeCity.ActiveReports.Design.Win.Internal.ValidateDataSourceEventArgs(dataSource, default(GrapeCity.ActiveReports.Design.Win.Internal.DataSourceValidationOutcome)));
		}

		private void OnValidateDataSourceCompleted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.Design.Win.Internal.DataSourceValidationOutcome outcome)
		{
			if (ValidateDataSourceCompleted == null)
			{
				return;
			}
			GrapeCity.ActiveReports.Design.Win.Internal.ValidateDataSourceEventArgs args = new GrapeCity.ActiveReports.Design.Win.Internal.ValidateDataSourceEventArgs(dataSource, outcome);
			// Marshals only when an invoker exists and reports that the current thread is not its
			// own; otherwise handlers run directly, so Invoke is not called from the invoker's own
			// thread.
			if (outcome.Invoker != null && outcome.Invoker.InvokeRequired)
			{
				outcome.Invoker.Invoke(ValidateDataSourceCompleted, new object[] { this, args });
				return;
			}
			ValidateDataSourceCompleted(this, args);
		}

		public event GrapeCity.ActiveReports.Design.Win.Internal.GetSchemaEventHandler GetSchemaStarted;

		public event GrapeCity.ActiveReports.Design.Win.Internal.GetSchemaEventHandler GetSchemaCompleted;

		/// <summary>
		/// Synchronous schema fetch; an exception from GetSchema propagates and Completed is not
		/// raised.
		/// </summary>
		public virtual GrapeCity.ActiveReports.Design.Win.Internal.DataSchemaResult GetSchema(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials)
		{
			OnGetSchemaStarted(dataSource, dataSet);
			GrapeCity.ActiveReports.Design.Win.Internal.DataSchemaResult schema = GetSchema(dataSource, dataSet.Query, credentials);
			OnGetSchemaCompleted(schema, dataSource, dataSet);
			return schema;
		}

		public virtual async void GetSchemaAsync(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials, System.ComponentModel.ISynchronizeInvoke invoker)
		{
			OnGetSchemaStarted(dataSource, dataSet);
			await System.Threading.Tasks.Task.Run(() =>
			{
				// Starts as null so that a thrown fetch still reaches OnGetSchemaCompleted.
				GrapeCity.ActiveReports.Design.Win.Internal.DataSchemaResult schema = null;
				try
				{
					schema = GetSchema(dataSource, dataSet.Query, credentials);
				}
				catch (System.Exception)
				{
					// A failed fetch is reported to Completed handlers as a null schema.
				}
				// Completed is raised directly on the thread-pool thread with no invoker applied,
				// so handlers that touch UI state must marshal themselves.
				OnGetSchemaCompleted(schema, dataSource, dataSet);
			});
		}

		private void OnGetSchemaStarted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet)
		{
			// Started args carry a null schema because nothing has been fetched yet.
			GetSchemaStarted?.Invoke(this, new GrapeCity.ActiveReports.Design.Win.Internal.GetSchemaEventArgs(null, dataSource, dataSet));
		}

		private void OnGetSchemaCompleted(GrapeCity.ActiveReports.Design.Win.Internal.DataSchemaResult schema, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet)
		{
			// Completed handlers receive the fetched schema, or null when the async fetch threw.
			GetSchemaCompleted?.Invoke(this, new GrapeCity.ActiveReports.Design.Win.Internal.GetSchemaEventArgs(schema, dataSource, dataSet));
		}

		public event GrapeCity.ActiveReports.Design.Win.Internal.GetParametersEventHandler GetParametersStarted;

		public event GrapeCity.ActiveReports.Design.Win.Internal.GetParametersEventHandler GetParametersCompleted;

		/// <summary>
		/// Synchronous parameter lookup; an exception from GetParameters propagates and Completed
		/// is not raised.
		/// </summary>
		public virtual System.Collections.Generic.ICollection<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter> GetParameters(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials)
		{
			OnGetParametersStarted(dataSource, dataSet);
			System.Collections.Generic.ICollection<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter> parameters = GetParameters(dataSource, dataSet.Query, credentials);
			OnGetParametersCompleted(dataSource, dataSet, parameters);
			return parameters;
		}

		/// <summary>
		/// Unlike GetSchemaAsync, an exception from GetParameters is not caught, so Completed is
		/// not raised for that call; otherwise Completed fires on the thread-pool thread without
		/// marshalling.
		/// </summary>
		public virtual async void GetParametersAsync(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, GrapeCity.ActiveReports.Design.Win.Internal.Credentials credentials, System.ComponentModel.ISynchronizeInvoke invoker)
		{
			OnGetParametersStarted(dataSource, dataSet);
			await System.Threading.Tasks.Task.Run(() =>
			{
				System.Collections.Generic.ICollection<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter> parameters = GetParameters(dataSource, dataSet.Query, credentials);
				OnGetParametersCompleted(dataSource, dataSet, parameters);
			});
		}

		private void OnGetParametersStarted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet)
		{
			if (GetParametersStarted == null)
			{
				return;
			}
			// Uses the designer-services GetParametersEventArgs with null parameters, since
			// nothing has been fetched yet.
			GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.GetParametersEventArgs args = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.GetParametersEventArgs(dataSource, dataSet, null);
			GetParametersStarted(this, args);
		}

		private void OnGetParametersCompleted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, System.Collections.Generic.ICollection<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter> parameters)
		{
			if (GetParametersCompleted == null)
			{
				return;
			}
			// Completed args carry the collection exactly as the abstract GetParameters returned
			// it.
			GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.GetParametersEventArgs args = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.GetParametersEventArgs(dataSource, dataSet, parameters);
			GetParametersCompleted(this, args);
		}
	}
}
