/*
 * Keeps an in-memory map from a data set to its schema model, so designers can read field lists
 * without querying the data source again. The first GetSchema or SetSchema call seeds the map from
 * the report held by the designer host's root component, and gives each declared field the type
 * object. After that, entries change only through SetSchema, Remove and Clear. Entries are keyed
 * by a string built from the root data set's data source name plus the data set's own name and
 * command text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ComponentModel = System.ComponentModel;

using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using ReportDataService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DataSetSchemaCache : ISchemaStore
    {
        #region Fields (4)

        private readonly IServiceProvider _serviceProvider;
        private IDesignerHost _designerHost;
        /// <summary>
        /// Set once the first seeding attempt returns, even when no report was found, so seeding
        /// runs at most once per instance.
        /// </summary>
        private bool _isInitalized;

        /// <summary>
        /// Maps GetDataSetKey strings to schema models; every read and write of it happens inside a
        /// lock on SyncRoot.
        /// </summary>
        private readonly Dictionary<string, ISchemaModel> _schemaViewCache = new Dictionary<string, ISchemaModel>();
        private readonly object SyncRoot = new object();

        #endregion Fields

        #region Constructors (1)

        #region Public constructors (1)

        public DataSetSchemaCache(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            _serviceProvider = serviceProvider;
        }
        #endregion Public constructors
        #endregion Constructors

        #region Methods (9)

        #region Private methods (8)

        /// <summary>
        /// Builds each field list outside the lock and adds it only when the key is absent, so when
        /// two data sets produce the same key the first one's fields are kept.
        /// </summary>
        private void InitializeCache()
        {
            var report = GetReport();
            if (report == null)
                return;
            foreach (PageReportModel.IDataSet dataSet in report.DataSets)
            {
                List<ReportDataService.ISchemaField> fields = new List<ReportDataService.ISchemaField>();
                foreach (PageReportModel.Field field in dataSet.Fields)
                    fields.Add(new SchemaField(field.Name, typeof(object)));
                lock (SyncRoot)
                {
                    string key = GetDataSetKey(dataSet);
                    if (!_schemaViewCache.ContainsKey(key))
                        _schemaViewCache.Add(key, new CachedSchemaView(fields.ToArray()));
                }
            }
        }

        /// <summary>
        /// Returns null when the root component is not a PageReport, which turns seeding into a
        /// no-op.
        /// </summary>
        private PageReportModel.Report GetReport()
        {
            var host = DesignerHost;
            var report = host.RootComponent as PageReport;
            if (report == null)
                return null;
            return report.Report;
        }

        /// <summary>
        /// Looks the host up only while it is still null, so a failed lookup is tried again on the
        /// next access.
        /// </summary>
        private IDesignerHost DesignerHost
        {
            get
            {
                if (_designerHost == null)
                    _designerHost = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
                return _designerHost;
            }
        }

        #region Public methods (7)

        /// <summary>
        /// Seeds the cache first, then returns null for a null data set or for a key with no entry,
        /// since TryGetValue leaves the out value at its default.
        /// </summary>
        public ISchemaModel GetSchema(PageReportModel.IDataSet dataSet)
        {
            Initialize();
            if (dataSet == null)
                return null;
            ISchemaModel schemaView;
            lock (SyncRoot)
            {
                _schemaViewCache.TryGetValue(GetDataSetKey(dataSet), out schemaView);
            }
            return schemaView;
        }

        /// <summary>
        /// Replaces any existing entry for the data set's key; a null schemaView is stored as given
        /// and later read back as null.
        /// </summary>
        public void SetSchema(PageReportModel.IDataSet dataSet, ISchemaModel schemaView)
        {
            if (dataSet == null)
                throw new ArgumentNullException("dataSet");
            Initialize();
            lock (SyncRoot)
            {
                var key = GetDataSetKey(dataSet);
                ISchemaModel cacheSchemaView;
                if (_schemaViewCache.TryGetValue(key, out cacheSchemaView))
                    _schemaViewCache.Remove(key);
                _schemaViewCache.Add(key, schemaView);
            }
        }

        /// <summary>
        /// Remove and Clear do not seed the cache, so if either runs before the first GetSchema or
        /// SetSchema, the later seeding can add the report's data sets back.
        /// </summary>
        public void Remove(PageReportModel.IDataSet dataSet)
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
                InitializeCache();
            _isInitalized = true;
        }

        /// <summary>
        /// Takes the data source from the root data set found among the report's data sets, or from
        /// the data set itself when none is found, but takes the name and command text from the
        /// given data set. For example, data set Orders with command text Items under a root using
        /// data source Main gives {DataSource:Main,DataSet:Orders,Path:Items}.
        /// </summary>
        private static string GetDataSetKey(PageReportModel.IDataSet dataSet)
        {
            var report = PageReportModel.RomUtils.GetReportFrodalteVik(dataSet);
            var rootDS = DataSetUtils.FindRootDataSet(dataSet, report?.DataSets ?? Enumerable.Empty<PageReportModel.IDataSet>()) ?? dataSet;
            return "{DataSource:" + rootDS.Query.DataSourceName + ",DataSet:" + dataSet.Name + ",Path:" + dataSet.Query.CommandText.Expression + "}";
        }

        #endregion Public methods

        /// <summary>
        /// Read-only schema model over the field array it is given; ReadOnlyCollection wraps that
        /// array rather than copying it, and seeding passes a fresh ToArray result.
        /// </summary>
        private sealed class CachedSchemaView : ISchemaModel
        {
            private readonly ReadOnlyCollection<ReportDataService.ISchemaField> _fields;

            #region Constructors (1)

            #region Public constructors (1)

            public CachedSchemaView(ReportDataService.ISchemaField[] fields)
            {
                _fields = new ReadOnlyCollection<ReportDataService.ISchemaField>(fields);
            }
            #endregion Public constructors

            #endregion Constructors

            #region Properties (1)

            public ReadOnlyCollection<ReportDataService.ISchemaField> Fields
            {
                get
                {
                    return _fields;
                }
            }
            #endregion Properties
        }

        private sealed class SchemaField : ReportDataService.ISchemaField
        {

            #region Fields (2)

            private readonly string _name;
            private readonly Type _dataType;

            #endregion Fields

            #region Constructors (1)

            #region Public constructors (1)

            public SchemaField(string name, Type dataType)
            {
                _name = name;
                _dataType = dataType;
            }
            #endregion Public constructors

            #endregion Constructors

            #region Properties (2)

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
            #endregion Properties
        }
        #endregion Private methods
        #endregion Methods
    }
}
