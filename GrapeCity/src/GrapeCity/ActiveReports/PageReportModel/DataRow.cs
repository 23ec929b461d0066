using System.Collections;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
  /// <summary>
  /// Represents one row of DataCells located within DataRegions (Table, Matrix or CustomReportItem)
  /// </summary>
  public sealed class DataRow : IValidateable
  {
    private DataCellCollection _dataCells;

    /// <summary>
    /// Constructor
    /// </summary>
    public DataRow()
    {
      _dataCells = new DataCellCollection();
    }

    /// <summary>
    /// A collection of cells that make up a row
    /// </summary>
    public DataCellCollection DataCells
    {
      get { return this._dataCells; }
    }

    #region IValidateable Members
    /// <summary>
    /// Validates the properties contained within a DataRow
    /// </summary>
    /// <param name="context">A ValidationContext object that contains state information, referenced collections, and name rules.</param>
    /// <returns>An array of ValidationEntry objects</returns>
    public ValidationEntry[] Validate(ValidationContext context)
    {
      if (context == null)
        throw new System.ArgumentNullException("context");

      ArrayList entries = new ArrayList();

      // Cells are validated in order, and their entries are returned in the same order.
      foreach (DataCell dataCell in DataCells)
      {
        entries.AddRange(dataCell.Validate(context));
      }

      return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
    }
    #endregion
  }
}
