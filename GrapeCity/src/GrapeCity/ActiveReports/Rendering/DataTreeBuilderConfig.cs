using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Data;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Configuration for building tree
    /// </summary>
    public class DataTreeBuilderConfig
    {
        /// <summary>
        /// ctor
        /// </summary>
        public DataTreeBuilderConfig()
        {
        }

        /// <summary>
        /// Data providers factory for specific cases
        /// </summary>
        public IDataProvidersFactory DataProviders;

        /// <summary>
        /// Functor to fetch right data from custom datasource
        /// </summary>
        public System.Func<LocateDataSourceArgs, object> LocateDataSource;

        /// <summary>
        /// Functor to set credentials for specific datasources
        /// </summary>
        public ResolveCredentials ResolveCredentials;

        /// <summary>
        /// True, when full data item must be loaded before its processing, instead of streaming
        /// parsing process.
        /// </summary>
        public bool PrefetchData;
    }

    /// <summary>
    /// Locate data source context
    /// </summary>
    public sealed class LocateDataSourceArgs
    {
        /// <summary>
        /// Return current dataset (instance of the datasource is searching for).
        /// </summary>
        public IDataSet DataSet { get; }

        /// <summary>
        /// Report, from which dataset is searching for.
        /// </summary>
        public Report Report { get; }

        /// <summary>
        /// datasource parameters, from the dataset context.
        /// </summary>
        public IReadOnlyList<DataParameter> Parameters { get; }

        /// <summary>
        /// Name of the data source the provider asks for (empty when the caller gives none).
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        public LocateDataSourceArgs(Report report, IDataSet dataSet, IReadOnlyList<DataParameter> parameters, string name = "")
        {
            Name = name;
            // Any argument may be null; building the cache key tolerates a null report, data set,
            // parameters or name.
            DataSet = dataSet;
            Report = report;
            Parameters = parameters;
        }
    }
}
