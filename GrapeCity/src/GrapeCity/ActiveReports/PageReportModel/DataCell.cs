/*
 * Represents a cell of data values; validating it joins the entries of each DataValue in order and
 * throws on a null context.
 */
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
  /// <summary>
  /// Cell within a DataRow.
  /// </summary>
  [ToolboxItem(false)]
  public sealed class DataCell : ReportComponentContainer, IValidateable
  {
    private DataValueCollection _dataValues;

    public DataCell()
    {
      // Created once and exposed only through a getter, so callers fill this collection rather
      // than replace it.
      _dataValues = new DataValueCollection();
    }

    public DataValueCollection DataValues
    {
      get { return _dataValues; }
    }

    #region IValidateable Members
    public ValidationEntry[] Validate(ValidationContext context)
    {
      if (context == null)
        throw new System.ArgumentNullException("context");

      ArrayList entries = new ArrayList();

      foreach (DataValue dataValue in DataValues)
      {
        entries.AddRange(dataValue.Validate(context));
      }

      return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
    }
    #endregion
  }
}
