/*
 * Lets a property grid edit Code49 options. The two sub-properties are shown with Grouping before
 * Group, a new DesignCode49 is rebuilt from their edited values, and text is parsed by the string
 * constructor.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
  using static GrapeCity.ActiveReports.Design.ArDesigner.Designers.BarcodeDesigner;

  /// <summary>
  /// Provides convertion, getting properties and creating instance interfaces for barcode.
  /// </summary>
  internal class Code49Converter : TypeConverterBase
  {
    /// <inheritdoc/>
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      // Grouping is placed before Group, with any other properties after them alphabetically.
      return TypeDescriptor.GetProperties(value).Sort(new string[] { "Grouping", "Group" });
    }
    /// <inheritdoc/>
    public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
    {
      return true;
    }
    /// <inheritdoc/>
    public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
    {
      // Grouping must arrive as a boxed bool and Group as a boxed int, or the cast throws.
      return new DesignCode49
      {
        Grouping = (bool)propertyValues["Grouping"],
        Group = (int)propertyValues["Group"],
      };
    }

    /// <inheritdoc/>
    protected override object ConvertFromStringImpl(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Parses text produced by the value's ToString back into an object.
      return new DesignCode49(value.ToString());
    }
  }
}
