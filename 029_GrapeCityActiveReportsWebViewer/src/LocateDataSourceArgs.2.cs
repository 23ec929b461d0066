using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;

namespace GrapeCity.ActiveReports.Web.Viewer
{
    /// <summary>
    /// Represents args which user can use to locate data source connection string and credentials at runtime.
    /// </summary>
    public sealed class LocateDataSourceArgs
    {
        /// <summary>
        /// Page report dataset.
        /// </summary>
        public IDataSet DataSet { get; }

        /// <summary>
        /// Page report model.
        /// </summary>
        public Report Report { get; }

        /// <summary>
        /// Page report dataset parameters.
        /// </summary>
        public IReadOnlyList<DataParameter> Parameters { get; }

        /// <summary>
        /// Page report parameters.
        /// </summary>
        public IReadOnlyList<DataParameter> ReportParameters { get; }

        /// <summary>
        /// The report parameters come first in the argument list and the query parameters second,
        /// while the properties name them the other way round.
        /// </summary>
        public LocateDataSourceArgs(IReadOnlyList<DataParameter> reportParameters, IReadOnlyList<DataParameter> queryParameters, Report report, IDataSet dataSet)
        {
            // The values are stored exactly as given; none are checked for null or copied.
            DataSet = dataSet;
            Report = report;
            Parameters = queryParameters;
            ReportParameters = reportParameters;
        }
    }
}
