/*
 * Caches schema views per data set in a dictionary whose string key combines the root data set's
 * data source name, the data set's name and its command text. On the first GetSchema or SetSchema
 * call, the cache is seeded from the designer's page report, giving each data set a view of its
 * declared fields, all typed as object. SetSchema replaces any existing entry, while Remove and
 * Clear drop entries without seeding. Every dictionary access happens under one lock.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DataSchema2 = global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView;
	internal sealed class SchemaViewCache : DataSourceSchemaCache
	{
		private readonly Dictionary<string, DataSchema2> _schemaViewCache = new Dictionary<string, DataSchema2>();
		private readonly object SyncRoot = new object();
		private readonly IServiceProvider _serviceProvider;
		private IDesignerHost _designerHost;
		private bool _isInitalized = false;

		public SchemaViewCache(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
			{
				throw new ArgumentNullException(nameof(serviceProvider));
			}
			_serviceProvider = serviceProvider;
		}

		/// <summary>
		/// Returns without adding entries when the root component is not a page report. Data sets
		/// that produce the same key keep the first view added.
		/// </summary>
		private void InitializeCache()
		{
			var report = GetReport();
			if (report == null)
			{
				return;
			}
			foreach (var dataset in report.DataSets)
			{
				var fields = new List<ISchemaField>();
				foreach (var field in dataset.Fields)
				{
					fields.Add(new SimpleSchemaField(field.Name, typeof(object)));
				}
				lock (SyncRoot)
				{
					var dataSetKey = GetDataSetKey(dataset);
					if (!_schemaViewCache.ContainsKey(dataSetKey))
					{
						_schemaViewCache.Add(dataSetKey, new FieldListSchemaView(fields.ToArray()));
					}
				}
			}
		}

		private Report GetReport()
		{
			if (!(DesignerHost.RootComponent is PageReport pageReport))
			{
				return null;
			}
			return pageReport.Report;
		}

		/// <summary>
		/// The host is looked up once and kept; if the lookup yields null, it is tried again on the
		/// next access.
		/// </summary>
		private IDesignerHost DesignerHost => _designerHost ?? (_designerHost = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost);

		public DataSchema2 GetSchema(IDataSet dataSet)
		{
			// Seeding runs before the null check; a null data set or an unknown key both return
			// null.
			Initialize();
			if (dataSet == null)
			{
				return null;
			}
			DataSchema2 schemaView;
			lock (SyncRoot)
			{
				_schemaViewCache.TryGetValue(GetDataSetKey(dataSet), out schemaView);
			}
			return schemaView;
		}

		public void SetSchema(IDataSet dataSet, DataSchema2 schemaView)
		{
			if (dataSet == null)
			{
				throw new ArgumentNullException(nameof(dataSet));
			}
			Initialize();
			lock (SyncRoot)
			{
				var key = GetDataSetKey(dataSet);
				// Removing first lets Add succeed, since Add throws when the key already exists.
				if (_schemaViewCache.TryGetValue(key, out _))
				{
					_schemaViewCache.Remove(key);
				}
				_schemaViewCache.Add(key, schemaView);
			}
		}

		/// <summary>
		/// Unlike GetSchema and SetSchema this does not seed first, so an entry removed before
		/// seeding can come back from the report's field list when seeding later runs.
		/// </summary>
		public void Remove(IDataSet dataSet)
		{
			lock (SyncRoot)
			{
				_schemaViewCache.Remove(GetDataSetKey(dataSet));
			}
		}

		public void Clear()
		{
			lock (SyncRoot)
			{
				_schemaViewCache.Clear();
			}
		}

		private void Initialize()
		{
			if (!_isInitalized)
			{
				InitializeCache();
			}
			// The flag is set even when no report was found, so seeding is tried only once per
			// cache instance.
			_isInitalized = true;
		}

		/// <summary>
		/// Example: data set "Orders" with command text "select *", whose root uses data source
		/// "Db", gives "{DataSource:Db,DataSet:Orders,Path:select *}". When no root is found, the
		/// data set itself supplies the data source name.
		/// </summary>
		private static string GetDataSetKey(IDataSet dataSet)
		{
			var dataSetRoot = DataSetUtils.FindRootDataSet(dataSet, RomUtils.GetReportFrodalteVik(dataSet)?.DataSets ?? Enumerable.Empty<IDataSet>());
			if (dataSetRoot == null)
			{
				dataSetRoot = dataSet;
			}

			return $"{{DataSource:{dataSetRoot.Query.DataSourceName},DataSet:{dataSet.Name},Path:{dataSet.Query.CommandText.Expression}}}";

		}

		#region Uzed to Initialize the cache

		/// <summary>
		/// Schema view that exposes a fixed read-only list of fields.
		/// </summary>
		private sealed class FieldListSchemaView : DataSchema2
		{
			private readonly ReadOnlyCollection<ISchemaField> _fields;

			public FieldListSchemaView(ISchemaField[] fields)
			{
				_fields = new ReadOnlyCollection<ISchemaField>(fields);
			}

			public ReadOnlyCollection<ISchemaField> Fields => _fields;
		}

		private sealed class SimpleSchemaField : ISchemaField
		{
			private readonly string _name;
			private readonly Type _dataType;

			public SimpleSchemaField(string name, Type dataType)
			{
				_name = name;
				_dataType = dataType;
			}

			public string Name => _name;

			public Type DataType => _dataType;
		}

		#endregion
	}
}
