namespace GrapeCity.ActiveReports.PageReportModel
{
  /// <summary>
  /// A collection of DataGroupings.
  /// </summary>
  public sealed class DataGroupingCollection : ItemCollection<DataGrouping>
  {
    /// <summary>
    /// Ordered collection of groupings; order sets the parent-child scope chain.
    /// </summary>
    public DataGroupingCollection() { }
  }
}
