using System;
using System.ComponentModel;
using System.Collections;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
  using static GrapeCity.ActiveReports.Design.ArDesigner.Designers.BarcodeDesigner;

  /// <summary>
  /// Provides convertion, getting properties and creating instance interfaces for barcode.
  /// </summary>
  internal class GS1CompositeOptionsConverter : TypeConverterBase
  {
    /// <inheritdoc/>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      // String input is refused, so the grid row stays read-only and values are edited through
      // sub-properties only.
      if (sourceType == typeof(string))
        return false; // this converter doesn't support converting from a string, due to wide number of string properties, check is not const length

      return base.CanConvertFrom(context, sourceType);
    }
    
    /// <inheritdoc/>
    protected override object ConvertFromStringImpl(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Not reached through the grid because CanConvertFrom rejects strings; a direct call throws
      // the standard conversion exception.
      throw GetConvertFromException(value);
    }
    /// <inheritdoc/>
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      // No ordering is applied; the grid sorts the sub-properties in its default order.
      return TypeDescriptor.GetProperties(value);
    }
    /// <inheritdoc/>
    public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
    {
      return true;
    }
    /// <inheritdoc/>
    public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
    {
      // Value may be null, since a string cast of a missing key yields null rather than throwing.
      return new DesignGS1Composite
      {
        Type = (GrapeCity.ActiveReports.BarCodes.GS1CompositeType)propertyValues["Type"],
        Value = (string)propertyValues["Value"],
      };
    }
  }
}
