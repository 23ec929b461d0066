namespace GrapeCity.ActiveReports.Chart {
	using System;
 using GrapeCity.ActiveReports.Chart.Internal;

  /// <summary>
  /// Represents arguments of an event, which appears when property of a <see cref="PointData"/>'s <see cref="XYValue"/> item has changed.
  /// </summary>
  public class XYVAlueChangedEventArgs : EventArgs {
    /// <summary>
    /// Old and new values are carried as strings, whatever the property's own type.
    /// </summary>
    private string oldValue;
    private string newValue;
    /// <summary>
    /// Defaults to an empty string, so PropertyName is not null when the parameterless constructor
    /// is used.
    /// </summary>
    private string propertyName = "";

    /// <summary>
    /// Leaves both values null; only the three-argument constructor fills them.
    /// </summary>
    internal XYVAlueChangedEventArgs() { }

    internal XYVAlueChangedEventArgs(string propName, string oldVal, string newVal) {
        propertyName = propName;
        oldValue = oldVal;
        newValue = newVal;
    }

    /// <summary>
    /// Name of the property, which was changed.
    /// </summary>
    public string PropertyName { get { return propertyName; } }

    /// <summary>
    /// Old value of the property.
    /// </summary>
    public string OldValue { get { return oldValue; } }

    /// <summary>
    /// New value of the property.
    /// </summary>
    public string NewValue { get { return newValue; } }
  }

}
