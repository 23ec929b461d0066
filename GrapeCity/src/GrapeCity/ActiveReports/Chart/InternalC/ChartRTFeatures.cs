using GrapeCity.ActiveReports.Chart.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Globalization;

namespace GrapeCity.ActiveReports.Chart.InternalC
{
  /// <summary>
  /// Shows a collection in the property grid as a formatted item count rather than its type name,
  /// while still letting it expand into its items.
  /// </summary>
  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class StdCollectionTypeConverter : ExpandableObjectConverter
  {
    /// <summary>
    /// Converts the given object to another type. The most common types to convert
    /// are to and from a string object. The default implementation will make a call
    /// to ToString on the object if the object is valid and if the destination
    /// type is string. If this cannot convert to the desitnation type, this will
    /// throw a NotSupportedException.
    /// </summary>
    public override object ConvertTo(
      ITypeDescriptorContext context,
      CultureInfo culture,
      object value,
      System.Type destinationType)
    {
      if (destinationType == (System.Type) null)
        throw new ArgumentNullException(ResourceStringTable.GetResourceString(17314));
      // Assumes the value is an ICollection; any other value leaves the cast null and reading
      // Count throws NullReferenceException.
      if (destinationType == typeof (string))
        return (object) string.Format(ResourceStringTable.GetResourceString(17330), (object) (value as ICollection).Count);
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }

  /// <summary>
  /// Offers every axis of the enclosing chart area, custom axes included, as reference targets.
  /// </summary>
  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class AxisBaseTypeConverter : GraphReferenceConverter
  {
    /// <summary>Get the type of the referenced object (always).</summary>
    protected override System.Type ObjectType => typeof (AxisBase);

    /// <summary>
    /// Returns all the available INamedComponent objects that are referable by this object.
    /// </summary>
    /// <param name="startSearchItem">The tracing start object.</param>
    /// <returns>The array of INamedComponents.</returns>
    protected override INamedComponent[] findAvailableComponents(
      IGraphItem startSearchItem)
    {
      IGraphItem graphItem = startSearchItem;
      // Climbs parents until a ChartArea is reached, so the start item must sit somewhere under
      // one.
      while (graphItem != null && !(graphItem is ChartArea))
        graphItem = graphItem.Parent;
      // If no ChartArea ancestor exists, graphItem is null here and the cast then Axes access
      // throws.
      AxesCollection axes = ((ChartArea) graphItem).Axes;
      INamedComponent[] namedComponentArray = new INamedComponent[axes.Count];
      int index = 0;
      // Each entry of the collection is cast to AxisBase, so a non-axis entry would throw
      // InvalidCastException.
      foreach (AxisBase axisBase in axes)
        namedComponentArray[index++] = (INamedComponent) axisBase;
      return namedComponentArray;
    }
  }
}
