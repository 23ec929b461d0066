namespace GrapeCity.ActiveReports.Web.Viewer
{
  /// <summary>
  /// Represents a value associated with a parameter in the report.
  /// </summary>
  public sealed class ParameterValue
  {
    /// <summary>
    /// The name of the parameter.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// The values to assign to the parameter.
    /// </summary>
    public object[] Values { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ParameterValue"/> class.
    /// </summary>
    /// <param name="name">The name of the parameter</param>
    /// <param name="values">The values to assign to the parameter</param>
    public ParameterValue(string name, object[] values)
    {
      // Both values are stored as given. The array is not copied, so later changes by the caller
      // show through here.
      Name = name;
      Values = values;
    }
  }
}
