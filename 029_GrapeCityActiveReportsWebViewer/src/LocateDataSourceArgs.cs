namespace GrapeCity.ActiveReports.Web.Viewer
{
  using GrapeCity.ActiveReports.PageReportModel;
  using System.Collections.Generic;
  using GrapeCity.Enterprise.Data.DataEngine;

  /// <summary>
  /// Defines the parameters that can be used in the callback method used for getting data source of data set.
  /// </summary>
  public sealed class LocateDataSourceArgs
  {
    /// <summary>
    /// Returns a data set object for which a data source has to be located.
    /// </summary>
    public IDataSet DataSet { get; }

    /// <summary>
    /// Returns a parent report object.
    /// </summary>
    public Report Report { get; }

    /// <summary>
    /// Returns a collection of parameters of the query defined for this specific data set.
    /// </summary>
    public IReadOnlyList<DataParameter> Parameters { get; }

    /// <summary>
    /// Returns a collection of parameters defined for the parent report.
    /// </summary>
    public IReadOnlyList<DataParameter> ReportParameters { get; }

    /// <summary>
    /// Initializes a new instance of <see cref="LocateDataSourceArgs"/> class.
    /// </summary>
    /// <param name="reportParameters">A collection of parameters defined in report level.</param>
    /// <param name="queryParameters">A collection of parameters assigned to the query.</param>
    /// <param name="report">A Page Report object.</param>
    /// <param name="dataSet">A data set object.</param>
    public LocateDataSourceArgs(IReadOnlyList<DataParameter> reportParameters,
      IReadOnlyList<DataParameter> queryParameters, Report report, IDataSet dataSet)
    {
      // All values are stored as given, with no null checks or copies.
      DataSet = dataSet;
      Report = report;
      // Argument order differs from the property names: the second argument, queryParameters,
      // becomes Parameters, and the first, reportParameters, becomes ReportParameters. Swapped
      // arguments still compile because both have the same type.
      Parameters = queryParameters;
      ReportParameters = reportParameters;
    }
  }
}
