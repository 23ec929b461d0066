/*
 * An int converter that shows the value -1 as the localized Auto text. It turns that text or an
 * empty string back into -1, and parses any other input as an integer.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
  /// <summary>
  /// Provides an ability to set the "Auto" value for the properties (<see typeref="System.Int32"/> only).
  /// </summary>
  internal class NumberConverterAuto : Int32Converter
  {
    /// <inheritdoc/>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        // A boxed int is required here; -1 is the sentinel shown as Auto.
        if ((int)value == -1)
        {
          return CommonResources.Auto;
        }
        return value.ToString();
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    /// <inheritdoc/>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Both the Auto text and an empty string map to -1, so clearing the cell resets the property
      // to Auto.
      if (value.ToString() == CommonResources.Auto || value.ToString() == string.Empty)
      {
        return -1;
      }
      // Uses the current culture regardless of the culture argument; typing -1 also yields Auto,
      // and non-numeric text throws FormatException.
      return int.Parse(value.ToString(), System.Globalization.CultureInfo.CurrentCulture);
    }
  }
}
