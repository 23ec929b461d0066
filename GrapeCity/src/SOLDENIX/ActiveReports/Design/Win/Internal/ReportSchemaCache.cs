/*
 * Holds the schema known for each data set of the report being designed. Entries are keyed by the
 * IDataSet instance and guarded by a lock. On the first GetSchema or SetSchema call, the cache
 * seeds itself from the designer host's root PageReport with one entry per data set, and every
 * field in a seeded entry is typed as object. SetSchema then replaces entries with the schemas it
 * is given. Remove and Clear act without seeding, so a GetSchema after an early Clear still
 * triggers the seed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ReportSchemaCache : DataSourceSchemaCache
	{
		private sealed class DataSetSchema : DataSchemaResult
		{
			private readonly ReadOnlyCollection<global::GrapeCity.ActiveReports.Design.Win.Internal.SchemaField> _fields;
			public ReadOnlyCollection<global::GrapeCity.ActiveReports.Design.Win.Internal.SchemaField> Fields
			{
				get
				{
					return _fields;
				}
			}
			/// <summary>
			/// Each access through the interface copies the fields into a new collection.
			/// </summary>
			ReadOnlyCollection<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField> ISchemaModel.Fields => new ReadOnlyCollection<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField>(System.Linq.Enumerable.ToArray(_fields));
			System.Collections.ObjectModel.ReadOnlyCollection<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField> GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView.Fields => ((ISchemaModel)this).Fields;
			public DataSetSchema(global::GrapeCity.ActiveReports.Design.Win.Internal.SchemaField[] fields)
			{
				_fields = new ReadOnlyCollection<global::GrapeCity.ActiveReports.Design.Win.Internal.SchemaField>(fields);
			}
		}
		private sealed class SchemaField : global::GrapeCity.ActiveReports.Design.Win.Internal.SchemaField
		{
			private readonly string _name;
			private readonly Type _dataType;
			public string Name
			{
				get
				{
					return _name;
				}
			}
			public Type DataType
			{
				get
				{
					return _dataType;
				}
			}
			public SchemaField(string name, Type dataType)
			{
				_name = name;
				_dataType = dataType;
			}
		}
		private readonly IServiceProvider _serviceProvider;
		private IDesignerHost _designerHost;
		private readonly Dictionary<IDataSet, DataSchemaResult> _schemaViewCache = new Dictionary<IDataSet, DataSchemaResult>();
		private readonly object SyncRoot = new object();
		/// <summary>
		/// This flag is set after the first seeding attempt even when no report was found, so
		/// seeding is never retried.
		/// </summary>
		private bool _isInitalized;
		public ReportSchemaCache(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
			{
				throw new ArgumentNullException("serviceProvider");
			}
			_serviceProvider = serviceProvider;
		}
		private void InitializeCache()
		{
			GrapeCity.ActiveReports.PageReportModel.Report report = GetReport();
			if (report == null)
			{
				return;
			}
			foreach (IDataSet current in report.DataSets)
			{
				List<global::GrapeCity.ActiveReports.Design.Win.Internal.SchemaField> list = new List<global::GrapeCity.ActiveReports.Design.Win.Internal.SchemaField>();
				foreach (Field current2 in current.Fields)
				{
					// The report definition gives only field names, so every seeded field gets the
					// type object.
					list.Add(new SchemaField(current2.Name, typeof(object)));
				}
				lock (this.SyncRoot)
				{
					// An existing entry is kept, so seeding never overwrites a schema already
					// stored.
					if (!this._schemaViewCache.ContainsKey(current))
					{
						this._schemaViewCache.Add(current, new ReportSchemaCache.DataSetSchema(list.ToArray()));
					}
				}
			}
		}
		private GrapeCity.ActiveReports.PageReportModel.Report GetReport()
		{
			// Returns null when the root component is not a PageReport, and then nothing is
			// seeded.
			PageReport pageReport = this.DesignerHost.RootComponent as PageReport;
			if (pageReport == null)
			{
				return null;
			}
			return pageReport.Report;
		}
		private IDesignerHost DesignerHost
		{
			get
			{
				// The host is looked up once and cached. If the service is missing, the lookup
				// repeats on each access.
				if (this._designerHost == null)
				{
					this._designerHost = this._serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
				}
				return this._designerHost;
			}
		}
		public DataSchemaResult GetSchema(IDataSet dataSet)
		{
			// Seeding happens even for a null data set, because it runs before the null check.
			this.Initialize();
			if (dataSet == null)
			{
				return null;
			}
			DataSchemaResult result;
			lock (this.SyncRoot)
			{
				this._schemaViewCache.TryGetValue(dataSet, out result);
			}
			return result;
		}
		public void SetSchema(IDataSet dataSet, DataSchemaResult schema)
		{
			if (dataSet == null)
			{
				throw new ArgumentNullException("dataSet");
			}
			// Seeding runs first, so the first SetSchema also leaves the report's other data sets
			// in the cache.
			this.Initialize();
			lock (this.SyncRoot)
			{
				// Removing and then adding replaces any existing schema. A null schema is stored
				// as given.
				if (this._schemaViewCache.ContainsKey(dataSet))
				{
					this._schemaViewCache.Remove(dataSet);
				}
				this._schemaViewCache.Add(dataSet, schema);
			}
		}
		public void Remove(IDataSet dataSet)
		{
			lock (this.SyncRoot)
			{
				this._schemaViewCache.Remove(dataSet);
			}
		}
		public void Clear()
		{
			lock (this.SyncRoot)
			{
				this._schemaViewCache.Clear();
			}
		}
		private void Initialize()
		{
			if (!this._isInitalized)
			{
				this.InitializeCache();
			}
			this._isInitalized = true;
		}
	}
}
