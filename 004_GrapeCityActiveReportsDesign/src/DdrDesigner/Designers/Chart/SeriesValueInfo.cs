/*
 * Pairs a fixed label with an editable expression for one chart series value, and wraps an array
 * of these pairs in a collection that callers can index but not add to or remove from.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
  internal class SeriesValueInfo
  {
    private readonly string _label;
    private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _value;

    public SeriesValueInfo(string label, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value)
    {
      _label = label;
      _value = value;
    }
    public string Label
    {
      get { return _label; }
    }

    /// <summary>
    /// These attributes tell a property grid which converter and which drop-down editor to use for
    /// the expression.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.StringExpressionInfoConverter))]
    [System.ComponentModel.Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value
    {
      get { return _value; }
      set { _value = value; }
    }
  }
  internal sealed class SeriesValueInfoCollection : System.Collections.ReadOnlyCollectionBase
  {
    public SeriesValueInfoCollection(SeriesValueInfo[] seriesValues)
    {
      // Copies the array's element references in order, so later changes to the array itself are
      // not seen here.
      InnerList.AddRange(seriesValues);
    }

    public SeriesValueInfo this[int index]
    {
      // An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
      get { return (SeriesValueInfo)InnerList[index]; }
    }
  }
}
