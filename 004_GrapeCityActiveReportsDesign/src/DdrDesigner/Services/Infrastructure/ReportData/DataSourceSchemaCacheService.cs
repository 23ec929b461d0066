/*
 * Keeps a cache of schema views for each data set of the report open in the designer, with every
 * access guarded by one lock. The first GetSchema or SetSchema call seeds the cache from the
 * report's data sets, typing every declared field as object and never overwriting an entry already
 * present. Remove and Clear do not trigger that seeding. Entries are keyed by a string built from
 * the root data source, the data set name and its command text, so data sets that differ in any of
 * these get separate entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal sealed class DataSourceSchemaCacheService : IDataSourceSchemaCacheService
    {
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Keyed by GetDataSetKey strings, and read and written only inside the lock on SyncRoot.
        /// </summary>
        private readonly Dictionary<string, ISchemaView> _schemaViewCache = new Dictionary<string, ISchemaView>();
        private IDesignerHost _designerHost;
        private bool _isInitalized;
        private readonly object SyncRoot = new object();

        public DataSourceSchemaCacheService(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Does nothing when the designer root is not a PageReport. Only field names come from the
        /// report, so each field is typed object until SetSchema stores another schema.
        /// </summary>
        private void InitializeCache()
        {
            var report = GetReport();
            if (report == null)
            {
                return;
            }

            foreach (var dataSet in report.DataSets)
            {
                var fields = new List<ISchemaField>();

                foreach (var field in dataSet.Fields)
                {
                    fields.Add(new SchemaFieldImp(field.Name, typeof(object)));
                }

                lock (SyncRoot)
                {
                    var dataSetKey = GetDataSetKey(dataSet);
                    if (!_schemaViewCache.ContainsKey(dataSetKey))
                    {
                        _schemaViewCache.Add(dataSetKey, new SchemaViewImp(fields.ToArray()));
                    }
                }
            }
        }

        private Report GetReport()
        {
            if (!(DesignerHost.RootComponent is PageReport report))
            {
                return null;
            }

            return report.Report;
        }

        /// <summary>
        /// The designer host is looked up once and then reused.
        /// </summary>
        private IDesignerHost DesignerHost => _designerHost ?? (_designerHost = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost);

        public ISchemaView GetSchema(IDataSet dataSet)
        {
            Initialize();
            if (dataSet == null)
            {
                return null;
            }

            ISchemaView view;
            lock (SyncRoot)
            {
                _schemaViewCache.TryGetValue(GetDataSetKey(dataSet), out view);
            }

            return view;
        }

        /// <summary>
        /// Replaces any entry under the same key, and a null schemaView is stored as it is.
        /// </summary>
        public void SetSchema(IDataSet dataSet, ISchemaView schemaView)
        {
            if (dataSet == null)
            {
                throw new ArgumentNullException(nameof(dataSet));
            }

            Initialize();
            lock (SyncRoot)
            {
                var dsKey = GetDataSetKey(dataSet);
                if (_schemaViewCache.TryGetValue(dsKey, out var _))
                {
                    _schemaViewCache.Remove(dsKey);
                }

                _schemaViewCache.Add(dsKey, schemaView);
            }
        }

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

        /// <summary>
        /// The flag is set even when no report was found, and Clear does not reset it, so seeding
        /// runs at most once per service instance.
        /// </summary>
        private void Initialize()
        {
            if (!_isInitalized)
            {
                InitializeCache();
            }

            _isInitalized = true;
        }

        /// <summary>
        /// A nested data set is resolved to its outermost data set for the data source part, while
        /// the name and path come from the data set itself. Example: data set Orders over data
        /// source Shop with command text expression items gives
        /// {DataSource:Shop,DataSet:Orders,Path:items}.
        /// </summary>
        private static string GetDataSetKey(IDataSet dataSet)
        {
            IDataSet outerMostDataset = dataSet;
            var report = RomUtils.GetReportFrodalteVik(dataSet as IReportComponent);
            var rootDataSet = DataSetUtils.FindRootDataSet(outerMostDataset, report?.DataSets ?? Enumerable.Empty<IDataSet>());
            if (rootDataSet != null)
            {
                outerMostDataset = rootDataSet;
            }

            return "{DataSource:" + outerMostDataset.Query.DataSourceName + ",DataSet:" + dataSet.Name + ",Path:" + dataSet.Query.CommandText.Expression + "}";
        }

        private sealed class SchemaViewImp : ISchemaView
        {
            private readonly ReadOnlyCollection<ISchemaField> _fields;

            public SchemaViewImp(ISchemaField[] fields)
            {
                _fields = new ReadOnlyCollection<ISchemaField>(fields);
            }

            public ReadOnlyCollection<ISchemaField> Fields => _fields;
        }

        private sealed class SchemaFieldImp : ISchemaField
        {
            private readonly string _name;
            private readonly Type _dataType;

            public SchemaFieldImp(string name, Type dataType)
            {
                _name = name;
                _dataType = dataType;
            }

            public string Name => _name;

            public Type DataType => _dataType;
        }
    }
}
