/*
 * Implements a schema provider that delegates every data operation to one DataSourceService2 built
 * from the supplied service provider. Each synchronous and asynchronous call, including execution,
 * parameter lookup, schema retrieval and validation, is forwarded unchanged through
 * GetDataSourceSchemaProvider, and its result is returned as is. The constructor also subscribes
 * to the inner provider's started and completed events and re-raises each one from this object.
 * Listeners therefore attach to the router and never need a reference to the inner service.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using System.ComponentModel.Design;
	using System.Collections;
	using System.Collections.Generic;
	using GrapeCity.ActiveReports.Configuration;
	using GrapeCity.ActiveReports.Extensibility.Data;
	using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Implements SchemaProvider for VSAddIn runtime
	/// </summary>
	internal sealed class DataSourceSchemaRouter : SchemaProvider
	{
		// Fields

		private readonly DataSourceService2 _localDataSourceSchemaProvider;

		// Constructor

		public DataSourceSchemaRouter(IServiceProvider serviceProvider)
		{
			// One inner provider is created per router and serves all later calls. Its events are
			// wired immediately afterwards, so notifications from any operation, including the
			// first, reach this router's subscribers.
			_localDataSourceSchemaProvider = new DataSourceService2(serviceProvider);
			// Add async notification events propagation
			RegisterDataSourceSchemaProviderEvents(_localDataSourceSchemaProvider);
		}

		// Events

		public event ValidateQueryEventHandler ValidateQueryCompleted;
		/// <summary>
		/// Each event below is raised only by the relay handlers in
		/// RegisterDataSourceSchemaProviderEvents. Nothing else in this class invokes them.
		/// </summary>
		public event ValidateQueryEventHandler ValidateQueryStarted;
		public event ValidateDataSourceEventHandler ValidateDataSourceCompleted;
		public event ValidateDataSourceEventHandler ValidateDataSourceStarted;
		public event GetSchemaEventHandler GetSchemaCompleted;
		public event GetSchemaEventHandler GetSchemaStarted;
		public event GetParametersEventHandler GetParametersCompleted;
		public event GetParametersEventHandler GetParametersStarted;

		/// <summary>
		/// Add async notification events propagation
		/// </summary>
		private void RegisterDataSourceSchemaProviderEvents(SchemaProvider provider)
		{
			// Every relay follows the same pattern. It skips raising when nobody is subscribed,
			// because invoking a null delegate would throw, and it passes the inner provider's
			// event args through unchanged. It substitutes this router as the sender, so listeners
			// never see the inner provider.
			provider.ValidateQueryCompleted += delegate(object sender, ValidateQueryEventArgs e)
			{
				if (this.ValidateQueryCompleted != null)
				{
					this.ValidateQueryCompleted(this, e);
				}
			};

			provider.ValidateQueryStarted += delegate(object sender, ValidateQueryEventArgs e)
			{
				if (this.ValidateQueryStarted != null)
				{
					this.ValidateQueryStarted(this, e);
				}
			};

			provider.ValidateDataSourceCompleted += delegate(object sender, ValidateDataSourceEventArgs e)
			{
				if (this.ValidateDataSourceCompleted != null)
				{
					this.ValidateDataSourceCompleted(this, e);
				}
			};

			provider.ValidateDataSourceStarted += delegate(object sender, ValidateDataSourceEventArgs e)
			{
				if (this.ValidateDataSourceStarted != null)
				{
					this.ValidateDataSourceStarted(this, e);
				}
			};

			provider.GetSchemaCompleted += delegate(object sender, GetSchemaEventArgs e)
			{
				if (this.GetSchemaCompleted != null)
				{
					this.GetSchemaCompleted(this, e);
				}
			};

			provider.GetSchemaStarted += delegate(object sender, GetSchemaEventArgs e)
			{
				if (this.GetSchemaStarted != null)
				{
					this.GetSchemaStarted(this, e);
				}
			};

			// The parameter events use a fully qualified args type. The delegate signature must
			// match the inner provider's event exactly for the subscription to compile.
			provider.GetParametersCompleted += delegate(object sender, GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.GetParametersEventArgs e)
			{
				if (this.GetParametersCompleted != null)
				{
					this.GetParametersCompleted(this, e);
				}
			};

			provider.GetParametersStarted += delegate(object sender, GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.GetParametersEventArgs e)
			{
				if (this.GetParametersStarted != null)
				{
					this.GetParametersStarted(this, e);
				}
			};
		}

		/// <summary>
		/// Returns the same provider created in the constructor for any data source, including
		/// null. Every public operation in this class obtains its target through here.
		/// </summary>
		private SchemaProvider GetDataSourceSchemaProvider(DataSource dataSource)
		{
			return _localDataSourceSchemaProvider;
		}

		/// <summary>
		/// The startIndex, query and credentials are handed on unchanged. Any exception thrown by
		/// the inner provider propagates to the caller.
		/// </summary>
		public GrapeCity.ActiveReports.Extensibility.Data.DataTable Execute(DataSource dataSource, Credentials options, Query query, int startIndex)
		{
			return GetDataSourceSchemaProvider(dataSource).Execute(dataSource, options, query, startIndex);
		}

		public ICollection<IDataParameter> GetParameters(DataSource dataSource, Query query, Credentials options)
		{
			return GetDataSourceSchemaProvider(dataSource).GetParameters(dataSource, query, options);
		}

		public ICollection<IDataParameter> GetParameters(DataSource dataSource, IDataSet dataSet, Credentials options)
		{
			return GetDataSourceSchemaProvider(dataSource).GetParameters(dataSource, dataSet, options);
		}

		/// <summary>
		/// Returns nothing itself. Started and completed notifications raised by the inner provider
		/// for this call reach this router's subscribers through the relays, with this router as
		/// sender. The ISynchronizeInvoke is forwarded untouched.
		/// </summary>
		public void GetParametersAsync(DataSource dataSource, IDataSet dataSet, Credentials options, System.ComponentModel.ISynchronizeInvoke async)
		{
			GetDataSourceSchemaProvider(dataSource).GetParametersAsync(dataSource, dataSet, options, async);
		}

		public DataSchema GetSchema(DataSource dataSource, Credentials options)
		{
			return GetDataSourceSchemaProvider(dataSource).GetSchema(dataSource, options);
		}

		/// <summary>
		/// The three GetSchema overloads differ only in their inputs: the data source alone, a
		/// query, or a whole data set. Each maps one-to-one onto the matching inner overload.
		/// </summary>
		public DataSchemaResult GetSchema(DataSource dataSource, Query query, Credentials options)
		{
			return GetDataSourceSchemaProvider(dataSource).GetSchema(dataSource, query, options);
		}

		public DataSchemaResult GetSchema(DataSource dataSource, IDataSet dataSet, Credentials options)
		{
			return GetDataSourceSchemaProvider(dataSource).GetSchema(dataSource, dataSet, options);
		}

		public void GetSchemaAsync(DataSource dataSource, IDataSet dataSet, Credentials options, System.ComponentModel.ISynchronizeInvoke async)
		{
			GetDataSourceSchemaProvider(dataSource).GetSchemaAsync(dataSource, dataSet, options, async);
		}

		public GrapeCity.ActiveReports.Extensibility.Data.DataTable Validate(DataSource dataSource, Credentials options, Query query)
		{
			return GetDataSourceSchemaProvider(dataSource).Validate(dataSource, options, query);
		}

		public DataSourceValidationOutcome ValidateDataSource(DataSource dataSource, Credentials options)
		{
			return GetDataSourceSchemaProvider(dataSource).ValidateDataSource(dataSource, options);
		}

		/// <summary>
		/// Works like the other async methods. The outcome surfaces only through the relayed
		/// ValidateDataSource events.
		/// </summary>
		public void ValidateDataSourceAsync(DataSource dataSource, Credentials options, System.ComponentModel.ISynchronizeInvoke async)
		{
			GetDataSourceSchemaProvider(dataSource).ValidateDataSourceAsync(dataSource, options, async);
		}

		public QueryValidationOutcome ValidateQuery(DataSource dataSource, Query query, Credentials options)
		{
			return GetDataSourceSchemaProvider(dataSource).ValidateQuery(dataSource, query, options);
		}
		public QueryValidationOutcome ValidateQuery(DataSource dataSource, IDataSet dataSet, Credentials options)
		{
			return GetDataSourceSchemaProvider(dataSource).ValidateQuery(dataSource, dataSet, options);
		}

		/// <summary>
		/// Only the data set form has an async variant. Validating a single query asynchronously
		/// has no counterpart here.
		/// </summary>
		public void ValidateQueryAsync(DataSource dataSource, IDataSet dataSet, Credentials options, System.ComponentModel.ISynchronizeInvoke async)
		{
			GetDataSourceSchemaProvider(dataSource).ValidateQueryAsync(dataSource, dataSet, options, async);
		}

		public DataProviderInfo[] AvailableDataProviders
		{
			// Reads the field directly instead of going through GetDataSourceSchemaProvider. The
			// result is the same, because that method always returns this field.
			get { return this._localDataSourceSchemaProvider.AvailableDataProviders; }
		}
	}
}
